/*
 * Stores one process-wide UI flag; each set raises StaticPropertyChanged with its name, even when
 * the value does not change.
 */
using System;
using System.ComponentModel;


namespace Manager
{
    public static class ManagerUISettings
    {
        private static bool overlayDetailEnabled;
        public static bool OverlayDetailEnabled
        {
            get { return overlayDetailEnabled; }
            set
            {
                overlayDetailEnabled = value;
                NotifyStaticPropertyChanged(nameof(OverlayDetailEnabled));
            }

        }

        /// <summary>
        /// WPF looks for an event with exactly this name and signature to update bindings to static
        /// properties.
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        private static void NotifyStaticPropertyChanged(string propertyName)
        {
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }
    }
}
