/*
 * Base asset type for offer conditions, each answering a yes/no check.
 */
using UnityEngine;

namespace Assets.Scripts.Data.Offers
{
    public abstract class OfferCondition : ScriptableObject
    {
        public abstract bool CheckCondition();
    }
}
