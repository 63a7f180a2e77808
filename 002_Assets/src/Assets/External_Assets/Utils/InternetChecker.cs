/*
 * Tracks whether a web request to a fixed address completes without error, exposing the latest
 * result through a static Instance set in Awake. A check starts in Start and again each time the
 * app resumes from pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.signal.impl;

namespace Assets.External_Assets.Utils
{
	public class InternetChecker : MonoBehaviour 
	{
		public static InternetChecker Instance;

		public Signal<bool> CHANGE_STATUS = new Signal<bool>();

		public bool IsInternetAvailable;

		public bool FirstCheckingInProgress;

		void Awake()
		{
			Instance = this;	
		}

		void Start()
		{
			FirstCheckingInProgress = true;
			CheckConnection();
		}

		public void CheckConnection () 
		{
			StartCoroutine(CheckInternetConnection());
		}

		IEnumerator CheckInternetConnection()
		{
			WWW www = new WWW("http://google.com");
			yield return www;
			FirstCheckingInProgress = false;
			bool lastValue = IsInternetAvailable;
			IsInternetAvailable = (www.error == null);
			// Only a change is dispatched; since the flag starts false, a failed first check sends
			// nothing.
			if(lastValue != IsInternetAvailable)
				CHANGE_STATUS.Dispatch(IsInternetAvailable);
		}

		void OnApplicationPause(bool pauseStatus)
		{
			if(!pauseStatus)
				CheckConnection();
		}
	}
}
