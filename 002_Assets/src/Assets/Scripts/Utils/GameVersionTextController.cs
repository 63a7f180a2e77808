/*
 * Puts the game version string into the Text on the same object in Start, using the reference
 * fetched in Awake; RequireComponent keeps that Text present.
 */
using UnityEngine;
using UnityEngine.UI;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Utils
{
    [RequireComponent(typeof(Text))]
    public class GameVersionTextController : MonoBehaviour
    {
        /// <summary>
        /// Required components
        /// </summary>
        private Text _versionTextField;

        /// <summary>
        /// Monobehaviour methods
        /// </summary>
        private void Awake()
        {
            _versionTextField = this.GetComponent<Text>();
        }

        private void Start()
        {
            _versionTextField.text = Version.GetString(4, "v_", "0002");
        }
    }
}
