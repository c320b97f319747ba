// Stand-in for UnityEngine.AI: a NavMeshAgent walks straight to its destination at its speed each frame, written from the game's calls.
namespace UnityEngine.AI
{
	public class NavMeshAgent : MonoBehaviour
	{
		public float speed = 3.5f, stoppingDistance;
		public bool isStopped, updateRotation = true, updateUpAxis = true;
		public Vector3 velocity { get; private set; }
		public Vector3 destination { get; private set; }
		public bool hasPath { get; private set; }
		/// <summary>
		/// SetDestination sets the path at once, so this is always false. Unity may compute the
		/// path over later frames.
		/// </summary>
		public bool pathPending => false;
		public bool isOnNavMesh => isActiveAndEnabled;
		public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : 0f;

		public bool SetDestination(Vector3 target)
		{
			if (!isActiveAndEnabled) return false;
			destination = target;
			hasPath = true;
			return true;
		}

		private void Update()
		{
			velocity = Vector3.zero;
			if (!hasPath || isStopped) return;
			var position = transform.position;
			var next = Vector3.MoveTowards(position, destination, speed * Time.deltaTime);
			if (Time.deltaTime > 0f) velocity = (next - position) / Time.deltaTime;
			transform.position = next;
			if (next == destination) hasPath = false;
		}

		private void OnDisable()
		{
			hasPath = false;
			isStopped = false;
			velocity = Vector3.zero;
		}
	}
}
