using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using Serilog;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The dial's companion tool kit, a Store (UWP) app: finds it among the user's installed
    /// packages, launches it, or opens its Store page when it is missing.
    /// </summary>
    public static class BRIVERIADialAppHelper
    {
        // Placeholder: the tool kit's package name is not known.
        /// <summary>Part of the tool kit's package name that identifies it.</summary>
        public const string ToolKitPackageNamePart = "DialToolKit";

        /// <summary>The tool kit's Store product page (the same product the older page opened).</summary>
        public const string StoreUri = "ms-windows-store://pdp/?productid=9p1pr01m9dlm";

        public static bool IsToolKitUWPInstall()
        {
            return FindToolKitPackage() != null;
        }

        public static void LaunchToolKitUWPApp()
        {
            Package package = FindToolKitPackage();
            if (package == null)
            {
                Log.Information("[DisplayWidgetCenter::LaunchToolKitUWPApp] Tool kit is not installed.");
                return;
            }

            // A packaged app starts through its entry under shell:AppsFolder: <package family name>!<app id>.
            StartShell("shell:AppsFolder\\" + package.Id.FamilyName + "!App");
        }

        public static void LaunchMicrosoftStore()
        {
            StartShell(StoreUri);
        }

        private static Package FindToolKitPackage()
        {
            try
            {
                string userSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                return new PackageManager().FindPackagesForUser(userSid)
                    .FirstOrDefault(p => p.Id.Name.IndexOf(ToolKitPackageNamePart, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::FindToolKitPackage] Error: " + ex.ToString());
                return null;
            }
        }

        private static void StartShell(string target)
        {
            Process.Start(new ProcessStartInfo { FileName = target, UseShellExecute = true });
        }
    }
}
