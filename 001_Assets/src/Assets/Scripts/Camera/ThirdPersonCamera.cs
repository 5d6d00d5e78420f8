/*
 * Rolls a third-person camera to follow how fast the vehicle rotates around its z axis. SetUp must
 * be called first to find the CameraControl target's Rigidbody; until then, FixedUpdate does
 * nothing. Each step, the roll angle moves toward the scaled rotation speed and is passed to
 * CameraControl.
 */
using UnityEngine;

[RequireComponent(typeof(CameraControl))]
public class ThirdPersonCamera : MonoBehaviour
{
    public float StillFactor;
    public float SpeedOfRotation;
    public float SpeedOfReturn;
    public float SpeedToRotationRatio;

    private CameraControl cam;
    private bool configured;

    private Rigidbody vehicle;
    private float angle;

    public void SetUp()
    {
        cam = GetComponent<CameraControl>();
        vehicle = cam.target.GetComponent<Rigidbody>();
        configured = true;
    }

    private void FixedUpdate()
    {
        if(configured)
        {
            float howMuch = CheckAngle(vehicle.angularVelocity.z) * SpeedToRotationRatio;
            
            // When the current angle lies farther out than the target on the same side, the angle
            // is shrinking back and uses SpeedOfReturn. For example, -5 toward -2 uses the return
            // speed, while 3 toward 6 uses SpeedOfRotation.
            if(angle < 0 && angle < howMuch || angle > 0 && angle > howMuch)
            {
                angle = Mathf.MoveTowards(angle, howMuch, SpeedOfReturn);
            }
            else
            {
                angle = Mathf.MoveTowards(angle, howMuch, SpeedOfRotation);
            }

            cam.SetInput(angle, 100);
        }
    }

    /// <summary>
    /// Rotation speeds smaller than StillFactor count as zero, which keeps the camera level on
    /// small wobbles.
    /// </summary>
    private float CheckAngle(float angle)
    {
        if(Mathf.Abs(angle) < StillFactor)
        {
            return 0;
        }
        else
        {
            return angle;
        }
    }
}
