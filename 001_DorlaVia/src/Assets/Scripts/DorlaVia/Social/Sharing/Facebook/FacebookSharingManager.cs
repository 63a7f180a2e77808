/*
 * Shares a link through the Facebook SDK and a JPEG screenshot through NativeShare. ShareLink
 * hands the URL to FB.ShareLink, and when the SDK answers, ShareLinkCallback copies the SDK result
 * into a ShareResult for the caller's callback. ShareScreenshot builds one share request and aims
 * it at the first installed Facebook target in its list, or sets no target when none is installed.
 */
using Facebook.Unity;
using System;

namespace Assets.Scripts.DorlaVia.Social.Sharing.Facebook
{
	public class FacebookSharingManager<TSelf>: ASharingManager<TSelf>
		where TSelf: FacebookSharingManager<TSelf>

	{
		public FacebookSharingManager ()
		{
		}

		public override void ShareLink(string linkURL, Action<ShareResult> callback)
		{

			// new Uri throws on a null or malformed linkURL before the SDK is called; the other
			// share fields are passed empty or null.
			FB.ShareLink (
				new Uri (linkURL), string.Empty, string.Empty, null, 
				delegate(IShareResult result){this.ShareLinkCallback(result, callback);} );

		}

		public void ShareScreenshot(string filepath, string content) 
		{

			NativeShare nativeShare = new NativeShare ();

			nativeShare.AddFile (filepath, "image/jpeg");
			nativeShare.SetSubject (content);
			nativeShare.SetText (content);
			nativeShare.SetTitle ("Choose an app to share your screenshot:");

			AndroidTarget[] targets = new AndroidTarget[] {

				new AndroidTarget()
				{ 
					AndroidPackageName= "com.facebook.katana", 
					AndroidClassName="com.facebook.composer.shareintent.AddToStoryAlias" 
				},

				new AndroidTarget()
				{ 
					AndroidPackageName= "com.facebook.katana", 
					AndroidClassName=null 
				},

			};

			// Targets are tried in array order and the loop stops at the first installed package,
			// so the entry with a class name is preferred over the package-only entry.
			foreach (AndroidTarget target in targets) 
			{
				if (NativeShare.TargetExists (target.AndroidPackageName)) {
					nativeShare.SetTarget (target.AndroidPackageName, target.AndroidClassName);
					break;
				}
			}
			nativeShare.Share ();
		}

		private void ShareLinkCallback(IShareResult result, Action<ShareResult> callback)
		{
			ShareResult shareResult = new ShareResult (
				                          result.PostId, result.Error, result.ResultDictionary,
				                          result.RawResult, result.Cancelled);

			// A null callback is allowed, and the result is then dropped.
			callback?.Invoke(shareResult);
		}

		internal struct AndroidTarget 
		{
			public String AndroidPackageName;
			public String AndroidClassName;
		}
	}
}
