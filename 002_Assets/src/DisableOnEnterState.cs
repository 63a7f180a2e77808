using UnityEngine;

/// <summary>
/// Disables the gameobject on entering state.
/// </summary>
public class DisableOnEnterState : StateMachineBehaviour
{
  /// <summary>
  /// Disable the gameobject.
  /// </summary>
  public override void OnStateEnter(Animator animator, 
        AnimatorStateInfo stateInfo, 
        int layerIndex) {
    // Hides the whole GameObject, which also halts its Animator.
    animator.gameObject.SetActive(false);
  }
}
