using UnityEngine;

/// <summary>
/// Animator state hook that calls a named method on the underwater enemy when the state is entered.
/// </summary>
public class UnderwaterEnemyAnimBehaviour : StateMachineBehaviour
{
    /// <summary>
    /// Only enter and enterAction have an effect; the other flags gate empty blocks.
    /// </summary>
    public string TAG = string.Empty;
    public bool enter;
    public bool update;
    public bool exit;
    public bool move;
    public bool machineEnter;
    public bool machineExit;
    public string enterAction;
    public bool isMove;

    public UnderwaterNavPointEnemyController enemyController;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (enter)
        {
            // Resolved lazily from EnemyAnimatorNew on the animator object. The cast throws if
            // that controller is not underwater, and a state asset shared by several animators
            // keeps the first one it finds.
            if (enemyController == null)
            {
                var animatorNew = animator.GetComponent<EnemyAnimatorNew>();
                enemyController = (UnderwaterNavPointEnemyController)animatorNew.enemyController;
            }
            // Invoke with a delay of 0 runs the method by name on a later frame, not right away; a
            // misspelled enterAction only logs an error.
            enemyController.Invoke(enterAction, 0);
        }
        base.OnStateEnter(animator, stateInfo, layerIndex);
    }


    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (update)
        {
        }
        base.OnStateUpdate(animator, stateInfo, layerIndex);
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (exit)
        {
        }
        base.OnStateExit(animator, stateInfo, layerIndex);
        if (isMove)
        {
        }
    }

    // OnStateMove is called right after Animator.OnAnimatorMove(). Code that processes and affects root motion should be implemented here
    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateMove(animator, stateInfo, layerIndex);
    }

    // OnStateMachineEnter is called when entering a state machine via its Entry Node
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        if (machineEnter)
        {
        }
        base.OnStateMachineEnter(animator, stateMachinePathHash);
    }

    // OnStateMachineExit is called when exiting a state machine via its Exit Node
    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        if (machineExit)
        {
        }

        base.OnStateMachineExit(animator, stateMachinePathHash);
    }
}
