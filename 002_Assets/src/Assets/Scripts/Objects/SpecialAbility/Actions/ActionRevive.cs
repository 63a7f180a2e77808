/*
 * When the owner card is about to die, puts a configured card at a configured level into the same
 * slot and sets StopDying on the controller. The card ID and level come from ParseData's JSON, and
 * GetDescParam shows the revived card's localized name in green.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using PlayFab.Json;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionRevive : AAction
    {
        private CardID _revive;
        /// <summary>
        /// Level used when the JSON has no integer "Level" entry.
        /// </summary>
        private int _level = 1;

        public ActionRevive(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel)
            : base(parentAbility, cardDef, playerLevel) {

        }

        public override void RegisterListeners() {
            parentAbility.Player.SignalBeforeDie.AddListener(CallApply);
        }

        public override void UnregisterListeners() {
            parentAbility.Player.SignalBeforeDie.RemoveListener(CallApply);
        }

        public void CallApply() {
            Apply();
        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;

            MatchCardController self = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);

            if (self) {
                // _revive holds the enum's default value until ParseData reads a "Card" entry.
                self.owner.SetSlot(_revive, _level);
                self.StopDying = true;
                self.View.ShowUseAbility();
                return true;
            }
            else
                UnityEngine.Debug.LogError("Not found self, revive");

            return false;
        }

        protected override void ParseData(string data)
        {
            JsonObject json = (JsonObject)JsonWrapper.DeserializeObject(data);

            if (json.ContainsKey("Card"))
            {
                string id = json["Card"] as string;
                // Enum.Parse throws for a name that is not a CardID member.
                if (id != null)
                    _revive = (CardID)System.Enum.Parse(typeof(CardID), id);
            }

            if (json.ContainsKey("Level"))
            {
                // Only a boxed int is accepted; a level stored as another numeric type such as
                // long is ignored and 1 stays.
                bool isInt = json["Level"] is int;
                if (isInt)
                    _level = (int)json["Level"];
            }
        }

        public override DescParamText GetDescParam(int level, bool isLevelUp)
        { 
            string id = string.Format("<color=#008000ff>{0}</color>", Singleton<LeveledCardPresets>.Instance.GetCardDefinition(_revive).GetLocalizedName());
            return new DescParamText(id, string.Empty, string.Empty, string.Empty, string.Empty);
        }
    }
}
