using UnityEngine;

/// <summary>
/// The destroy animator on enter state.
/// </summary>
public class DestroyAnimatorOnEnterState : StateMachineBehaviour
{
  /// <summary>
  /// Destroys the animator component attached to this gameobject.
  /// </summary>
  /// <param name="animator">Animator.</param>
  /// <param name="stateInfo">State info.</param>
  /// <param name="layerIndex">Layer index.</param>
  public override void OnStateEnter(Animator animator, 
        AnimatorStateInfo stateInfo, 
        int layerIndex) {
    // Removes only the Animator component, so the GameObject itself stays in the scene.
    GameObject.Destroy(animator);
  }
}
