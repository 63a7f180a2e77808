using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The event arguments passed when a failed to load ad callback occurs.
    /// </summary>
    public class AdErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the message associated with the event.
        /// </summary>
        /// <returns>The message.</returns>
        public string Message { get; set; }
    }
}
