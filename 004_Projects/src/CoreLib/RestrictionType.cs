using System.ComponentModel;

namespace CoreLib
{
    /// <summary>
    /// Kinds of the restrictions of a security profile.
    /// </summary>
    public enum RestrictionType
    {
        [Description("Web service access"), Welvinex.CanUserAssign(true)]
        WebServiceAccessRestriction,
    }
}
