/*
 * Animates the wheels from the body's movement at each physics step. Wheels spin by an amount
 * derived from the distance moved since the last step, and steering wheels turn toward an angle
 * set by the rigidbody's yaw rate. When the direction of motion differs from the car's facing by
 * more than 120 degrees, spin and steering are mirrored as for reversing.
 */
using UnityEngine;

public class VehicleAnimator : MonoBehaviour
{
    public Transform[] Wheels;
    public Transform[] SteerWheels;
    public float steerSpeed;

    private Vector3 steer = Vector3.zero;
    private Vector3 lastPosition;

    void FixedUpdate()
    {
        // Moving 0.5 units gives sqrt(0.5 × 57.3), about 5.35 degrees of spin this step.
        float wheelRotation = Mathf.Sqrt(Vector3.Distance(transform.position, lastPosition) * Mathf.Rad2Deg);
        float angle = Mathf.Atan2(transform.position.x - lastPosition.x, transform.position.z - lastPosition.z) * Mathf.Rad2Deg;
        Debug.Log(angle);
        if (Mathf.Abs(Mathf.DeltaAngle(angle, transform.eulerAngles.y)) > 120)
        {
            wheelRotation *= -1;
            // Yaw rate is scaled by 50 and clamped to ±45 around 90, so 0.4 rad/s aims forward
            // steering at 110 and reverse steering at 70.
            steer.y = Mathf.MoveTowardsAngle(steer.y, 90 - Mathf.Clamp(GetComponent<Rigidbody>().angularVelocity.y * 50, -45, 45), steerSpeed);
        }
        else
        {
            steer.y = Mathf.MoveTowardsAngle(steer.y, 90 + Mathf.Clamp(GetComponent<Rigidbody>().angularVelocity.y * 50, -45, 45), steerSpeed);
        }
        foreach (Transform wheel in Wheels)
        {
            wheel.transform.Rotate(wheelRotation, 0, 0, Space.Self);
        }
        foreach (Transform wheel in SteerWheels)
        {
            wheel.localEulerAngles = steer;
        }
        lastPosition = transform.position;
    }
}
