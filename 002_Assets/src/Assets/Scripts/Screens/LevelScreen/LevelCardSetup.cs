using System;
using System.Linq;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;

namespace Assets.Scripts.Screens.LevelScreen
{
    /// <summary>
    /// Serializable, so Unity can store these plain fields with the asset or scene that holds the
    /// level setup.
    /// </summary>
    [Serializable]
    public class LevelCardSetup
    {
        /// <summary>
        /// Serve to see rather a card is from player, bot or coaches
        /// </summary>
        public PlayerControlType ControlType;
        /// <summary>
        /// Id of card preset
        /// </summary>
        public CardID CardID;

        public int Quality;

        public int OriginalQuality;

        /// <summary>
        /// Starts as an empty string rather than null, so string methods need no null check.
        /// </summary>
        public string AltName = string.Empty;

        /// <summary>
        /// Citizen level - start from 1 for citizens 0 for creatures
        /// </summary>
        public int Level;

        /// <summary>
        /// Choice for searching ability preset in card preset
        /// </summary>
        public int AbilityIndex;

        /// <summary>
        /// AI preset if card is from bot
        /// </summary>
        public AIPreset AIPreset = AIPreset.Default();
    }
}
