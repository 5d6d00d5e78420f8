// Stand-in for the vehicle-physics asset (VehicleParent, Wheel, Suspension, GasMotor, SteeringControl, TireMarkCreate,
// MobileInput, MobileInputGet, CameraControl): plain components keeping the values the game reads and writes, no simulation.
using UnityEngine;

public class VehicleParent : MonoBehaviour
{
    public float velMag;
}

public class Wheel : MonoBehaviour
{
    public float forwardFriction = 1;
    public float sidewaysFriction = 1;
}

public class Suspension : MonoBehaviour
{
    public float brakeForce = 1;
}

public class GasMotor : MonoBehaviour
{
    public AnimationCurve torqueCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1), new Keyframe(2, 1));
    public float maxRPM;

    public void GetMaxRPM()
    {
        Keyframe[] keys = torqueCurve.keys;
        maxRPM = keys[keys.Length - 1].time;
    }
}

public class SteeringControl : MonoBehaviour
{
    public float steerRate = 0.1f;
    public float steerRot;
    public float maxDegreesRotation = 90;
}

public class TireMarkCreate : MonoBehaviour
{
    public float slipThreshold;
}

public class MobileInput : MonoBehaviour
{
    public float accel;
    public float brake;
    public float steer;
    public float ebrake;

    public void SetAccel(float f)
    {
        accel = f;
    }

    public void SetBrake(float f)
    {
        brake = f;
    }

    public void SetSteer(float f)
    {
        steer = f;
    }

    public void SetEbrake(float f)
    {
        ebrake = f;
    }
}

public class MobileInputGet : MonoBehaviour
{
    public bool useGyro;
}

public class CameraControl : MonoBehaviour
{
    public Transform target;
    [System.NonSerialized]
    public VehicleParent vp;
    public float xInput;
    public float yInput;

    public void Initialize()
    {
        vp = target.GetComponent<VehicleParent>();
    }

    public void SetInput(float x, float y)
    {
        xInput = x;
        yInput = y;
    }
}
