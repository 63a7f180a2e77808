using UnityEngine;

/// <summary>
///  Destroy the gameobject.
/// </summary>
public class DestroyOnEnterState : StateMachineBehaviour
{

  /// <summary>
  /// Destroys the game object.
  /// </summary>
  /// <param name="animator">Animator.</param>
  /// <param name="stateInfo">State info.</param>
  /// <param name="layerIndex">Layer index.</param>
  public override void OnStateEnter(Animator animator, 
        AnimatorStateInfo stateInfo, 
        int layerIndex) {
    // Destroys the whole object that carries the Animator, not just the component.
    Destroy(animator.gameObject);
  }
}
