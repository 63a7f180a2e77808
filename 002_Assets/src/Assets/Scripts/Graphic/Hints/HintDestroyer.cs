/*
 * AnimationOut removes a hint in one of three ways chosen by two flags: it destroys the parent,
 * destroys itself, or only deactivates itself.
 */
using UnityEngine;
namespace Assets.Scripts.Graphic.Hints {
    public class HintDestroyer : MonoBehaviour {
        public bool DestroyOnAnimOut;
        public bool DestroyParentObject;

        public void AnimationOut() {
            // DestroyParentObject wins when both flags are set.
            if (this.DestroyParentObject) {
                Destroy(transform.parent.gameObject);
            } else if (this.DestroyOnAnimOut) {
                Destroy(this.gameObject);
            } else {
                this.gameObject.SetActive(false);
            }
        }
    }
}
