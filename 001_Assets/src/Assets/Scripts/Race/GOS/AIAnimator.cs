/*
 * Drives a NavMeshAgent vehicle's look and speed on each physics step. It spins the wheels from
 * the agent's speed and turns the steering wheels from how far the body yawed since the last step.
 * It eases agent.speed toward the top speed held by AIVehicle, slowing near the next path corner
 * by how sharp the turn is. Engine pitch is nudged up or down from the speed ratio. Awake must run
 * first to cache the agent.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.NavMeshAgent))]
public class AIAnimator : MonoBehaviour {

	public GameObject[] Wheels;
	public GameObject[] SteeringWheels;
	public float Acceleration;
	public float Brake;
    
    [Header("Physic")]
    public AnimationCurve SteerToSpeedRatio = AnimationCurve.Linear(0, 1, 90, 0.1f);
	[Header("Steering")]
	[Range(0f, 45f)] public float MaxAngle;
	public float SteeringSpeed;
	private float currentAngle = 0f;

	[Header("Sound")]
	public AudioSource Motor;
	public float PitchStep;
	public float PitchMax;
	public float[] PitchStepBackMax;
	public float PitchMin;

	private UnityEngine.NavMeshAgent agent;
	private float lastRotation = 0f;

	void FixedUpdate(){
		//will rotate wheels depending on speed
		foreach (GameObject wheel in Wheels)
			wheel.transform.Rotate (Mathf.Sqrt(agent.speed), 0, 0,Space.Self);
		
		//angles
		float steer = Mathf.DeltaAngle(transform.eulerAngles.y, lastRotation);
		lastRotation = transform.eulerAngles.y;
		// Yaw change since the last step, doubled and clamped. For example, yaw moving from 10 to
		// 13 gives DeltaAngle -3 and steer -6, so the steering wheels turn toward 96 degrees.
		steer = Mathf.Clamp (steer * 2, -this.MaxAngle, this.MaxAngle);
		currentAngle = Mathf.MoveTowards (currentAngle, steer, SteeringSpeed);
		//wheels for steering
		Vector3 steeringWheelsRotation = new Vector3 (0, 90 - currentAngle, 0);
		foreach (GameObject wheel in SteeringWheels)
			wheel.transform.localEulerAngles = steeringWheelsRotation;


        float targetSpeed = GetComponent<AIVehicle>().Speed;

        if (Vector3.Distance(agent.steeringTarget, transform.position) < 8f)
        {
            Vector3 targetPos = agent.steeringTarget;
            Vector2 directionToTarget = new Vector2(targetPos.x - transform.position.x, agent.steeringTarget.z - transform.position.z);
            float steeringToTargetAngle = Mathf.Atan2(directionToTarget.x, directionToTarget.y) * Mathf.Rad2Deg;

            // Near the corner, speed scales by the curve at the absolute heading error. With the
            // default curve, a 45 degree error gives 0.55, so Speed 20 becomes 11.
            targetSpeed = GetComponent<AIVehicle>().Speed * this.SteerToSpeedRatio.Evaluate(Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, steeringToTargetAngle)));
        }

		//physic
		if (agent.speed < targetSpeed) // acceleration
            targetSpeed = Mathf.MoveTowards(agent.speed, targetSpeed, Acceleration);
		else //brake
            targetSpeed = Mathf.MoveTowards(agent.speed, targetSpeed, Brake);

		//sound
        float speedRatio = Mathf.Clamp01(agent.speed / GetComponent<AIVehicle>().Speed);
		if (speedRatio < 0.4) { //low speed
			Motor.pitch -= PitchStep;
			if (Motor.pitch < PitchMin) 
				Motor.pitch = PitchMin;
		} else if (speedRatio > 0.6) { //high speed
			Motor.pitch += PitchStep;
			// Past PitchMax the pitch drops to a random entry of PitchStepBackMax instead of
			// clamping.
			if (Motor.pitch > PitchMax)
				Motor.pitch = PitchStepBackMax[Random.Range(0,PitchStepBackMax.Length)];
		}

		// Applied last, so the pitch check above reads the previous step's speed; the change per
		// step is fixed, not scaled by time.
		agent.speed = targetSpeed;
	}

	void Awake(){
		agent = GetComponent<UnityEngine.NavMeshAgent> ();
		Motor.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
	}
}
