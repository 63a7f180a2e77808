/*
 * Hides GameObject on each enable and shows it again after Delay seconds of unscaled real time.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class DelayedObject : MonoBehaviour
	{
		public GameObject GameObject;
		public float Delay = 3f;

		private void OnEnable()
		{
			GameObject.SetActive(false);
			StartCoroutine(CountdownCoroutine(Delay));
		}

		private IEnumerator CountdownCoroutine(float duration)
		{
			yield return new WaitForSecondsRealtime(duration);
			GameObject.SetActive(true);
		}
	}
}
