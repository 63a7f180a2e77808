using UnityEngine;

/// <summary>
///  Disable the animator on enter state
/// </summary>
public class DisableAnimatorOnEnterState : StateMachineBehaviour 
{
  /// <summary>
  /// Disables the animator component on this layer on enter 
  /// state.
  /// </summary>
  /// <param name="animator">Animator.</param>
  /// <param name="stateInfo">State info.</param>
  /// <param name="layerIndex">Layer index.</param>
	public override void OnStateEnter(Animator animator, 
				AnimatorStateInfo stateInfo, 
				int layerIndex) {
    // Stops the Animator when this state is entered, while the GameObject stays active.
    animator.enabled = false;
	}
}
