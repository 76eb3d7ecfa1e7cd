/*
 * Creates the folders the app needs: the temp folder from CommonPathProvider and the shared
 * machine-wide folder, which also gets a rule giving the built-in Users group full control over it
 * and everything later created inside it. The shared path is built here again rather than read
 * from CommonPathProvider, so both must stay identical. Errors while preparing the shared folder
 * are logged and swallowed, but errors creating the temp folder reach the caller.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DisplayWidgetCenter
{
    public class PluginAndConfigFileHelper
    {
        public static void CreateAppDataFolder()
        {

            // The temp folder is made first, so if that throws, the shared folder is never
            // prepared.
            CreateTempFolder();
            CreateProgramDataFolderAndSetPermissions();
        }
        private static void CreateProgramDataFolderAndSetPermissions()
        {
            string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"BRIVERIA", @"DisplayWidgetCenter");
            
            try
            {
                // to create a folders that used to send configure file and plugin
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                // fix the issue that security.
                DirectoryInfo dInfo = new DirectoryInfo(folderPath);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                // The inherit flags extend the grant to files and subfolders created later, such
                // as per-user folders.
                FileSystemAccessRule accRule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);
                dSecurity.AddAccessRule(accRule);
                dInfo.SetAccessControl(dSecurity);
                Serilog.Log.Information($"[DisplayWidgetCenter::CreateProgramDataFolderAndSetPermissions] Create Common Folder done");
            }
            catch (UnauthorizedAccessException)
            {
                Serilog.Log.Information($"[DisplayWidgetCenter::CreateProgramDataFolderAndSetPermissions] Insufficient permissions to set application folder");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::CreateProgramDataFolderAndSetPermissions] Error: {ex.ToString()}");
            }
        }

        private static void CreateTempFolder()
        {
            // If TempFolderPath is null, Directory.Exists returns false and CreateDirectory
            // throws.
            if (!Directory.Exists(CommonPathProvider.TempFolderPath))
            {
                Directory.CreateDirectory(CommonPathProvider.TempFolderPath);
                
            }
        }
    }
}
