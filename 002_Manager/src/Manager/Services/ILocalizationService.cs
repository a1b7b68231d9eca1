namespace Manager.Services
{
    /// <summary>
    /// Looks up the Manager's localized strings.
    /// </summary>
    public interface ILocalizationService
    {
        /// <summary>
        /// Gets the string of the key in the current culture.
        /// </summary>
        string Loc(string key);

        /// <summary>
        /// Gets the localized name of the enum value.
        /// </summary>
        string Loc(System.Enum enumValue);

        /// <summary>
        /// Gets the string of the key in the current culture, in upper case.
        /// </summary>
        string LocUpper(string key);
    }
}
