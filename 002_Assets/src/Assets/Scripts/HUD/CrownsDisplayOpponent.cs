/*
 * Writes the current opponent's crown count into a text field each time the object is enabled,
 * leaving the text unchanged when there is no opponent.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.HUD
{
    public class CrownsDisplayOpponent : MonoBehaviour
	{
		public TextMeshProUGUI CrownsText;

		private void OnEnable()
		{
			if (MultiplayerData.CurrentOpponent == null)
			{
				return;
			}

			CrownsText.text = MultiplayerData.CurrentOpponent.Crowns.ToString();
		}
	}
}
