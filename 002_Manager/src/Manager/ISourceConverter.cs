namespace Manager
{
    /// <summary>
    /// View model that is filled from its source object and makes a source object of its values.
    /// </summary>
    /// <typeparam name="T">Type of the source.</typeparam>
    public interface ISourceConverter<T>
    {
        /// <summary>
        /// Fills the view model from the source.
        /// </summary>
        void FromSource(T source);

        /// <summary>
        /// Makes a source of the view model's values.
        /// </summary>
        T ToSource();
    }
}
