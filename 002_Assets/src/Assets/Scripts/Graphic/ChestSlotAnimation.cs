/*
 * Sets the chest image and turns its own GameObject off AnimLen seconds later, 2.3 by default.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
    public class ChestSlotAnimation : MonoBehaviour
    {
        public Image ChestIcon;
        public float AnimLen = 2.3f;

	    void Start ()
	    {
	        
	    }
	
	    void Update () {
		
	    }

        public void Animate(Sprite chestIcon)
        {
            if (ChestIcon != null && chestIcon != null)
            {
                ChestIcon.sprite = chestIcon;
            }

            // Invoke finds Deactivate by name, so renaming that method stops the hide.
            Invoke("Deactivate", AnimLen);
        }

        private void Deactivate()
        {
            gameObject.SetActive(false);
        }
    }
}
