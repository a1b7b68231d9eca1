/*
 * Wraps a deployment entity in an editable, validated view model. The constructor loads the entity
 * through FromSource, the annotated string setters run their checks, and ToSource builds a new
 * entity from the current values. ComparisonModes supplies display labels for the file comparison
 * levels a user can pick. AfterValidatePropery can add an error when Name matches, ignoring case,
 * another deployment proxy held by the AppEditViewModel taken from the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

using SharedLib;
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;
using SharedLib.Plugins;
using SharedLib.Views;

namespace Manager.ViewModels
{
    public class DeploymentProxy : ValidateViewModelBase<IView>, ISourceConverter<Deployment>, IProxyItem
    {
        /// <summary>
        /// A null entity throws a NullReferenceException inside FromSource.
        /// </summary>
        public DeploymentProxy(Deployment entity)
        {
            FromSource(entity);
        }

        public int Id
        {
            get;
            set;
        }

        private string name;
        [Required]
        [StringLength(255)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetPropertyAndValidate(ref name, value);
            }
        }

        private string registryString;
        /// <summary>
        /// Upper bound of 16,777,215 characters (2^24 − 1), far above the 255 used for the other
        /// strings.
        /// </summary>
        [StringLength(16777215)]
        public string RegistryString
        {
            get
            {
                return registryString;
            }
            set
            {
                SetPropertyAndValidate(ref registryString, value);
            }
        }

        private string source;
        [Required]
        [StringLength(255)]
        public string Source
        {
            get
            {
                return source;
            }
            set
            {
                SetPropertyAndValidate(ref source, value);
            }
        }

        private string destination;
        [Required]
        [StringLength(255)]
        public string Destination
        {
            get
            {
                return destination;
            }
            set
            {
                SetPropertyAndValidate(ref destination, value);
            }
        }

        private Dictionary<CyClone.FileInfoLevel, string> comparisonModes;

        /// <summary>
        /// Built on the first get and cached in comparisonModes, so later reads return the same
        /// instance. Each label names the file properties that level compares, from Fast (length
        /// and attributes) up to Thorough, which adds a hash.
        /// </summary>
        public Dictionary<CyClone.FileInfoLevel, string> ComparisonModes
        {
            get
            {
                if (comparisonModes == null)
                {
                    comparisonModes = new Dictionary<CyClone.FileInfoLevel, string>();
                    comparisonModes.Add(CyClone.FileInfoLevel.Fast, "Fast | Length - Attributes");
                    comparisonModes.Add(CyClone.FileInfoLevel.Standard, "Standard | LastWriteTime - Length - Attributes");
                    comparisonModes.Add(CyClone.FileInfoLevel.Standard_ND, "Standard [No Attributes] | LastWriteTime - Length");
                    comparisonModes.Add(CyClone.FileInfoLevel.Thorough, "Thorough | LastWriteTime - Length - Attributes - Hash");
                }

                return comparisonModes;
            }
        }
        /// <summary>
        /// The initializer runs before the constructor's FromSource, which always replaces it with
        /// the entity's level.
        /// </summary>
        private CyClone.FileInfoLevel comparisonLevel = CyClone.FileInfoLevel.Fast;
        public CyClone.FileInfoLevel ComparisonLevel
        {
            get
            {
                return comparisonLevel;
            }
            set
            {
                SetProperty(ref comparisonLevel, value);
            }
        }

        /// <summary>
        /// Backing field for Options further down. As with comparisonLevel, FromSource in the
        /// constructor replaces this default.
        /// </summary>
        private DeployOptionType options = DeployOptionType.AppsAndLicenses;

        /// <summary>
        /// The include and exclude lists carry no annotations, so SetPropertyAndValidate has no
        /// attributes to check for them.
        /// </summary>
        private string excludeDirectories;
        public string ExcludeDirectories
        {
            get
            {
                return excludeDirectories;
            }
            set
            {
                SetPropertyAndValidate(ref excludeDirectories, value);
            }
        }

        private string excludeFiles;
        public string ExcludeFiles
        {
            get
            {
                return excludeFiles;
            }
            set
            {
                SetPropertyAndValidate(ref excludeFiles, value);
            }
        }

        private string includeDirectories;
        public string IncludeDirectories
        {
            get
            {
                return includeDirectories;
            }
            set
            {
                SetPropertyAndValidate(ref includeDirectories, value);
            }
        }

        private string includeFiles;
        public string IncludeFiles
        {
            get
            {
                return includeFiles;
            }
            set
            {
                SetPropertyAndValidate(ref includeFiles, value);
            }
        }


        /// <summary>
        /// Auto-property, so setting it raises no change notification, unlike the fields above.
        /// </summary>
        [Required]
        public Guid Guid { get; set; }

        public DeployOptionType Options
        {
            get
            {
                return options;
            }
            set
            {
                SetProperty(ref options, value);
            }
        }

        /// <summary>
        /// Copies every mapped property into a new Deployment, so edits made to the proxy after
        /// this call don't reach the returned entity.
        /// </summary>
        public Deployment ToSource()
        {
            Deployment content = new Deployment()
            {
                ComparisonLevel = this.ComparisonLevel,
                Destination = this.Destination,
                ExcludeDirectories = this.ExcludeDirectories,
                ExcludeFiles = this.ExcludeFiles,
                Guid = this.Guid,
                Id = this.Id,
                IncludeDirectories = this.IncludeDirectories,
                IncludeFiles = this.IncludeFiles,
                Name = this.Name,
                Options = this.Options,
                RegistryString = this.RegistryString,
                Source = this.Source,
            };

            return content;
        }

        /// <summary>
        /// Overwrites all mapped properties, including Id and Guid. The string properties go
        /// through their validating setters, so loading a stored value that breaks an annotation is
        /// checked like a user edit.
        /// </summary>
        public void FromSource(Deployment source)
        {
            this.ComparisonLevel = source.ComparisonLevel;
            this.Destination = source.Destination;
            this.ExcludeDirectories = source.ExcludeDirectories;
            this.ExcludeFiles = source.ExcludeFiles;
            this.Guid = source.Guid;
            this.Id = source.Id;
            this.IncludeDirectories = source.IncludeDirectories;
            this.IncludeFiles = source.IncludeFiles;
            this.Name = source.Name;
            this.Options = source.Options;
            this.RegistryString = source.RegistryString;
            this.Source = source.Source;
        }


        /// <summary>
        /// Returns Name, which can be null when the entity had no name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Adds VE_NAME_USED to Name's errors when another proxy in manager.DeploymentProxies has
        /// the same name ignoring case. With "Main" and "main", String.Compare(..., true) returns 0
        /// and this proxy gets the error, while x != this keeps the proxy from matching itself. The
        /// comparison reads the Name property, not the value argument. The check runs only when
        /// value is non-null and manager.LicenseProxies is non-null.
        /// </summary>
        protected override void AfterValidatePropery(string propertyName, object value)
        {
            if (propertyName == "Name" && value != null)
            {
                var manager = ImportComposer.Container.GetExportedValue<AppEditViewModel>();

                if (manager.LicenseProxies != null && manager.DeploymentProxies.Any(x => String.Compare(Name, x.Name, true) == 0 && x != this))
                {
                    string message = manager.LocalizationService.Loc("VE_NAME_USED");
                    AddError(propertyName, message);
                }
            }
        }
    }
}
