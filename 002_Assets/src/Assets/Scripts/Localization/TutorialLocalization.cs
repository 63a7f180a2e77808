/*
 * Holds inspector-assigned opponent and player term selectors; it has no logic.
 */
using DorlaVia.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Localization {
   public class TutorialLocalization : MonoBehaviour {
      public I2TermSelector Opponent;
      public I2TermSelector Player;
   }
}
