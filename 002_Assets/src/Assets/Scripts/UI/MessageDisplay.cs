/*
 * Looks up a key in Messages and applies the matching localization term to MessageText. A null or
 * empty key, or a key that is not listed, hides the text. Duplicate keys resolve to the first
 * entry.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class MessageDisplay : MonoBehaviour
	{
		public List<MessageData> Messages;

		public Localize MessageText;

		public void SetUpMessage(string key)
		{
			if (MessageText == null)
			{
				return;
			}
			if (key == null || key == string.Empty)
			{
				MessageText.gameObject.SetActive(false);
				return;
			}
			int index = Messages.FindIndex((MessageData x) => x.Key == key);
			if (index != -1)
			{
				MessageText.SetTerm(Messages[index].Term.Term);
			}
			else
			{
				MessageText.gameObject.SetActive(false);
			}
		}
	}
}
