namespace SharedLib
{
    /// <summary>
    /// Security of the connection to an SMTP server.
    /// </summary>
    public enum SMTPSecurity
    {
        None,
        SSL,
        STARTTLS,
    }
}
