/*
 * Pairs a match preset enum with a string ID kept in Value: assigning any preset other than Custom
 * overwrites Value with the CampaignMatchIDs string for it, while Custom leaves Value as
 * hand-entered text. UpdateIDs assigns the preset to itself to rerun that refresh, which matters
 * because Unity deserializes _presetID straight into the field and skips the setter.
 */
using System;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    [Serializable]
    public class CampaignMatchPresetID
    {
        [UnityEngine.SerializeField]
        private CampaignMatchIDs.ID _presetID;
        public CampaignMatchIDs.ID PresetID
        {
            get { return _presetID; }
            set
            {
                _presetID = value;

                if (_presetID != CampaignMatchIDs.ID.Custom)
                {
                    Value = CampaignMatchIDs.ToString(_presetID);
                }
            }
        }

        public string Value;

        public void UpdateIDs()
        {
            PresetID = PresetID;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
