/*
 * Editable proxy of a security profile entity. FromSource copies the entity's scalar fields,
 * snapshots its policy and restriction collections, and keeps the original as Entity. ToSource
 * builds a new entity from the current values. Name is required and limited to 45 characters.
 */
namespace Manager.ViewModels
{
    using Welvinex.DAL.Entities;
    using SharedLib;
    using SharedLib.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    public class SecurityProfileEditViewModelProxy : ValidateViewModelBase<SharedLib.Views.IView>, ISourceConverter<SecurityProfile>
    {
        private Int32 id;
        private string name;
        private Int32 disabledDrives;

        private IEnumerable<SecurityProfileRestriction> restrictions;

        private IEnumerable<SecurityProfilePolicy> policies;

        #region Constructor

        /// <summary>
        /// No view is attached; the base receives null.
        /// </summary>
        public SecurityProfileEditViewModelProxy(SecurityProfile source)
            : base(null)
        {
            this.FromSource(source);
        }
        /// <summary>
        /// Leaves Restrictions and Policies unset, so FromSource or both setters must run before
        /// ToSource.
        /// </summary>
        public SecurityProfileEditViewModelProxy()
            : base(null)
        {
        }
        #endregion

        public Int32 Id
        {
            get { return this.id; }
            set { this.SetProperty(ref this.id, value); }
        }

        [Required(), StringLength(45)]
        public String Name
        {
            get { return this.name; }
            set { this.SetPropertyAndValidate(ref this.name, value); }
        }

        public Int32 DisabledDrives
        {
            get { return this.disabledDrives; }
            set { this.SetProperty(ref this.disabledDrives, value); }
        }

        public virtual IEnumerable<SecurityProfileRestriction> Restrictions
        {
            get { return this.restrictions; }
            set { this.SetProperty(ref this.restrictions, value); }
        }

        public virtual IEnumerable<SecurityProfilePolicy> Policies
        {
            get { return this.policies; }
            set { this.SetProperty(ref this.policies, value); }
        }

        /// <summary>
        /// The entity last passed to FromSource; ToSource never writes to it.
        /// </summary>
        [IgnorePropertyModification]
        public SecurityProfile Entity { get; protected set; }

        public SecurityProfile ToSource()
        {
            // Creates a new entity rather than reusing Entity, so the original stays unchanged
            // until the caller applies the result.
            var ret = new SecurityProfile();
            ret.Id = Id;
            ret.Name = Name;
            ret.DisabledDrives = DisabledDrives;

            // Adds into the collections the new entity already holds, after ToList has
            // materialized the proxy's sequences.
            ret.Restrictions.UnionWith(Restrictions.ToList());
            ret.Policies.UnionWith(Policies.ToList());

            return ret;
        }

        public void FromSource(SecurityProfile source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            Entity = source;

            Id = source.Id;
            Name = source.Name;
            DisabledDrives = source.DisabledDrives;
            // ToList copies the references into new lists, so later changes to the entity's
            // collections leave this proxy's lists unchanged. The items themselves are still
            // shared.
            Policies = source.Policies.ToList();
            Restrictions = source.Restrictions.ToList();
        }
    }
}
