/*
 * Holds one environment variable for editing. Name must be unique within the imported environment
 * list, ignoring case, and Name and Value are both required and length-limited. FromSource and
 * ToSource copy the five fields to and from a Variable entity, and each export request yields a
 * new instance.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.Views;
using SharedLib.ViewModels;
using SkinInterfaces;
using System.ComponentModel.DataAnnotations;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class VariableViewModel : ValidateViewModelBase<IView>, ISourceConverter<Variable>, IUseOrder
    {
        private ModuleScopes scope;
        private int useOrder;
        private int id;
        private string name;
        private string value;

        [ImportingConstructor]
        public VariableViewModel()
        {

        }

        /// <summary>
        /// Read only by the name uniqueness check, as the list this variable is compared against.
        /// </summary>
        [Import]
        private EnvironmentViewModel Environment { get; set; }

        [Import]
        public Manager.Services.LocalizationService LocalizationService { get; protected set; }

        [Required]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                SetProperty(ref id, value, "Id");
            }
        }

        [Required]
        public ModuleScopes Scope
        {
            get
            {
                return scope;
            }
            set
            {
                SetProperty(ref scope, value, "Scope");
            }
        }

        [Required]
        [MaxLength(255)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetPropertyAndValidate(ref name, value, "Name");
            }
        }

        [Required]
        [MaxLength(2048)]
        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                SetPropertyAndValidate(ref this.value, value, "Value");
            }
        }

        [Required]
        public int UseOrder
        {
            get
            {
                return useOrder;
            }
            set
            {
                SetProperty(ref useOrder, value, "UseOrder");
            }
        }

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            if (propertyName == "Name")
            {
                // Counts other entries whose Name matches this one, ignoring case. With "Path"
                // already listed, entering "PATH" adds VE_NAME_USED. Entries are compared by
                // reference, so a variable never clashes with itself.
                if (Environment.Items.Where(x => x != this && String.Compare(x.Name, Name, true) == 0).Count() > 0)
                {

                    AddError(propertyName, LocalizationService.Loc("VE_NAME_USED"));
                }
            }
        }

        public Variable ToSource()
        {
            // Builds a new entity on each call, because this class keeps no reference to the
            // object passed to FromSource.
            var res = new Variable();

            res.Id = Id;
            res.Name = Name;
            res.Value = Value;
            res.UseOrder = UseOrder;
            res.Scope = Scope;

            return res;
        }

        public void FromSource(Variable source)
        {
            // A null source throws at the first read. Value and Name are validated as they are
            // set, so Name is already checked against the environment list while loading.
            Value = source.Value;
            Name = source.Name;
            Scope = source.Scope;
            UseOrder = source.UseOrder;
            Id = source.Id;
        }
    }
}
