using System.ComponentModel;

namespace SharedLib
{
    /// <summary>
    /// Property changed event arguments that also carry the new and the old value.
    /// </summary>
    public class PropertyChangedEventArgsEx : PropertyChangedEventArgs
    {
        public PropertyChangedEventArgsEx(string propertyName, object newValue, object oldValue) : base(propertyName)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }

        /// <summary>
        /// Gets the new value.
        /// </summary>
        public object NewValue { get; }

        /// <summary>
        /// Gets the old value.
        /// </summary>
        public object OldValue { get; }
    }
}
