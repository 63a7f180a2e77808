/*
 * Each time it is enabled, shows or hides groups of scene objects by the player's premium and
 * big-payer flags from PlayfabManager; each flag shows one array and hides the other.
 */
using DorlaVia.Server.Playfab;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile
{
    public class HideObjIf : MonoBehaviour
    {   
      
        public GameObject[] IsPremiumHide;    
        public GameObject[]  IsPremiumShow;

        public GameObject[] IsBigPayerHide;
        public GameObject[]  IsBigPayerShow;

        /// <summary>
        /// PlayfabManager.Instance must exist before this object is enabled, and status changes
        /// appear only on the next enable.
        /// </summary>
        void OnEnable()
        {
            SetOnAllActive(IsPremiumShow, PlayfabManager.Instance.IsPremiumUser);
            SetOnAllActive(IsPremiumHide, !PlayfabManager.Instance.IsPremiumUser);
            
            SetOnAllActive(IsBigPayerHide, !PlayfabManager.Instance.IsBigPayer);
            SetOnAllActive(IsBigPayerShow, PlayfabManager.Instance.IsBigPayer);
        }

        /// <summary>
        /// Null arrays and null entries are skipped.
        /// </summary>
        private void SetOnAllActive( GameObject[] objs, bool Active)
        {
            if(objs!=null)
                for (int i = 0; i < objs.Length; i++)
                {
                    if (objs[i] != null)
                        objs[i].SetActive(Active);
                } 
        }
    }
}
