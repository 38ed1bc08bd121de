// Stand-in for the engine's navigation (UnityEngine.AI): agents walk straight to their destination.
namespace UnityEngine.AI
{
    /// <summary>
    /// Walks in a straight line toward the destination at speed (m/s), facing the way it moves, until within
    /// stoppingDistance. The whole world counts as NavMesh.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        public int avoidancePriority = 50;

        Vector3 target;
        bool hasTarget;

        public Vector3 velocity { get; private set; }

        /// <summary>True while enabled on an active object.</summary>
        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;

        /// <summary>The set destination, or the agent's position when there is none.</summary>
        public Vector3 destination
        {
            get => hasTarget ? target : transform.position;
            set => SetDestination(value);
        }

        public float remainingDistance => hasTarget ? Vector3.Distance(transform.position, target) : 0f;

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                return false;
            }
            this.target = target;
            hasTarget = true;
            return true;
        }

        /// <summary>Moves the agent to position and drops its destination.</summary>
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasTarget = false;
            velocity = Vector3.zero;
            return true;
        }

        internal override void EngineUpdate(float deltaTime)
        {
            velocity = Vector3.zero;
            if (!hasTarget || isStopped || deltaTime <= 0f)
            {
                return;
            }
            Vector3 pos = transform.position;
            Vector3 to = target - pos;
            float step = Mathf.Min(speed * deltaTime, to.magnitude - stoppingDistance);
            if (step <= 0f)
            {
                return;
            }
            Vector3 dir = to.normalized;
            transform.position = pos + dir * step;
            velocity = dir * (step / deltaTime);
            var flat = new Vector3(dir.x, 0f, dir.z);
            if (flat.sqrMagnitude > 1e-6f)
            {
                transform.rotation = Quaternion.LookRotation(flat);
            }
        }
    }

    /// <summary>Marks an object agents should avoid; agents here ignore it.</summary>
    public class NavMeshObstacle : Behaviour
    {
    }
}
