namespace DorlaVia.DataStructures
{
    /// <summary>
    /// Represents the method that will handle an event that has no event data.
    /// </summary>
    public delegate void EventHandler(object sender, EventArgs e);

    /// <summary>
    /// Represents the method that will handle an event that has no event data.
    /// And returns no value.
    /// </summary>
    public delegate void BaseEventHandler(object sender);

    /// <summary>
    /// Represents the method that will handle an event.
    /// </summary>
    public delegate void EventHandler<TEventArgs>(object sender, TEventArgs e);

    /// <summary>
    /// Provides data for an event.
    /// </summary>
    public class EventArgs
    {
        /// <summary>
        /// Constructor just for abstraction obviously.
        /// </summary>
        public EventArgs() { }

        /// <summary>
        /// Represents an event with no event data.
        /// </summary>
        public static readonly EventArgs Empty = new EventArgs();
    }
}
