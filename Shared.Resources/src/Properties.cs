using System.Reflection;
using System.Resources;

namespace Shared.Resources
{
    /// <summary>
    /// Looks up display strings by key. A key in braces such as "{HeaderID}" is read from the
    /// resources registered with SetResource; any other text is returned as it is.
    /// </summary>
    public static class Properties
    {
        private static readonly List<ResourceManager> resources = new List<ResourceManager>();

        /// <summary>
        /// Registers a string resource by its base name, e.g. "FolderExplorer.Properties.Resources".
        /// Resources registered later are looked up first.
        /// </summary>
        public static void SetResource(string resourceBaseName)
        {
            lock (resources)
            {
                resources.Insert(0, FindResource(resourceBaseName));
            }
        }

        public static string GetString(string key)
        {
            if (!IsKey(key))
            {
                return key;
            }
            lock (resources)
            {
                return resources.Select(r => r.GetString(key[1..^1])).FirstOrDefault(s => s != null) ?? key;
            }
        }

        internal static bool IsKey(string key) => key != null && key.Length > 2 && key[0] == '{' && key[^1] == '}';

        /// <summary>
        /// The resource manager for a base name, from whichever loaded assembly embeds it.
        /// </summary>
        internal static ResourceManager FindResource(string resourceBaseName)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .FirstOrDefault(a => a.GetManifestResourceNames().Contains(resourceBaseName + ".resources"))
                ?? Assembly.GetEntryAssembly();
            return new ResourceManager(resourceBaseName, assembly);
        }
    }
}
