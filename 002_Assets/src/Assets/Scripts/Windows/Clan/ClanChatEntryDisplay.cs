/*
 * Displays one chat message, taking either a raw "name/:/text" entry or a separate name and text.
 * It sizes the text box to fit the rendered line count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanChatEntryDisplay : MonoBehaviour
    {
        public TextMeshProUGUI TextPlayerName;
        public TextMeshProUGUI Text;

        public void OnEnable()
        {
        }

        public void OnDisable()
        {
        }


        public void SetData(string data)
        {
            // A string without the separator gives fewer than two parts and is ignored; anything
            // after a second separator is dropped.
            var splitData = data.Split(new string[] { "/:/" }, System.StringSplitOptions.None);
            if (splitData.Length > 1)
            {
                SetData(splitData[0], splitData[1]);
            }
        }

        public void SetData(string name, string text)
        {
            TextPlayerName.text = name;

            Text.SetText(text);
            // Forces the mesh to update so textInfo.lineCount reflects the new text before the
            // resize below.
            Text.ForceMeshUpdate();

            var sizeD = Text.rectTransform.sizeDelta;
            // Each line gets 50 units of height, e.g. three lines give 150.
            sizeD.y = Text.textInfo.lineCount * 50;
            Text.rectTransform.sizeDelta = sizeD;
        }
    }
}
