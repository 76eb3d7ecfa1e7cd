/*
 * Prepares the folders the app needs at startup. CreateAppDataFolder first ensures the per-user
 * temp folder exists, then creates the machine-wide shared folder and grants the built-in Users
 * group full control over it, inherited by its subfolders and files. For a folder that already
 * existed, it scans the existing rules first and skips the ACL write when a matching allow rule is
 * found. ACL failures, including lacking rights, are logged rather than thrown. CreateTempFolder
 * has no handler, so an exception there leaves CreateAppDataFolder and the shared-folder step
 * never runs.
 */
using Serilog;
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
            CreateTempFolder();
            CreateProgramDataFolderAndSetPermissions();
        }

        static private void CreateProgramDataFolderAndSetPermissions()
        {
            // This is built outside the try, so a failure resolving the folder escapes to the
            // caller instead of being logged.
            string CommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string commonPath = Path.Combine(CommonApplicationData, "BRIVERIA", "DisplayWidgetCenter");

            try
            {
                // This is checked before creation, so a freshly created folder always gets the
                // rule added without its inherited ACL being scanned.
                bool directoryExistedBefore = Directory.Exists(commonPath);

                if (!directoryExistedBefore)
                {
                    Directory.CreateDirectory(commonPath);
                }

                DirectoryInfo dInfo = new DirectoryInfo(commonPath);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                // BuiltinUsersSid is a well-known SID, so no domain SID is needed and the group
                // resolves the same way on any machine or display language.
                SecurityIdentifier usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                if (directoryExistedBefore && HasExpectedUsersFullControlRule(dSecurity, usersSid))
                {
                    Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(CreateProgramDataFolderAndSetPermissions)}] Permissions already set as expected, skip");
                    return;
                }

                // ContainerInherit with ObjectInherit and PropagationFlags.None makes the grant
                // apply to the folder itself, its subfolders and its files.
                FileSystemAccessRule accessRule = new FileSystemAccessRule(
                        usersSid,
                        FileSystemRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        AccessControlType.Allow
                    );

                // AddAccessRule only changes the in-memory descriptor; nothing changes on disk
                // until SetAccessControl writes it back.
                dSecurity.AddAccessRule(accessRule);
                dInfo.SetAccessControl(dSecurity);
                Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(CreateProgramDataFolderAndSetPermissions)}] Create Common Folder done");
            }
            catch (UnauthorizedAccessException)
            {
                // This is logged as Information rather than Error, treating a lack of rights to
                // create the folder or change its ACL as an expected outcome.
                Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(CreateProgramDataFolderAndSetPermissions)}] Insufficient permissions to set application folder");
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(CreateProgramDataFolderAndSetPermissions)}] Error: {ex}");
            }
        }

        private static bool HasExpectedUsersFullControlRule(DirectorySecurity dSecurity, SecurityIdentifier usersSid)
        {
            // Both explicit and inherited rules are read, with identities given as SIDs so they
            // compare directly with usersSid. A matching rule inherited from a parent therefore
            // also counts.
            foreach (AuthorizationRule rule in dSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier)))
            {
                if (rule is not FileSystemAccessRule accessRule)
                    continue;

                if (!accessRule.IdentityReference.Equals(usersSid))
                    continue;

                // Deny rules are skipped rather than counted against the result, so a deny entry
                // does not stop a matching allow rule from returning true.
                if (accessRule.AccessControlType != AccessControlType.Allow)
                    continue;

                // Both checks are subset tests: a rule with FullControl plus extra bits passes,
                // while one missing any FullControl bit fails. Propagation flags are not compared.
                bool hasFullControl = (accessRule.FileSystemRights & FileSystemRights.FullControl) == FileSystemRights.FullControl;
                bool hasExpectedInheritance = (accessRule.InheritanceFlags & (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit))
                    == (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit);

                if (hasFullControl && hasExpectedInheritance)
                {
                    return true;
                }
            }

            return false;
        }

        private static void CreateTempFolder()
        {
            // If the Lazy cached null, Directory.Exists returns false and CreateDirectory throws
            // ArgumentNullException, which reaches CreateAppDataFolder uncaught.
            if (!Directory.Exists(CommonPathProvider.TempFolderPath))
            {
                Directory.CreateDirectory(CommonPathProvider.TempFolderPath);
            }
        }
    }
}
