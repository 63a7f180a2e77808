// Stand-in for PlayFab.Internal (PlayFab SDK): PlayFabHttp, the SDK's hidden object that brings
// the answers of API calls back on a later frame, and its plain GET/PUT calls for entity files
// (served here from the stand-in server's file store); and the SDK's Log.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayFab.Internal
{
    /// <summary>
    /// The SDK's network object: made on demand, kept across scenes, it runs each queued answer on
    /// a frame after the one in which the call was made.
    /// </summary>
    public class PlayFabHttp : MonoBehaviour
    {
        private struct QueuedCallback
        {
            public int Frame;
            public Action Callback;
        }

        private static PlayFabHttp _instance;
        private static readonly List<QueuedCallback> _queue = new List<QueuedCallback>();

        /// <summary>
        /// Downloads an entity file from the URL that GetFiles gave.
        /// </summary>
        public static void SimpleGetCall(string fullUrl, Action<byte[]> successCallback, Action<string> errorCallback)
        {
            byte[] content;
            string error;
            var found = PlayFabServer.Download(fullUrl, out content, out error);
            Enqueue(() =>
            {
                if (found)
                {
                    if (successCallback != null) successCallback(content);
                }
                else if (errorCallback != null)
                {
                    errorCallback(error);
                }
            });
        }

        /// <summary>
        /// Uploads an entity file to the URL that InitiateFileUploads gave.
        /// </summary>
        public static void SimplePutCall(string fullUrl, byte[] payload, Action successCallback, Action<string> errorCallback)
        {
            string error;
            var stored = PlayFabServer.Upload(fullUrl, payload, out error);
            Enqueue(() =>
            {
                if (stored)
                {
                    if (successCallback != null) successCallback();
                }
                else if (errorCallback != null)
                {
                    errorCallback(error);
                }
            });
        }

        /// <summary>
        /// Queues an answer for a later frame, making the object when there is none (or when the
        /// engine destroyed it: the answers still queued then belonged to the ended run and go).
        /// </summary>
        internal static void Enqueue(Action callback)
        {
            if (_instance == null)
            {
                _queue.Clear();
                var go = new GameObject("PlayFabHttp");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<PlayFabHttp>();
            }
            _queue.Add(new QueuedCallback { Frame = Time.frameCount, Callback = callback });
        }

        /// <summary>
        /// Drops every queued answer.
        /// </summary>
        internal static void ClearQueue()
        {
            _queue.Clear();
        }

        private void Update()
        {
            var due = _queue.FindAll(q => q.Frame < Time.frameCount);
            _queue.RemoveAll(q => q.Frame < Time.frameCount);
            foreach (var queued in due)
            {
                try
                {
                    queued.Callback();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    /// <summary>
    /// The SDK's log.
    /// </summary>
    public static class Log
    {
        public static void Error(string text, params object[] args)
        {
            Debug.LogError("[PlayFab] " + (args.Length > 0 ? string.Format(text, args) : text));
        }
    }
}
