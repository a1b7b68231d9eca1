namespace IntegrationLib
{
    /// <summary>
    /// Profile under which a license key is created or edited.
    /// </summary>
    public class LicenseProfile
    {
    }
}
