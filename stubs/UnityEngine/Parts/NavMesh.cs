// Stand-in for the Unity engine: NavMeshAgent moving in a straight line toward its destination, NavMesh sampling, NavMeshObstacle.
namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		public Vector3 position;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		// Without a baked mesh every point is on it: the point itself is returned.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}
	}

	public class NavMeshObstacle : Behaviour { }

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float angularSpeed = 120f;
		public float stoppingDistance;
		public float radius = 0.5f;
		public bool updatePosition = true;
		public bool updateRotation = true;
		public bool isStopped;
		Vector3 target;

		public bool hasPath { get; private set; }
		public bool pathPending => false;
		public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
		public Vector3 steeringTarget => hasPath ? target : transform.position;
		public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;

		public bool SetDestination(Vector3 target)
		{
			this.target = target;
			hasPath = true;
			return true;
		}
		public void Stop() { isStopped = true; }
		public void Resume() => isStopped = false;

		void Update()
		{
			float dt = Time.deltaTime;
			if (!hasPath || isStopped || dt <= 0) return;
			Vector3 to = target - transform.position;
			// Full steps while outside the stopping distance (never past the target), so the agent ends
			// a little inside it, as Unity's does.
			if (to.magnitude <= stoppingDistance) return;
			float step = Mathf.Min(speed * dt, to.magnitude);
			if (step <= 1e-5f) return;
			Vector3 dir = to.normalized;
			if (updatePosition) transform.position += dir * step;
			Vector3 flat = new Vector3(dir.x, 0, dir.z);
			if (updateRotation && flat.sqrMagnitude > 1e-6f)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
		}
	}
}
