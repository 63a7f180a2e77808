/*
 * Turns a set of target objects on or off from two optional conditions: enough multiplayer matches
 * played, and a given campaign season match existing and being unlocked. Reevaluate runs in Start
 * and again on each campaign MatchUnlock change while this component is enabled. It sets every
 * target active exactly when no enabled condition fails.
 */
using Assets.Scripts.Data;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using UnityEngine;
using DorlaVia.EditorUtils.EditorAttributes;

namespace Assets.Scripts.Utils
{
	public class ObjectDisabler : MonoBehaviour
	{
        [Header("Conditions")]
		public bool CheckMinMatchesPlayed;
		[ConditionalHide("CheckMinMatchesPlayed")]
		public int MatchesPlayedRequired;

        public bool CheckSpecificMatchUnlock;

        [ConditionalHide("CheckSpecificMatchUnlock")]
        public SeasonPresetID SeasonPresetID;

        [ConditionalHide("CheckSpecificMatchUnlock")]
        public CampaignMatchPresetID MatchPresetID;

        public GameObject[] TargetObjects;

        // Use this for initialization
        private void Start()
		{
            Reevaluate();
        }

        private void OnEnable()
        {
            // Subscribed in OnEnable, which runs before Start, so MainManager must already exist
            // when this object is enabled.
            ACampaignsManager.MainManager.OnDataChangeEvent += OnCampaignDataChanged;
        }

        private void OnDisable()
        {
            ACampaignsManager.MainManager.OnDataChangeEvent -= OnCampaignDataChanged;
        }

        private void OnCampaignDataChanged(CampaignGlobalChangeType changeType)
        {
            if (CheckSpecificMatchUnlock && changeType == CampaignGlobalChangeType.MatchUnlock)
            {
                Reevaluate();
            }
        }

		public bool Reevaluate()
        {
            // With both checks off, disable stays false and all targets are enabled.
            bool disable = false;

            if(CheckMinMatchesPlayed)
            {
                disable = CheckStarsCondition();
            }

            // The match lookup is skipped once the match-count check has already failed.
            if(!disable && CheckSpecificMatchUnlock) 
            {
                disable = CheckMatchDisableCondition(); 
            }

            //disable objects if one of the conditions for disable is true
            SetObjects(!disable);

            return disable; 
        }

        private void SetObjects(bool enabledState)
        {
            if (TargetObjects == null || TargetObjects.Length == 0)
            {
                return;
            }

            for (int i = 0; i < TargetObjects.Length; ++i)
            {
                // A null entry throws here. If this object is itself a target, disabling it also
                // runs OnDisable and drops the subscription, so a later unlock will not re-enable
                // it.
                TargetObjects[i].SetActive(enabledState);
            }
        }

		private bool CheckMatchDisableCondition()
		{
            ASeasonMatch match = ACampaignsManager.MainManager.GetSeasonMatch(SeasonPresetID.Value, MatchPresetID.Value);

            // A match that cannot be found counts as locked.
            if (match == null || !match.IsUnlocked)
            {
                return true;
            }

            return false;
        }

		private bool CheckStarsCondition()
		{
            return GlobalData.StatsData.MatchesPlayedMultiplayer < MatchesPlayedRequired;
        }
	}
}
