/*
 * A ScriptableObject asset that names a reward by ID and SpecialID and holds the top level of its
 * conditional reward tree.
 */
using UnityEngine;

namespace Assets.Scripts.Data.ConditionalReward
{
    [CreateAssetMenu(fileName = "MultiReward", menuName = "DorlaVia/Currency/Multi Reward")]
    public class MultiReward : ScriptableObject
    {
        public string ID;
        public string SpecialID;
        
        public ConditionalRewardLevel3 ConditionalReward;
    }
}
