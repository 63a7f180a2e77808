/*
 * Shows a message in Log for a number of seconds, replacing any message already showing.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ErrorShow : MonoBehaviour
{
	public TextMeshProUGUI Log;

	public int DefaultSeconds = 5;

	private Coroutine _showRoutine;

	public void ShowErrorLog(string message, int seconds = -1)
	{
		if (!Log)
		{
			return;
		}
		// -1 selects DefaultSeconds; 0 shows the message with no timer to hide it.
		if (seconds == -1)
		{
			seconds = DefaultSeconds;
		}
		// Stops the earlier timer so that it cannot hide the new message early.
		if (_showRoutine != null)
		{
			StopCoroutine(_showRoutine);
			_showRoutine = null;
		}
		Log.text = message;
		if (seconds == 0)
		{
			Log.gameObject.SetActive(true);
		}
		else
		{
			_showRoutine = StartCoroutine(ShowCorutine(seconds));
		}
	}

	private IEnumerator ShowCorutine(int seconds)
	{
		Log.gameObject.SetActive(true);
		yield return new WaitForSeconds(seconds);
		Log.gameObject.SetActive(false);
	}
}
