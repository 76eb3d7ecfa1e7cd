// Stand-in for the Windows Runtime PackageManager (Windows.Management.Deployment), Package
// (Windows.ApplicationModel) and StorageFolder (Windows.Storage): lists the app packages installed
// for a user. There is no package store here: no package is listed.
using System.Collections.Generic;

namespace Windows.Management.Deployment
{
    using Windows.ApplicationModel;

    public class PackageManager
    {
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId)
        {
            return new List<Package>();
        }
    }
}

namespace Windows.ApplicationModel
{
    using Windows.Storage;

    public class PackageId
    {
        public string Name { get; }

        public string FamilyName { get; }
    }

    public class Package
    {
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
        public string Path { get; }
    }
}
