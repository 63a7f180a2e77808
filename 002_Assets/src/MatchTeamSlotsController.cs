/*
 * Fills two rows of player slots, left and right, from two player controllers, and moves one
 * highlight within each row by index. It also finds the slot bound to a given player so that slot
 * can play its elimination smoke.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using System.Linq;
using UnityEngine;

public class MatchTeamSlotsController : MonoBehaviour {
   /// <summary>
   /// Both highlights start at 0, so the first highlight call on a row clears slot 0 before
   /// lighting the new index.
   /// </summary>
   private int _highlightedPlayerLeft = 0;
   private int _highlightedPlayerRight = 0;
   private int _availablePlayersLeft = 0;
   private int _availablePlayersRight = 0;
   public MatchPlayerSlotController[] PlayerSlotsLeft = new MatchPlayerSlotController[4];
   public MatchPlayerSlotController[] PlayerSlotsRight = new MatchPlayerSlotController[4];

   public void InitializeFromPlayerControllers( PlayerController leftPlayer, PlayerController rightPlayer ) {
      // Positions past a team's Players count receive null, which clears that slot. Both arrays
      // must hold at least four assigned slots.
      for ( int i = 0; i < 4; i++ ) {
         PlayerSlotsLeft[i].InitializeFromMatchPlayer( i < leftPlayer.Players.Count ? leftPlayer.Players[i] : null );
         PlayerSlotsRight[i].InitializeFromMatchPlayer( i < rightPlayer.Players.Count ? rightPlayer.Players[i] : null );
      }
      // Counts only defined cards; for example, three defined cards and one Undefined card give 3.
      _availablePlayersLeft = leftPlayer.Players.Count( card => card != null && card.CardID != CardID.Undefined );
      _availablePlayersRight = rightPlayer.Players.Count( card => card != null && card.CardID != CardID.Undefined );
   }

   public void HighlightPlayerAtIndexLeft( int index ) {
      PlayerSlotsLeft[_highlightedPlayerLeft].SetActiveHighlight( false );
      _highlightedPlayerLeft = index;
      PlayerSlotsLeft[_highlightedPlayerLeft].SetActiveHighlight( true );
   }

   public void HighlightPlayerAtIndexRight( int index ) {
      PlayerSlotsRight[_highlightedPlayerRight].SetActiveHighlight( false );
      _highlightedPlayerRight = index;
      PlayerSlotsRight[_highlightedPlayerRight].SetActiveHighlight( true );
   }

   public void AnimateEliminationSmoke( MatchPlayer player, float delayInSeconds ) {
      // Searches the left row first, then the right, matching the bound player by reference. Every
      // array element must be non-null.
      MatchPlayerSlotController playerSlot = PlayerSlotsLeft.FirstOrDefault( p => p.AssociatedPlayer == player ) ?? PlayerSlotsRight.FirstOrDefault( p => p.AssociatedPlayer == player );

      if ( playerSlot != null ) {
         playerSlot.AnimateEliminationSmokeDelayed( delayInSeconds );
      }
      else {
         Debug.LogError( "Player not found" );
      }
   }
}
