/*
 * Supplies the language picker. It offers a dictionary from language code to English display name,
 * built on first access and led by a system-language entry. The chosen code is exposed as
 * SelectedLanguage, which raises a change notification when set.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using SharedLib;

namespace Manager.ViewModels
{
    [Export]
    public class LocalizationViewModel : PropertyChangedBase
    {
        /// <summary>
        /// A public static field that is not readonly, used as both the key and the display text of
        /// the system entry.
        /// </summary>
        public static string SYSTEM_LANGUAGE = "[System]";
        
        private Dictionary<string, string> availableLanguages;
        private string selectedLanguage;

        /// <summary>
        /// Gets a dictionary of available languages.
        /// </summary>
        public Dictionary<string, string> AvailableLanguages
        {
            get
            {
                if (availableLanguages == null)
                {
                    // The case-insensitive comparer lets lookups such as "en" or "PT-br" match
                    // these keys. The keys mix a region code with plain two-letter codes.
                    availableLanguages = new Dictionary<string, string>(System.StringComparer.InvariantCultureIgnoreCase)
                    {
                        {SYSTEM_LANGUAGE, SYSTEM_LANGUAGE},
                        {"pt-BR", "Brazilian Portuguese"},
                        {"DA", "Danish"},
                        {"EN", "English"},
                        {"FR", "French"},
                        {"EL", "Greek"},
                        {"PT", "Portuguese"},
                        {"RU", "Russian"},
                        {"SR", "Serbian"},
                        {"ES", "Spanish"},
                        {"TR", "Turkish"},
                        {"AR", "Arabic"},
                        {"IT", "Italian"}
                    };
                }
                return availableLanguages;           
            }
        }

        /// <summary>
        /// Gets or sets the selected language.
        /// </summary>
        public string SelectedLanguage
        {
            get { return selectedLanguage; }
            set 
            {
                // Assigns and notifies on every set, without comparing against the old value or
                // checking that the key is in AvailableLanguages.
                selectedLanguage = value;
                RaisePropertyChanged("SelectedLanguage");
            }
        }
    }
}
