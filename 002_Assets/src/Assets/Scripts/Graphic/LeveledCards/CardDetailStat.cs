/*
 * Shows one card stat: SetValue writes the number as text, SetAddition passes a bonus to the
 * quality addition controller, and HighlightStat shows or hides the highlight image's GameObject.
 * Each method does nothing when its inspector reference is unassigned, so a partly wired prefab
 * still works.
 */
using UnityEngine;
using TMPro;
using Assets.Scripts.Screens.AlbumScreen;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class CardDetailStat: MonoBehaviour {
        public TextMeshProUGUI Value;
        public QualityAdditionController QualityAddition;
        public Image StatHighlighter;
        // Use this for initialization
        private void Start() {

        }

        // Update is called once per frame
        private void Update() {

        }

        public void SetValue(int val) {
            if (Value != null) {
                Value.text = val.ToString();
            }
        }

        public void SetAddition(int addition) {
            if (QualityAddition != null) {
                QualityAddition.SetAddition(addition);
            }
        }

        /// <summary>
        /// Called with no argument, it shows the highlight; pass false to hide it.
        /// </summary>
        public void HighlightStat(bool highlight = true) {
            if (StatHighlighter != null) {
                StatHighlighter.gameObject.SetActive(highlight);
            }
        }
    }
}
