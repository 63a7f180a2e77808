using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Mediation adapter initialization status.
    /// </summary>
    public class AdapterStatus
    {
        /// <summary>
        /// Gets the adapter's initialization state.
        /// </summary>
        /// <returns>The adapter's <see cref="AdapterState"/>.</returns>
        public AdapterState InitializationState { get; private set; }

        /// <summary>
        /// Gets the adapter initialization status description.
        /// </summary>
        /// <returns>The adapter's description.</returns>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the latency of the last mediation adapter initialization attempt.
        /// </summary>
        /// <returns>The latency of the last adapter initialization attempt.</returns>
        public Int32 Latency { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        internal AdapterStatus(AdapterState state, string description, Int32 latency)
        {
            // Values are set only here. The private setters keep the status read-only, and the
            // internal constructor means only this assembly creates instances.
            InitializationState = state;
            Description = description;
            Latency = latency;
        }
    }
}
