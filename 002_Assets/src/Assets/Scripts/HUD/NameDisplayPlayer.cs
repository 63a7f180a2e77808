/*
 * Keeps a text field showing the local player's name from PlayfabManager. Each enable writes the
 * current name and starts listening for the player-info-loaded signal, so a later load refreshes
 * the text. Each disable removes the listener.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.HUD {
   public class NameDisplayPlayer : MonoBehaviour {
      public TextMeshProUGUI NameText;

      /// <summary>
      /// True only while UpdateName is attached to the signal. It stops repeated enables from
      /// adding the listener twice, and it lets Unsubscribe skip removal when nothing was added.
      /// </summary>
      private bool _bListenerRegistered;

      private void OnEnable() {
         UpdateName();
         Subscribe();
      }

      private void OnDisable() {
         Unsubscribe();
      }

      private void Subscribe() {
         if ( !_bListenerRegistered ) {
            _bListenerRegistered = true;
            Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.AddListener( UpdateName );
         }
      }

      private void Unsubscribe() {
         if ( _bListenerRegistered ) {
            _bListenerRegistered = false;
            if ( Singleton<PlayfabManager>.Instance != null ) {
               Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.RemoveListener( UpdateName );
            }
         }
      }

      private void UpdateName() {
         NameText.text = Singleton<PlayfabManager>.Instance.PlayerName;
      }
   }
}
