/*
 * Moves and rolls a camera that sits under a vehicle so that it reacts to driving. Each physics
 * step it shifts the camera along local z in proportion to the change in speed since the previous
 * step, and it rolls the camera from the body's angular velocity around y. Start records the rest
 * pose, and both effects are offsets from that pose.
 */
using UnityEngine;

public class FirstPersonCamera : MonoBehaviour
{
    public float SpeedToDistanceRatio;
    public float FrontDistance;
    public float BackDistance;
    public float CameraMovmentSpeed;
    public float SpeedToRotationRatio;
    public float RotationSpeed;

    private VehicleParent vehicle;
    private Rigidbody body;

    private Vector3 position;
    private Vector3 rotation;

    private float yAngle;
    private float lastSpeed;

    private void Start()
    {
        vehicle = GetComponentInParent<VehicleParent>();
        body = GetComponentInParent<Rigidbody>();

        position = transform.localPosition;
        rotation = transform.localEulerAngles;
    }
    private void FixedUpdate()
    {
        Vector3 target = position;
        // The offset uses the speed change per step, not the speed itself. For example, going from
        // 10 to 12 with a ratio of 0.5 gives 1, clamped to the range from -FrontDistance to
        // BackDistance, which pulls the target 1 unit back along z. Braking moves it forward.
        target.z -= Mathf.Clamp((vehicle.velMag - lastSpeed) * SpeedToDistanceRatio, -FrontDistance, BackDistance);
        lastSpeed = vehicle.velMag;

        yAngle = Mathf.MoveTowardsAngle(yAngle, body.angularVelocity.y, RotationSpeed);
        // Only the z (roll) component of the stored rest rotation is overwritten, so x and y stay
        // as they were at Start.
        rotation.z = SetAngle(yAngle, SpeedToRotationRatio);

        // The camera moves at most CameraMovmentSpeed per step, so position offsets ease in rather
        // than jump.
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, CameraMovmentSpeed);
        transform.localEulerAngles = rotation;
    }

    /// <summary>
    /// Maps values above 180 into the negative range, zeroes anything smaller than 0.1 in
    /// magnitude, and scales the rest by the ratio. For example, 350 becomes -10, which gives -10 *
    /// ratio.
    /// </summary>
    private float SetAngle(float rot, float ratio)
    {
        if(rot > 180)
        {
            rot -= 360;
        }

        const float DEADLINE = 0.1f;
        if(Mathf.Abs(rot) < DEADLINE)
        {
            return 0;
        }

        return rot * ratio;
    }
}
