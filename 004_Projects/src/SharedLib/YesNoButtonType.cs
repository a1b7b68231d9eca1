namespace SharedLib
{
    /// <summary>
    /// The kind of a yes/no button.
    /// </summary>
    public enum YesNoButtonType
    {
    }
}
