/*
 * Holds the per-match setup: player and opponent card arrays, control types and match flags. The
 * four fixed slot properties on each side forward to index-based getters. When an index is past
 * the array end, these getters return a fallback (a new LevelCardSetup, CardID.Undefined or -1)
 * rather than throwing.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;

namespace Assets.Scripts.SoccerMatchManager
{
    [System.Serializable]
    public class LevelSettings
    {
        public LevelCardSetup[] PlayerTeam;
        public LevelCardSetup[] OpponentTeam;
        public PlayerControlType PlayerControlType;
        public PlayerControlType OpponentControlType;

        public bool IsTournament;
        public bool DrawAllowed;
        public bool IsTutorial;

        /// <summary>
        /// Left slots 0–3 map to PlayerTeam. With a three-card team, LeftCard4Setup yields a new
        /// default setup.
        /// </summary>
        public LevelCardSetup LeftCard1Setup => GetPlayerCard(0);
        public LevelCardSetup LeftCard2Setup => GetPlayerCard(1);
        public LevelCardSetup LeftCard3Setup => GetPlayerCard(2);
        public LevelCardSetup LeftCard4Setup => GetPlayerCard(3);
        /// <summary>
        /// Right slots map to OpponentTeam in the same way.
        /// </summary>
        public LevelCardSetup RightCard1Setup => GetOpponentCard(0);
        public LevelCardSetup RightCard2Setup => GetOpponentCard(1);
        public LevelCardSetup RightCard3Setup => GetOpponentCard(2);
        public LevelCardSetup RightCard4Setup => GetOpponentCard(3);

        /// <summary>
        /// With a two-card opponent team, Opponent3 and Opponent4 give CardID.Undefined, and Level3
        /// and Level4 give -1.
        /// </summary>
        public CardID Opponent1 => GetOpponentCardID(0);
        public CardID Opponent2 => GetOpponentCardID(1);
        public CardID Opponent3 => GetOpponentCardID(2);
        public CardID Opponent4 => GetOpponentCardID(3);
        public int Level1 => GetOpponentLevel(0);
        public int Level2 => GetOpponentLevel(1);
        public int Level3 => GetOpponentLevel(2);
        public int Level4 => GetOpponentLevel(3);

        /// <summary>
        /// Reads Length directly, so PlayerTeam must be non-null. Each out-of-range call returns a
        /// newly created default setup.
        /// </summary>
        public LevelCardSetup GetPlayerCard(int index)
        {
            if (index < PlayerTeam.Length)
                return PlayerTeam[index];

            return new LevelCardSetup();
        }

        public LevelCardSetup GetOpponentCard(int index)
        {
            if (index < OpponentTeam.Length)
                return OpponentTeam[index];

            return new LevelCardSetup();
        }

        public CardID GetOpponentCardID(int index)
        {
            if (index < OpponentTeam.Length)
                return OpponentTeam[index].CardID;

            return CardID.Undefined;
        }

        public int GetOpponentLevel(int index)
        {
            if (index < OpponentTeam.Length)
                return OpponentTeam[index].Level;

            // -1 marks a missing opponent slot, the same sentinel GetSelectedPlayerLevel uses for
            // errors.
            return -1;
        }
    }
}
