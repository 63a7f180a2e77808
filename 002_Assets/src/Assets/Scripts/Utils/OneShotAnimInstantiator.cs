/*
 * Spawns Prefab as a child at ParentObject's position, optionally rescaled. After the length of
 * its first Animator's current state on layer 0, it destroys or deactivates that instance. The
 * wait uses real time, and nothing happens when Prefab or ParentObject is unset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utils
{
	public class OneShotAnimInstantiator : MonoBehaviour 
	{
		public GameObject Prefab;
		public GameObject ParentObject;
        public bool SetNewScale;
        public Vector3 NewScale;
        public bool DestroyAfterAnim;

        /// <summary>
        /// Holds only the latest instance. Each LateSetActive acts on the instance this held when
        /// it started.
        /// </summary>
        private GameObject _anim;

        public void CreateOneShotAnim() 
		{
			if (Prefab != null && ParentObject != null)
			{
                _anim = Instantiate(Prefab, ParentObject.transform.position, Quaternion.identity, ParentObject.transform);
                if (SetNewScale)
                    _anim.transform.localScale = NewScale;
				// The length is read right after instantiation; an instance with no Animator in
				// its children throws here.
				StartCoroutine(LateSetActive(_anim.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).length));
			}
		}

        public float GetAnimationLength()
        {
            // Reads the latest instance; before the first CreateOneShotAnim, _anim is null.
            return _anim.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).length;
        }

		private IEnumerator LateSetActive(float len)
		{
			GameObject anim = _anim;
			yield return new WaitForSecondsRealtime(len);
            if(DestroyAfterAnim)
                Destroy(anim);
            else
                anim.SetActive(false);
		}
	}
}
