using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    [RequireComponent(typeof (UnityEngine.NavMeshAgent))]
    [RequireComponent(typeof (ThirdPersonCharacter))]
    public class AICharacterControl : MonoBehaviour
    {
        public UnityEngine.NavMeshAgent agent { get; private set; }             // the navmesh agent required for the path finding
        public ThirdPersonCharacter character { get; private set; } // the character we are controlling
        public Transform target;                                    // target to aim for


        private void Start()
        {
            // get the components on the object we need ( should not be null due to require component so no need to check )
            agent = GetComponentInChildren<UnityEngine.NavMeshAgent>();
            character = GetComponent<ThirdPersonCharacter>();

            // The agent only plans the path and moves the transform; it does not turn it, so the
            // facing is left to the character through Move.
            agent.updateRotation = false;
            agent.updatePosition = true;
        }


        private void Update()
        {
            // With no target, a zero move is still sent every frame so the character is driven to
            // stand still.
            if (target != null)
            {
                // The destination is set again every frame so a moving target is followed.
                agent.SetDestination(target.position);
                character.Move(agent.desiredVelocity, false, false);
            }
            else
                character.Move(Vector3.zero, false, false);
        }


        public void SetTarget(Transform target)
        {
            this.target = target;
        }
    }
}
