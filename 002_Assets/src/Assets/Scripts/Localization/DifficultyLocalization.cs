/*
 * Holds inspector-assigned term selectors for easy, normal and hard, plus a Localize component; it
 * has no logic of its own.
 */
using I2.Loc;
using DorlaVia.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Localization {
   public class DifficultyLocalization : MonoBehaviour {
      public I2TermSelector Easy;
      public I2TermSelector Normal;
      public I2TermSelector Hard;
      public Localize Localize;
   }
}
