// Stand-in for the third-party Infralution.Localization.Wpf library, which no package registry serves.
// It holds only what MIREVEX calls (ResxExtension.ResxName, Key, GetValue()), and does the resource lookup for real
// through a ResourceManager in the culture of CultureManager.UICulture. It needs no WPF window, so the localizer
// works from headless code too.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;

namespace Infralution.Localization.Wpf
{
    public class ResxExtension
    {
        private static readonly Dictionary<string, ResourceManager> _resourceManagers = new Dictionary<string, ResourceManager>();

        /// <summary>Full name of the embedded resx resource, e.g. "MIREVEX.Localizer.MIREVEXLocalizer".</summary>
        public string ResxName { get; set; }

        /// <summary>Key of the resource to look up.</summary>
        public string Key { get; set; }

        /// <summary>The value of Key in ResxName for the current UI culture, or null when there is none.</summary>
        protected virtual object GetValue()
        {
            if (String.IsNullOrEmpty(ResxName) || String.IsNullOrEmpty(Key))
                return null;
            ResourceManager manager = GetResourceManager(ResxName);
            if (manager == null)
                return null;
            try
            {
                return manager.GetObject(Key, CultureManager.UICulture);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }

        private static ResourceManager GetResourceManager(string resxName)
        {
            lock (_resourceManagers)
            {
                ResourceManager manager;
                if (!_resourceManagers.TryGetValue(resxName, out manager))
                {
                    string resourceName = resxName + ".resources";
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (assembly.IsDynamic)
                            continue;
                        if (Array.IndexOf(assembly.GetManifestResourceNames(), resourceName) >= 0)
                        {
                            manager = new ResourceManager(resxName, assembly);
                            break;
                        }
                    }
                    _resourceManagers[resxName] = manager;
                }
                return manager;
            }
        }
    }
}
