/*
 * Puts the game version string into the TextMeshProUGUI on the same object in Start, using the
 * reference fetched in Awake; RequireComponent keeps that component present.
 */
using TMPro;
using UnityEngine;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Utils
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class GameVersionTmpController : MonoBehaviour
    {
        /// <summary>
        /// Required components
        /// </summary>
        private TextMeshProUGUI _versionTextField;

        /// <summary>
        /// Monobehaviour methods
        /// </summary>
        private void Awake()
        {
            _versionTextField = this.GetComponent<TextMeshProUGUI>();
        }

        private void Start()
        {
            _versionTextField.text = Version.GetString(4, "v_", "0002");
        }
    }
}
