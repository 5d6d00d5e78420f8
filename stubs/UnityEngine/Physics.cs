// Stand-in for Unity's physics objects (Rigidbody, colliders, collisions): data only.

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 angularVelocity;
	}

	public class Collider : Component { }

	public class BoxCollider : Collider { }

	public class Collision
	{
		public Collider collider { get; set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}
}
