/*
 * Holds three inspector-assigned term selectors for a tutorial; it has no logic.
 */
using DorlaVia.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Localization {
   public class Tutorial2Localization : MonoBehaviour {
      public I2TermSelector Step1;
      public I2TermSelector Step2;
      public I2TermSelector ShootTheGoal;
   }
}
