/*
 * Writes the local player's crown count from the PlayfabManager singleton into a text field each
 * time the object is enabled.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.HUD
{
    public class CrownsDisplayPlayer : MonoBehaviour
	{
		public TextMeshProUGUI CrownsText;

		private void OnEnable()
		{
			CrownsText.text = Singleton<PlayfabManager>.Instance.Crowns.ToString();
		}
	}
}
