/*
 * Wraps a personal file entity as an editable, validated view model whose Type selects between a
 * file and a registry entry. The constructor loads values through FromSource, setters raise change
 * notifications, the annotated string setters run their checks, and ToSource builds a new entity
 * from the current state. CompressionLevels and ActivationTypes build localized option lists on
 * every read and fall back to fixed English labels if the localization service can't be used.
 * IsRegistry gives a boolean view of Type, and AfterValidatePropery can add a case-insensitive
 * duplicate-name error against the other personal file proxies of the AppEditViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using SharedLib.Plugins;

using System.ComponentModel.DataAnnotations;

using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    public class PersonalFileProxy : ValidateViewModelBase<IView>, ISourceConverter<PersonalFile>, IProxyItem
    {
        /// <summary>
        /// A null entity throws a NullReferenceException inside FromSource.
        /// </summary>
        public PersonalFileProxy(PersonalFile entity)
        {
            FromSource(entity);
        }

        public int Id
        {
            get;
            set;
        }

        private string name;
        /// <summary>
        /// Name must be present, be at most 255 characters long and pass
        /// FileInvalidCharactersValidation.
        /// </summary>
        [FileInvalidCharactersValidation]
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

        private string caption;
        [StringLength(255)]
        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                SetPropertyAndValidate(ref caption, value);
            }
        }

        private string description;
        [StringLength(255)]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                SetPropertyAndValidate(ref description, value);
            }
        }

        /// <summary>
        /// Goes through SetPropertyAndValidate although the property has no annotations; Activation
        /// and Deactivation below use plain SetProperty.
        /// </summary>
        private bool accessible;
        public bool Accessible
        {
            get
            {
                return accessible;
            }
            set
            {
                SetPropertyAndValidate(ref accessible, value);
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

        private PersonalFileActivationType activationType;
        public PersonalFileActivationType Activation
        {
            get
            {
                return activationType;
            }
            set
            {
                SetProperty(ref activationType, value);
            }
        }

        private PersonalFileDeactivationType deactivationType;
        public PersonalFileDeactivationType Deactivation
        {
            get
            {
                return deactivationType;
            }
            set
            {
                SetProperty(ref deactivationType, value);
            }
        }

        /// <summary>
        /// Backing field for MaxQuota. The setter has no range check, so negative values are
        /// accepted.
        /// </summary>
        private int maxQuouta;
        public int MaxQuota
        {
            get
            {
                return maxQuouta;
            }
            set
            {
                SetProperty(ref maxQuouta, value);
            }
        }

        /// <summary>
        /// CompressionLevels offers only the keys 0, 3, 5 and 9, but the setter accepts any int. A
        /// stored value such as 4 has no entry in that list.
        /// </summary>
        private int compressionLevel;
        public int CompressionLevel
        {
            get
            {
                return compressionLevel;
            }
            set
            {
                SetProperty(ref compressionLevel, value);
            }
        }
        /// <summary>
        /// The include and exclude lists have no annotations, so their validating setters have no
        /// attributes to check.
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
        /// Auto-property, so setting it raises no change notification.
        /// </summary>
        [Required]
        public Guid Guid { get; set; }

        private PersonalUserFileType type;
        public PersonalUserFileType Type
        {
            get
            {
                return type;
            }
            set
            {
                SetProperty(ref type, value);
                // IsRegistry has no backing field and is computed from Type, so it is notified
                // here so that bindings to it refresh when Type changes.
                RaisePropertyChanged("IsRegistry");
            }
        }

        private PersonalUserFileOptionType options;
        public PersonalUserFileOptionType Options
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
        /// True only for Registry. Setting false always writes File, so clearing the flag turns any
        /// other type into File rather than restoring the earlier value.
        /// </summary>
        public bool IsRegistry
        {
            get
            {
                return Type == PersonalUserFileType.Registry;
            }
            set
            {
                Type = value ? PersonalUserFileType.Registry : PersonalUserFileType.File;
            }
        }

        /// <summary>
        /// Builds a new dictionary on every read that maps a compression level to its label: 0
        /// store, 3 low, 5 medium, 9 high. If resolving the service or any Loc call throws, the
        /// catch returns the same keys with fixed English labels.
        /// </summary>
        public Dictionary<int, string> CompressionLevels
        {
            get
            {
                try
                {
                    var localizationService = ImportComposer.Container.GetExportedValue<Services.ILocalizationService>();

                    var dic = new Dictionary<int, string>() 
                    { 
                        { 0, localizationService.Loc("COMPRESSION_STORE")}, 
                        { 3, localizationService.Loc("COMPRESSION_LOW")}, 
                        { 5, localizationService.Loc("COMPRESSION_MEDIUM")}, 
                        { 9, localizationService.Loc("COMPRESSION_HIGH")}, 
                    };
                    return dic;
                }
                catch
                {
                    var dic = new Dictionary<int, string>() 
                    { 
                        { 0, "Store [No compression]."}, 
                        { 3, "Low"}, 
                        { 5, "Medium"}, 
                        { 9, "High"}, 
                    };
                    return dic;
                }
            }
        }

        /// <summary>
        /// Same pattern as CompressionLevels: a fresh dictionary on each read with Launch and Login
        /// labels from Loc, or plain English names when the service lookup or a Loc call throws.
        /// </summary>
        public Dictionary<PersonalFileActivationType, string> ActivationTypes
        {
            get
            {
                try
                {
                    var localizationService = ImportComposer.Container.GetExportedValue<Services.ILocalizationService>();

                    var dic = new Dictionary<PersonalFileActivationType, string>() 
                    { 
                        { PersonalFileActivationType.Launch, localizationService.Loc(PersonalFileActivationType.Launch)}, 
                        { PersonalFileActivationType.Login, localizationService.Loc(PersonalFileActivationType.Login)}, 
                    };
                    return dic;

                }
                catch
                {
                    var dic = new Dictionary<PersonalFileActivationType, string>() 
                    { 
                        { PersonalFileActivationType.Launch, "Launch"}, 
                        { PersonalFileActivationType.Login, "Login"}, 
                    };
                    return dic;
                }
            }
        }

        /// <summary>
        /// Copies all mapped properties into a new PersonalFile, so later edits to the proxy don't
        /// reach it.
        /// </summary>
        public PersonalFile ToSource()
        {
            PersonalFile content = new PersonalFile()
            {
                Accessible = this.Accessible,
                Activation = this.Activation,
                CompressionLevel = this.CompressionLevel,
                Deactivation = this.Deactivation,
                Description = this.Description,
                Caption = this.Caption,
                ExcludeDirectories = this.ExcludeDirectories,
                ExcludeFiles = this.ExcludeFiles,
                Id = this.Id,
                Guid = this.Guid,
                IncludeDirectories = this.IncludeDirectories,
                IncludeFiles = this.IncludeFiles,
                Name = this.Name,
                Options = this.Options,
                Source = this.Source,
                MaxQuota = this.MaxQuota,
                Type = this.Type,
            };

            return content;
        }

        /// <summary>
        /// Loads every mapped property, including Id and Guid. Type is set last, so its IsRegistry
        /// notification follows the other loaded values.
        /// </summary>
        public void FromSource(PersonalFile source)
        {
            this.Accessible = source.Accessible;
            this.Activation = source.Activation;
            this.CompressionLevel = source.CompressionLevel;
            this.Deactivation = source.Deactivation;
            this.Description = source.Description;
            this.Caption = source.Caption;
            this.ExcludeDirectories = source.ExcludeDirectories;
            this.ExcludeFiles = source.ExcludeFiles;
            this.Id = source.Id;
            this.Guid = source.Guid;
            this.IncludeDirectories = source.IncludeDirectories;
            this.IncludeFiles = source.IncludeFiles;
            this.Name = source.Name;
            this.Options = source.Options;
            this.Source = source.Source;
            this.MaxQuota = source.MaxQuota;
            this.Type = source.Type;

        }


        /// <summary>
        /// Returns Name, which can be null when the entity had none.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Adds VE_NAME_USED to Name's errors when another entry in manager.PersonalFileProxies has
        /// the same Name ignoring case, so "Docs" and "docs" clash, while x != this excludes this
        /// proxy. It runs only for a non-null value and only when manager.LicenseProxies is
        /// non-null. The comparison reads the Name property rather than the value argument.
        /// </summary>
        protected override void AfterValidatePropery(string propertyName, object value)
        {
            if (propertyName == "Name" && value != null)
            {
                var manager = ImportComposer.Container.GetExportedValue<AppEditViewModel>();

                if (manager.LicenseProxies != null && manager.PersonalFileProxies.Any(x => String.Compare(Name, x.Name, true) == 0 && x != this))
                {
                    string message = manager.LocalizationService.Loc("VE_NAME_USED");
                    AddError(propertyName, message);
                }
            }
        }
    }
}
