using System;

namespace IntegrationLib
{
    /// <summary>
    /// Describes a claim that can be granted to an operator.
    /// </summary>
    public class ClaimTypeInfoBase : IClaimTypeInfo
    {
        public ClaimTypeInfoBase(string resource, string operation)
        {
            Resource = resource;
            Operation = operation;
        }

        /// <inheritdoc />
        public string Resource { get; }

        /// <inheritdoc />
        public string Operation { get; }

        /// <inheritdoc />
        public string Group { get; set; }

        /// <inheritdoc />
        public string Name { get; set; }

        /// <inheritdoc />
        public string Description { get; set; }

        /// <inheritdoc />
        public Enum Type { get; set; }

        /// <summary>
        /// Gets or sets the claims this claim depends on.
        /// </summary>
        public Enum[] DependsOn { get; set; }
    }
}
