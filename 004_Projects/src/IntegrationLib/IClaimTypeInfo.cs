using System;

namespace IntegrationLib
{
    /// <summary>
    /// Describes a claim that can be granted to an operator.
    /// </summary>
    public interface IClaimTypeInfo
    {
        /// <summary>
        /// Gets the resource (the claim type).
        /// </summary>
        string Resource { get; }

        /// <summary>
        /// Gets the operation (the claim value).
        /// </summary>
        string Operation { get; }

        /// <summary>
        /// Gets the display group.
        /// </summary>
        string Group { get; }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the enumeration value that names the claim.
        /// </summary>
        Enum Type { get; }
    }
}
