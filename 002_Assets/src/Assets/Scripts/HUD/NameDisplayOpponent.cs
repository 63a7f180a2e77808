/*
 * Shows an opponent's name in an optional text field; with no field assigned, SetName does
 * nothing.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.HUD {
   public class NameDisplayOpponent : MonoBehaviour {
      public TextMeshProUGUI NameText;

      public void SetName( string name ) {
         if ( NameText != null ) {
            NameText.text = name;
         }
      }
   }
}
