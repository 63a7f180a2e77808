/*
 * Shows one star requirement of a level: Setup picks the localized term for the requirement kind,
 * fills in the numeric parameter for kinds that carry one, and sets the completed state on an
 * optional toggle display.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using static Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem.StarRequirement;
using Assets.Scripts.Core.Graphic;
using I2.Loc;
using DorlaVia.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class StarRequirementDisplay : MonoBehaviour
    {
        #region Inspector

        public ToggleDisplays ToggleDisplays;
        public Localize Localize;
        public LocalizationParamsManager LocalizationParamsManager;

        public I2TermSelector WinTerm;
        public I2TermSelector MinGoalsTerm;
        public I2TermSelector OpponentGoalsTerm;
        public I2TermSelector MaxPlayersEliminated;
        public string ParamID;

        #endregion Inspector

        /// <summary>
        /// Win uses no parameter, while the three other kinds write paramValue under ParamID before
        /// their term is assigned. ToggleDisplays is optional and is skipped when unset. Localize,
        /// LocalizationParamsManager and the term selector for the chosen case have no null check
        /// and must be assigned.
        /// </summary>
        public void Setup(Requirement requirement, string paramValue, bool completed)
        {
            switch (requirement)
            {
                case Requirement.Win:
                    Localize.Term = WinTerm.Term;
                    if (ToggleDisplays != null)
                    {
                        ToggleDisplays.SetState(completed);
                    }

                    break;

                case Requirement.MinScoredGoals:
                    LocalizationParamsManager.SetParameterValue(ParamID, paramValue, true);
                    Localize.Term = MinGoalsTerm.Term;
                    if (ToggleDisplays != null)
                    {
                        ToggleDisplays.SetState(completed);
                    }

                    break;

                case Requirement.MaxOpponentGoals:
                    LocalizationParamsManager.SetParameterValue(ParamID, paramValue, true);
                    Localize.Term = OpponentGoalsTerm.Term;
                    if (ToggleDisplays != null)
                    {
                        ToggleDisplays.SetState(completed);
                    }

                    break;

                case Requirement.MaxPlayersEliminated:
                    LocalizationParamsManager.SetParameterValue(ParamID, paramValue, true);
                    Localize.Term = MaxPlayersEliminated.Term;
                    if (ToggleDisplays != null)
                    {
                        ToggleDisplays.SetState(completed);
                    }

                    break;
                // Any requirement value other than the four handled kinds throws, so an added
                // requirement kind needs its own case here.
                default:
                    throw new ArgumentOutOfRangeException("requirement");
            }
        }
    }
}
