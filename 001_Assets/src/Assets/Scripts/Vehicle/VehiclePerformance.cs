/*
 * Exposes car tuning as normalised values from 0 to 1 and maps them onto the car's child
 * components. Steering and acceleration map to wheel friction, braking to suspension brake force,
 * and top speed to the engine torque curve. Each setter lerps across a range from VehicleData and
 * writes every matching component. Each getter inverse-lerps the value of the first component
 * found. SetUpPerformance applies a VehicleSerializableData to the car after waiting for the
 * wheels to be ready.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Get performance of the car.
/// </summary>
public class VehiclePerformance : MonoBehaviour
{
    public float Steer
    {
        get
        {
            Wheel wheel = GetComponentInChildren<Wheel>();

            // Reads only the first Wheel. With Steering Min 1 and Max 3, a sideways friction of
            // 2.5 returns 0.75, and values outside the range clamp to 0 or 1.
            return Mathf.InverseLerp(VehicleData.Script.Steering.Min, VehicleData.Script.Steering.Max, wheel.sidewaysFriction);
        }
        set
        {
            Wheel[] wheels = GetComponentsInChildren<Wheel>();

            foreach (Wheel wheel in wheels)
            {
                // Mathf.Lerp clamps value, so 1.5 sets the same friction as 1.
                wheel.sidewaysFriction = Mathf.Lerp(VehicleData.Script.Steering.Min, VehicleData.Script.Steering.Max, value);
            }
        }
    }

    public float Brake
    {
        get
        {
            Suspension spring = GetComponentInChildren<Suspension>();

            return Mathf.InverseLerp(VehicleData.Script.Braking.Min, VehicleData.Script.Braking.Max, spring.brakeForce);
        }
        set
        {
            Suspension[] springs = GetComponentsInChildren<Suspension>();

            foreach (Suspension spring in springs)
            {
                spring.brakeForce = Mathf.Lerp(VehicleData.Script.Braking.Min, VehicleData.Script.Braking.Max, value);
            }
        }
    }

    public float Acceleration
    {
        get
        {
            Wheel wheel = GetComponentInChildren<Wheel>();

            return Mathf.InverseLerp(VehicleData.Script.Acceleration.Min, VehicleData.Script.Acceleration.Max, wheel.forwardFriction);
        }
        set
        {
            Wheel[] wheels = GetComponentsInChildren<Wheel>();

            foreach (Wheel wheel in wheels)
            {
                wheel.forwardFriction = Mathf.Lerp(VehicleData.Script.Acceleration.Min, VehicleData.Script.Acceleration.Max, value);
            }
        }
    }

    public float TopSpeed
    {
        get
        {
            GasMotor motor = GetComponentInChildren<GasMotor>();
            // Top speed is stored as the time of the third torque-curve key, so the curve needs at
            // least three keys.
            return Mathf.InverseLerp(VehicleData.Script.TopSpeed.Min, VehicleData.Script.TopSpeed.Max, motor.torqueCurve.keys[2].time);
        }
        set
        {
            GasMotor motor = GetComponentInChildren<GasMotor>();

            // AnimationCurve.keys returns a copy, so the edited array must be assigned back below
            // for the change to take effect.
            Keyframe[] keys = motor.torqueCurve.keys;

            // The second key sits 3 below the third. With TopSpeed Min 50, Max 150 and value 0.5,
            // key 2 moves to 100 and key 1 to 97.
            keys[1].time = (Mathf.Lerp(VehicleData.Script.TopSpeed.Min, VehicleData.Script.TopSpeed.Max, value) - 3);
            keys[2].time = (Mathf.Lerp(VehicleData.Script.TopSpeed.Min, VehicleData.Script.TopSpeed.Max, value));

            motor.torqueCurve.keys = keys;
            motor.GetMaxRPM();
        }
    }

    public float FrontWheelsSlipThreshold
    {
        get
        {
            var wheels = GetComponentsInChildren<Wheel>();

            foreach (Wheel wheel in wheels)
            {
                if (IsFrontWheel(wheel))
                {
                    // Returns the threshold of the first front wheel found; the setter writes all
                    // front wheels.
                    return wheel.GetComponent<TireMarkCreate>().slipThreshold;
                }
            }

            throw new UnityException("Vehicle doesn't have front wheel!");
        }

        set
        {
            var wheels = GetComponentsInChildren<Wheel>();

            foreach (Wheel wheel in wheels)
            {
                if (IsFrontWheel(wheel))
                {
                    wheel.GetComponent<TireMarkCreate>().slipThreshold = value;
                }
            }
        }
    }

    public float BackWheelsSlipThreshold
    {
        get
        {
            var wheels = GetComponentsInChildren<Wheel>();

            foreach (Wheel wheel in wheels)
            {
                if (!IsFrontWheel(wheel))
                {
                    return wheel.GetComponent<TireMarkCreate>().slipThreshold;
                }
            }

            throw new UnityException("Vehicle doesn't have back wheel!");
        }

        set
        {
            var wheels = GetComponentsInChildren<Wheel>();

            foreach (Wheel wheel in wheels)
            {
                if (!IsFrontWheel(wheel))
                {
                    wheel.GetComponent<TireMarkCreate>().slipThreshold = value;
                }
            }
        }
    }

    /// <summary>
    /// A wheel counts as front when its parent's name contains FL or FR; every other wheel is
    /// treated as a back wheel.
    /// </summary>
    private bool IsFrontWheel(Wheel wheel)
    {
        return (wheel.transform.parent.name.Contains("FL") || wheel.transform.parent.name.Contains("FR"));
    }

    public IEnumerator SetUpPerformance(VehicleSerializableData data)
    {
        //Have to do set up via coroutine, because the Wheel Collider needs time to get ready.

        yield return null;
        yield return new WaitForFixedUpdate();

        // Slip thresholds are fixed rather than read from data: 4 for front wheels and 2 for back
        // wheels.
        FrontWheelsSlipThreshold = 4f;
        BackWheelsSlipThreshold = 2f;

        // Data values act as 0 to 1 fractions of each VehicleData range.
        Acceleration = data.Acceleration;
        TopSpeed = data.TopSpeed;
        Steer = data.Steering;
        Brake = data.Braking;
    }
}
