namespace Welvinex
{
    /// <summary>
    /// How a user recovers a lost password.
    /// </summary>
    public enum UserRecoveryMethod
    {
        Default,
        None,
        Email,
        MobilePhone,
    }

    /// <summary>
    /// Characters generated keys are made of.
    /// </summary>
    public enum KeyGenerationCharacters
    {
        AlphaNumericChars,
        NumericCharsOnly,
        UpperAlphaCharsOnly,
    }

    /// <summary>
    /// State of an assistance request, as the web API reports and filters it.
    /// </summary>
    public enum AssistanceRequestStatus
    {
        Open,
        Completed,
        Cancelled,
        Rejected,
    }
}
