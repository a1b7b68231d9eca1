// Stand-in for WPFLocalizeExtension.Providers.ILocalizationProvider, ResxLocalizationProviderBase and
// ResxLocalizationProvider (WPFLocalizeExtension): resolves "Assembly:Dictionary:Key" through the ResourceManager of the
// assembly's embedded "*.Dictionary.resources" and lists the cultures that dictionary has.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;

namespace WPFLocalizeExtension.Providers
{
    public interface ILocalizationProvider
    {
        object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture);
    }

    public abstract class ResxLocalizationProviderBase : ILocalizationProvider
    {
        private readonly Dictionary<string, ResourceManager> resourceManagers = new Dictionary<string, ResourceManager>();

        public ObservableCollection<CultureInfo> AvailableCultures { get; } = new ObservableCollection<CultureInfo>();

        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            var parts = key?.Split(':');
            if (parts == null || parts.Length != 3)
                return null;
            var manager = GetResourceManager(parts[0], parts[1]);
            return manager?.GetObject(parts[2], culture ?? CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Looks the dictionary up again and adds the cultures it has to <see cref="AvailableCultures"/>.
        /// </summary>
        /// <returns>True when the assembly holds the dictionary.</returns>
        public bool UpdateCultureList(string resourceAssembly, string resourceDictionary)
        {
            lock (resourceManagers)
                resourceManagers.Remove(resourceAssembly + ":" + resourceDictionary);
            var manager = GetResourceManager(resourceAssembly, resourceDictionary);
            if (manager == null)
                return false;
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                if (AvailableCultures.Contains(culture))
                    continue;
                ResourceSet set = null;
                try
                {
                    set = manager.GetResourceSet(culture, true, false);
                }
                catch (CultureNotFoundException)
                {
                }
                if (set != null)
                    AvailableCultures.Add(culture);
            }
            return true;
        }

        private ResourceManager GetResourceManager(string assemblyName, string dictionary)
        {
            var cacheKey = assemblyName + ":" + dictionary;
            lock (resourceManagers)
            {
                if (resourceManagers.TryGetValue(cacheKey, out var cached))
                    return cached;
                var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
                if (assembly == null)
                {
                    try
                    {
                        assembly = Assembly.Load(assemblyName);
                    }
                    catch (SystemException)
                    {
                        return null;
                    }
                }
                var resource = assembly.GetManifestResourceNames()
                    .FirstOrDefault(name => name.EndsWith("." + dictionary + ".resources", StringComparison.Ordinal));
                var manager = resource == null ? null
                    : new ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly);
                if (manager != null)
                    resourceManagers.Add(cacheKey, manager);
                return manager;
            }
        }
    }

    public class ResxLocalizationProvider : ResxLocalizationProviderBase
    {
        public static ResxLocalizationProvider Instance { get; } = new ResxLocalizationProvider();
    }
}
