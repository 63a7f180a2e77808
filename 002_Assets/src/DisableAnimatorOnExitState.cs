using UnityEngine;

public class DisableAnimatorOnExitState : StateMachineBehaviour 
{
  /// <summary>
  /// Disables the animator component on this layer on exit 
  /// state.
  /// </summary>
  /// <param name="animator">Animator.</param>
  /// <param name="stateInfo">State info.</param>
  /// <param name="layerIndex">Layer index.</param>
  override public void OnStateExit(Animator animator, 
        AnimatorStateInfo stateInfo, 
        int layerIndex) {
    // Acts when the state is left rather than entered, so this state itself still plays.
    animator.enabled = false;
  }
}
