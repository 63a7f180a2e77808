/*
 * Holds a share outcome as settable properties that the constructor fills one-to-one from its
 * arguments, so callers read it without the Facebook SDK result type.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.DorlaVia.Social.Sharing
{
	public class ShareResult
	{
		public ShareResult(String postId, String error, 
			IDictionary<String, object> resultDictionary,  
			String rawResult, bool cancelled) 
		{
			this.PostId = postId;
			this.Error = error;
			this.ResultDictionary = resultDictionary;
			this.RawResult = rawResult;
			this.Cancelled = cancelled;
		}


		public String PostId { get; set; }
		public String Error { get; set; }
		/// <summary>
		/// Keeps the dictionary reference passed in; the entries are not copied.
		/// </summary>
		public IDictionary<String, object> ResultDictionary { get; set; }
		public String RawResult { get; set; }
		public bool Cancelled { get; set; }

	}



}
