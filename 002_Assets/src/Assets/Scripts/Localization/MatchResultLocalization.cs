/*
 * Holds inspector-assigned term selectors for victory, defeat and draw, plus a Localize component;
 * it has no logic.
 */
using I2.Loc;
using DorlaVia.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Localization {
   public class MatchResultLocalization : MonoBehaviour {
      public I2TermSelector VictoryTerm;
      public I2TermSelector DefeatTerm;
      public I2TermSelector DrawTerm;
      public Localize Localize;
   }
}
