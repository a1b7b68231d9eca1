using System;

namespace ServerService
{
    /// <summary>
    /// Describes a claim type: the permission (resource and operation) an operator needs for it,
    /// the resource keys that display it, and the claims it depends on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ClaimDescriptionAttribute : Attribute
    {
        #region Fields

        private string descriptionKey;

        #endregion

        #region Constructor

        public ClaimDescriptionAttribute(string resource, string operation)
        {
            Resource = resource;
            Operation = operation;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the resource of the permission (<see cref="Welvinex.DAL.Entities.UserPermission.Type"/>).
        /// </summary>
        public string Resource { get; }

        /// <summary>
        /// Gets the operation of the permission (<see cref="Welvinex.DAL.Entities.UserPermission.Value"/>).
        /// </summary>
        public string Operation { get; }

        /// <summary>
        /// Gets or sets the resource key of the permission group's name.
        /// </summary>
        public string GroupKey { get; set; }

        /// <summary>
        /// Gets or sets the resource key of the claim's name.
        /// </summary>
        public string NameKey { get; set; }

        /// <summary>
        /// Gets or sets the resource key of the claim's description; the name's key when none is set.
        /// </summary>
        public string DescriptionKey
        {
            get => descriptionKey ?? NameKey;
            set => descriptionKey = value;
        }

        /// <summary>
        /// Gets or sets whether the claim can be granted to an operator.
        /// </summary>
        public bool IsAssignable { get; set; }

        /// <summary>
        /// Gets or sets the claims this claim needs.
        /// </summary>
        public WelvinexClaimTypes[] DependsOn { get; set; }

        #endregion
    }
}
