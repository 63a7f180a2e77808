using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;
namespace Assets.Scripts.Data.Cards
{
  /// <summary>
  /// Values are implicit: All is 0, so an unset field reads All, and NumOfCards is 10. Inserting a
  /// member shifts every later value.
  /// </summary>
  public enum CardChangeType
  {

    ///<summary>All of the change types except NewCard/NumOfCards.
    /// Used to broadcast a change to the card data so every other component listening will
    /// recieve the event. </summary>
    All,

    /// <summary> A change for the Lock state. </summary>
    Lock,
    /// <summary> A change for the Own state. </summary>
    Own,
    /// <summary> A change for the card level. </summary>
    Level,
    /// <summary> A change for the strength/attack of the card. </summary>
    Strength,
    /// <summary> A change for the jump of the card. </summary>
    Jump,
    /// <summary> A change for the speed of the card. </summary>
    Speed,
    /// <summary> A change for the quality/rarity of the card. </summary>
    Quality,

    /// <summary> A change for the card discount. </summary>
    Discount,

    /// <summary> A change for the NewCard state. </summary>
    NewCard,

    /// <summary> A change for the number of cards owned of the current card. </summary>
    NumOfCards
  }
}
