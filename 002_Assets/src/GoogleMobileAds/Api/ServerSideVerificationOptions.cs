using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents configuration options for server-side rewards.
    /// Set optional parameters of Google's server-to-server reward callbacks.
    /// For more information about rewarded video ads, see Google Admob's
    /// documentation: https://developers.google.com/admob/android/rewarded-video-ssv
    /// </summary>
    public class ServerSideVerificationOptions
    {
        /// <summary>
        /// Gets the user ID used for server-side verification options.
        /// </summary>
        public string UserId { get; private set; }

        /// <summary>
        /// Gets custom data used for server-side verification options.
        /// </summary>
        public string CustomData { get; private set; }

        /// <summary>
        /// Private so that instances come only from Builder.Build. Values are copied at build time,
        /// so later setter calls on the builder do not change options already built.
        /// </summary>
        private ServerSideVerificationOptions(Builder builder)
        {
            UserId = builder.UserId;
            CustomData = builder.CustomData;
        }

        /// <summary>
        /// ServerSideVerificationOptions builder.
        /// </summary>
        public class Builder
        {
            /// <summary>
            /// userId to be used in ServerSideVerificationOptions.
            /// </summary>
            internal string UserId { get; private set; }

            /// <summary>
            /// customData to be used in ServerSideVerificationOptions.
            /// </summary>
            internal string CustomData { get; private set; }

            /// <summary>
            /// Sets the user ID.
            /// </summary>
            /// <param name="userId">User identifier.</param>
            /// <return>Current instance of ServerSideVerificationOptions Builder.</return>
            public Builder SetUserId(string userId)
            {
                // Returns the builder so calls chain, e.g. new
                // Builder().SetUserId(id).SetCustomData(data).Build().
                UserId = userId;
                return this;
            }

            /// <summary>
            /// Sets the custom data.
            /// </summary>
            /// <param name="customData">Custom data.</param>
            /// <return>Current instance of ServerSideVerificationOptions Builder.</return>
            public Builder SetCustomData(string customData)
            {
                // Calling this again replaces the earlier value, and null is stored as given.
                CustomData = customData;
                return this;
            }

            /// <summary>
            /// Builds the ServerSideVerificationOptions.
            /// </summary>
            /// <return>ServerSideVerificationOptions instance.</return>
            public ServerSideVerificationOptions Build()
            {
                // Each call creates a new instance, and fields that were never set stay null.
                return new ServerSideVerificationOptions(this);
            }
        }
    }
}
