/*
 * Drives four bar images, for top speed, acceleration, braking and steering, which Awake finds by
 * child name and resets to empty. The static entry points find the StatsUI in the scene.
 * DisplayStats sets the bars at once in the neutral colour. DisplayUpgradeStats starts each bar at
 * its old value, colours it by the direction of change, and animates it to the new value through
 * the ShowingStats coroutine. Both entry points first stop any running animations, so older
 * animations cannot keep moving the bars.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class StatsUI : MonoBehaviour
{
    public Color Better;
    public Color Same;
    public Color Worse;

    /// <summary>
    /// Fill units per second. Going from 0.4 to 0.7 takes 0.3 seconds, and a full bar from 0 takes
    /// one second.
    /// </summary>
    private const float CHANGE_SPEED = 1.0f;

    /// <summary>
    /// Pairs an image with its target value, because starting a coroutine by name passes only one
    /// argument.
    /// </summary>
    private struct Stats
    {
        public Image image;
        public float data;

        public Stats(Image i, float d)
        {
            image = i;
            data = d;
        }
    }

    private Image topSpeed;
    private Image acceleration;
    private Image braking;
    private Image steering;

    public static void DisplayStats(VehicleSerializableData vsd)
    {
        // Does nothing when the scene has no StatsUI.
        if (FindObjectOfType<StatsUI>() != null)
        {
            FindObjectOfType<StatsUI>().ShowStats(vsd);
        }
    }

    public static void DisplayUpgradeStats(VehicleSerializableData oldData, VehicleSerializableData newData)
    {
        // No null check here, so a StatsUI must exist in the scene.
        FindObjectOfType<StatsUI>().ShowUpgradeStats(oldData, newData);
    }

    private void ShowStats(VehicleSerializableData newData)
    {
        StopAllCoroutines();

        //****This is only for showing how good the car is
        topSpeed.fillAmount = newData.TopSpeed;
        // Image clamps fillAmount to the range 0 to 1, so the stat values are expected to fall in
        // that range.
        acceleration.fillAmount = newData.Acceleration;
        braking.fillAmount = newData.Braking;
        steering.fillAmount = newData.Steering;
        topSpeed.color = Same;
        acceleration.color = Same;
        braking.color = Same;
        steering.color = Same;
    }

    /// <summary>
    /// Neutral-coloured variant of the comparison: the bar starts at the old value and always
    /// animates to the new one.
    /// </summary>
    private void CompareStats(Image basic, float oldData, float newData)
    {
        basic.fillAmount = oldData;
        basic.color = Same;

        StartCoroutine("ShowingStats", new Stats(basic, newData));
    }

    private void ShowUpgradeStats(VehicleSerializableData oldData, VehicleSerializableData newData)
    {
        StopAllCoroutines();

        //****This is for showing how much the car is improved after upgrades 
        CompareUpgradeStats(topSpeed, oldData.TopSpeed, newData.TopSpeed);
        CompareUpgradeStats(acceleration, oldData.Acceleration, newData.Acceleration);
        CompareUpgradeStats(braking, oldData.Braking, newData.Braking);
        CompareUpgradeStats(steering, oldData.Steering, newData.Steering);
    }

    private void CompareUpgradeStats(Image basic, float oldData, float newData)
    {
        basic.fillAmount = oldData;

        // A drop is coloured Worse and a gain Better, and both animate. An equal value is coloured
        // Same and left as it is, with no coroutine.
        if (oldData > newData)
        {
            basic.color = Worse;
            StartCoroutine("ShowingStats", new Stats(basic, newData));
        }
        else if (oldData == newData)
        {
            basic.color = Same;
        }
        else
        {
            basic.color = Better;
            StartCoroutine("ShowingStats", new Stats(basic, newData));
        }
    }

    private IEnumerator ShowingStats(Stats stats)
    {
        bool changed = true;

        while (changed)
        {
            changed = false;
            if (stats.image.fillAmount != stats.data)
            {
                // MoveTowards never overshoots, so the fill lands exactly on the target and the
                // loop ends one frame later. Steps scale with Time.deltaTime.
                stats.image.fillAmount = Mathf.MoveTowards(stats.image.fillAmount, stats.data, CHANGE_SPEED * Time.deltaTime);
                changed = true;
            }
            yield return null;
        }
    }

    void Awake()
    {     
        // The child paths MaxSpeed/MaxSpeedValue, Acceleration/AccelerationValue,
        // Brakes/BrakesValue and Handling/HandlingValue must exist under this object.
        topSpeed = transform.FindChild("MaxSpeed").FindChild("MaxSpeedValue").GetComponent<Image>();
        topSpeed.fillAmount = 0;
        topSpeed.color = Same;

        acceleration = transform.FindChild("Acceleration").FindChild("AccelerationValue").GetComponent<Image>();
        acceleration.fillAmount = 0;
        acceleration.color = Same;

        braking = transform.FindChild("Brakes").FindChild("BrakesValue").GetComponent<Image>();
        braking.fillAmount = 0;
        braking.color = Same;

        steering = transform.FindChild("Handling").FindChild("HandlingValue").GetComponent<Image>();
        steering.fillAmount = 0;
        steering.color = Same;
    }
}
