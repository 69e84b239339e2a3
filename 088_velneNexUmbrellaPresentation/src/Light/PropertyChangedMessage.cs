namespace velneNex.Umbrella.Presentation.Light
{
    /// <summary>
    /// Property changed message.
    /// </summary>
    public class PropertyChangedMessage
    {
        /// <summary>
        /// Initializes a new <see cref="PropertyChangedMessage"/> instance.
        /// </summary>
        /// <param name="source">Message source.</param>
        /// <param name="value">Property new value.</param>
        public PropertyChangedMessage(object source, object value)
        {
            // Both values are stored as given; null is accepted for either.
            Source = source;
            Value = value;
        }

        /// <summary>
        /// Gets the message source.
        /// </summary>
        /// <value>The message source.</value>
        public object Source { get; private set; }

        /// <summary>
        /// Gets the new value.
        /// </summary>
        /// <value>The new value.</value>
        public object Value { get; private set; }
    }
}
