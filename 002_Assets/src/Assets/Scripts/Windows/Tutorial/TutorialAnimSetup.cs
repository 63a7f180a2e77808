/*
 * Holds per-prefab data for a tutorial animation: the season and campaign match it belongs to, and
 * the icon and localization terms that TutorialAnimWindow copies into its widgets.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using DorlaVia.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialAnimSetup : MonoBehaviour
    {
        [Header("Appears at: ")]
        public SeasonIDs.ID SeasonID;

        public CampaignMatchIDs.ID MatchID;

        [Space(5)]
        public Sprite       TutorialIcon;
        public I2TermSelector TutorialNameTerm;
        public I2TermSelector TutorialHintTerm;

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
