/*
 * Poses the driver by sampling a turn clip in proportion to the steering wheel's deflection. For
 * example, a steerRot of -15 with a maxDegreesRotation of 30 samples "Turn Left" at half its
 * length. Positive values pick "Turn Right". Zero samples "Turn Left" at time 0.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class DriverAnimator : MonoBehaviour
{
    private Animation animator;
    private SteeringControl wheel;
    private float leftDuration;
    private float rightDuration;

    private void Start()
    {
        animator = GetComponent<Animation>();
        wheel = transform.parent.GetComponentInChildren<SteeringControl>();
        leftDuration = animator.GetClip("Turn Left").length;
        rightDuration = animator.GetClip("Turn Right").length;
    }

    private void Update()
    {
        float percentage = Mathf.Abs(wheel.steerRot) / wheel.maxDegreesRotation;
        animator.GetClip(wheel.steerRot > 0 ? "Turn Right" : "Turn Left").SampleAnimation(gameObject, 
            percentage * (wheel.steerRot > 0 ? rightDuration : leftDuration));
    }
}
