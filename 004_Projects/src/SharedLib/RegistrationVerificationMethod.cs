namespace SharedLib
{
    /// <summary>
    /// How a newly registered user is verified.
    /// </summary>
    public enum RegistrationVerificationMethod
    {
        None,
        EmailAddress,
        MobilePhone,
        Automatic,
    }
}
