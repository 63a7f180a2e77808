/*
 * Holds the score texts and head images for two players; it has no logic.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class ScoreDisplay : MonoBehaviour
	{
		public TextMeshProUGUI Score1Field;

		public TextMeshProUGUI Score2Field;

		public Image Player1HeadImage;

		public Image Player2HeadImage;
	}
}
