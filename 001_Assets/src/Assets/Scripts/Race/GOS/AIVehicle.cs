using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

[RequireComponent(typeof(UnityEngine.NavMeshAgent))]
public class AIVehicle : MonoBehaviour 
{
    public enum AIDriveBehaviour { SAFE, SLOW, NORMAL, FAST, CRAZY}

	private UnityEngine.NavMeshAgent agent;
	public AIDriveBehaviour behaviour;

	//maximum possible speed
	[System.NonSerialized]
	public float Speed;

	[System.NonSerialized]
	public float Acceleration;


	public void SetTarget(Vector3 target){
        NavMeshPath path = new NavMeshPath();

		//Set target for AI
        if (agent.CalculatePath(target, path))
        {
            agent.path = path;
        }
	}

	public void StartRace(){
		//enable AIAnimator and NavMeshAgent components

		agent.enabled = true;
		GetComponent<AIAnimator> ().enabled = true;

		//overriding waypoints system by setting targetLocation to starting point
		SetTarget (LapCounter.GetStartingCheckpoint ());

        // Start must have run first, since it assigns agent and Speed.
        SetBehaviour((int)RaceSetUp.CurrentRace.Difficulty + 2);
	}

	void Start(){
		//get and save maximum speed for later use
		agent = GetComponent<UnityEngine.NavMeshAgent>();

		// Each vehicle gets a random offset of up to 1 on its top speed, then is held at 0 until
		// AIAnimator ramps it up.
		agent.speed +=  UnityEngine.Random.Range (-1f, 1f);
		this.Speed = agent.speed ;
		this.Acceleration = agent.acceleration;
		agent.speed = 0;
	}

	//changing behabiour means that AI vehicle should be faster
	public void SetBehaviour( int level){
		// Level is 1-based, so level 1 is SAFE; an out-of-range level gives no boost.
		behaviour = (AIDriveBehaviour)(level-1);
		// The boost compounds on every call: Speed 20 at NORMAL becomes 27.2, and a second call
		// makes it about 37.
		this.Speed += Speed * BehaviourAdjusting();

		AIAnimator animator = GetComponent<AIAnimator> ();
		animator.Acceleration += animator.Acceleration * BehaviourAdjusting ();
		animator.Brake += animator.Brake * BehaviourAdjusting ();
	}

	private float BehaviourAdjusting(){
		switch (behaviour) {
		case AIDriveBehaviour.SAFE: return 0.2f;
		case AIDriveBehaviour.SLOW: return 0.28f;
		case AIDriveBehaviour.NORMAL: return 0.36f;
		case AIDriveBehaviour.FAST: return 0.44f;
		case AIDriveBehaviour.CRAZY: return 0.58f;
		default: return 0f;
		}
	}
}
