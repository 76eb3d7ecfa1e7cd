// Stand-in for the Windows Runtime PackageManager (Windows.Management.Deployment), Package
// (Windows.ApplicationModel) and StorageFolder (Windows.Storage): lists the app packages installed
// for a user. There is no package store here: nothing is listed unless a test registers a package.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Windows.Management.Deployment
{
    using Windows.ApplicationModel;

    public class PackageManager
    {
        private static readonly List<KeyValuePair<string, Package>> installed = new List<KeyValuePair<string, Package>>();

        /// <summary>Test hook: installs a package for the user with this security identifier.</summary>
        public static void RegisterPackage(string userSecurityId, Package package)
        {
            lock (installed)
            {
                installed.Add(new KeyValuePair<string, Package>(userSecurityId, package));
            }
        }

        /// <summary>Test hook: removes every registered package.</summary>
        public static void ClearPackages()
        {
            lock (installed)
            {
                installed.Clear();
            }
        }

        public IEnumerable<Package> FindPackagesForUser(string userSecurityId)
        {
            lock (installed)
            {
                return installed.Where(p => string.Equals(p.Key, userSecurityId, StringComparison.OrdinalIgnoreCase))
                    .Select(p => p.Value)
                    .ToList();
            }
        }
    }
}

namespace Windows.ApplicationModel
{
    using Windows.Storage;

    public class PackageId
    {
        public PackageId(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Package
    {
        public Package(string name, string displayName, string description, string installedPath)
        {
            Id = new PackageId(name);
            DisplayName = displayName;
            Description = description;
            InstalledLocation = new StorageFolder(installedPath);
        }

        public PackageId Id { get; }

        public string DisplayName { get; }

        public string Description { get; }

        public StorageFolder InstalledLocation { get; }
    }
}

namespace Windows.Storage
{
    public class StorageFolder
    {
        public StorageFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
