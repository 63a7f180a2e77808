/*
 * Declares the abstract base for sharing managers: a self-typed Singleton subclass whose
 * implementations must share a link and report the outcome through a ShareResult callback.
 */
using DorlaVia.Utils;
using System;
namespace Assets.Scripts.DorlaVia.Social.Sharing
{
    public abstract class ASharingManager<TSelf> : global::DorlaVia.Utils.Singleton<TSelf> where TSelf : ASharingManager<TSelf>
    {
        protected ASharingManager()
        {
        }
        public abstract void ShareLink(String linkURL, Action<ShareResult> callback);
    }
}
