using System;
using System.IO;
using System.Runtime.InteropServices; // Required for InstallColorProfile and Marshal
using System.Reflection; // Required for accessing embedded resources
using System.Linq; // Added for .Any()

namespace ICCProfileInstaller
{
    class Program
    {
        // P/Invoke declaration for the Color System API's InstallColorProfile function
        [DllImport("mscms.dll", EntryPoint = "InstallColorProfileW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool NativeInstallColorProfile(
            [In] string pMachineName,
            [In] string pProfileName);

        // Registers the profile on the local machine; dwFlags is not used by the native call.
        public static bool InstallColorProfile(string pProfileName, uint dwFlags)
        {
            return NativeInstallColorProfile(null, pProfileName);
        }

        // Entry point of the application
        static int Main(string[] args)
        {
            // Check for silent mode argument at the very beginning
            bool isSilentMode = args.Any(arg => arg.Equals("/S", StringComparison.OrdinalIgnoreCase) ||
                                                 arg.Equals("--silent", StringComparison.OrdinalIgnoreCase));

            // Initialize the logger based on the mode
            Logger.Initialize(isSilentMode);

            Logger.Log("ICC Profile Installer started.", false);

            // Define the target directory for ICC profiles: C:\Windows\System32\spool\drivers\color\
            string destinationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "spool", "drivers", "color");

            // Ensure the destination directory exists, in case
            // the folder doesn't exist for some custom setup.
            if (!Directory.Exists(destinationFolder))
            {
                // A failure is logged but not fatal. Each copy below then fails on its own, and
                // the overall result is marked failed.
                try
                {
                    Directory.CreateDirectory(destinationFolder);
                    Logger.Log($"Created destination folder: {destinationFolder}", false);
                }
                catch (Exception ex)
                {
                    Logger.Log($"Error creating destination folder {destinationFolder}: {ex.Message}", true);
                    // We don't return here; each profile reports its own failure.
                }
            }


            // Define the list of ICC profiles to install
            string[] profilesToInstall = new string[]
            {
                "BRIVERIA_Display_AdobeRGB.icm",
                "BRIVERIA_Display_DCIP3.icm",
                "BRIVERIA_Display_DisplayP3.icm",
                "BRIVERIA_Display_Rec2020.icm",
                "BRIVERIA_Display_Rec709.icm",
                "BRIVERIA_Display_sRGB.icm"
            };

            // Get the assembly containing the embedded resources
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            // Used as the resource prefix, so renaming the assembly changes every embedded
            // resource name looked up below.
            string assemblyName = currentAssembly.GetName().Name;
            // The embedded resource path is typically "AssemblyName.FolderName.FileName"
            // Assuming your 'ICC_Profile' folder is at the root of your project,
            // the resources will be named like: ICCProfileInstaller.ICC_Profile.FileName
            string resourceBasePath = "ICC_Profile"; // This is the folder name within your project

            // Cleared by any copy or registration failure. It drives the closing log message and
            // the exit code.
            bool allProcessedSuccessfully = true;

            foreach (string profileName in profilesToInstall)
            {
                // Construct the full embedded resource name
                string embeddedResourceName = $"{assemblyName}.{resourceBasePath}.{profileName}";
                // The same path is written to and then passed to InstallColorProfile, so
                // registration always points at the freshly copied file.
                string destinationFilePath = Path.Combine(destinationFolder, profileName);

                // Check if the file already exists in the destination; it will be overwritten and re-registered.
                if (File.Exists(destinationFilePath))
                {
                    Logger.Log($"ICC profile '{profileName}' already exists at '{destinationFolder}'. Attempting to overwrite and re-register.", false);
                }

                try
                {
                    // Extract the embedded resource to the local file system
                    using (Stream resourceStream = currentAssembly.GetManifestResourceStream(embeddedResourceName))
                    {
                        // A wrong resource name returns null rather than throwing, so the profile
                        // is counted as failed and skipped.
                        if (resourceStream == null)
                        {
                            Logger.Log($"Error: Embedded resource '{embeddedResourceName}' not found in the executable. Please ensure 'Build Action' is 'Embedded Resource' for '{profileName}' and the folder name '{resourceBasePath}' is correct.", true);
                            allProcessedSuccessfully = false;
                            // The using block still disposes the stream, and the flag is already
                            // set, so skipping keeps the final summary accurate.
                            continue; // Skip to next profile if one fails
                        }

                        // Write the resource stream to the file
                        using (FileStream fileStream = new FileStream(destinationFilePath, FileMode.Create, FileAccess.Write))
                        {
                            // FileMode.Create truncates an existing file, so a re-run replaces the
                            // profile contents before registering them again.
                            resourceStream.CopyTo(fileStream);
                        }
                    }
                    Logger.Log($"Successfully copied embedded resource: {profileName} to {destinationFolder}", false);

                    // Register the ICC profile with the color system
                    if (InstallColorProfile(destinationFilePath, 0u))
                    {
                        Logger.Log($"Successfully registered ICC profile: {profileName}", false);
                    }
                    else
                    {
                        // Valid only because SetLastError is true and it is read straight after
                        // the call, before any other call can overwrite the error.
                        int errorCode = Marshal.GetLastWin32Error();
                        Logger.Log($"Error registering ICC profile {profileName}: Win32 Error Code {errorCode}", true);
                        allProcessedSuccessfully = false;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // Writing to the system colour folder usually needs elevation. This case gets
                    // its own message, separate from other errors.
                    Logger.Log($"Permission denied when copying/registering {profileName}. Please ensure the installer runs with administrator privileges.", true);
                    allProcessedSuccessfully = false;
                }
                catch (Exception ex)
                {
                    // Catch-all so that one bad profile never stops the remaining ones from being
                    // processed.
                    Logger.Log($"Error processing {profileName}: {ex.Message}", true);
                    allProcessedSuccessfully = false;
                }
            }

            if (allProcessedSuccessfully)
            {
                Logger.Log("All ICC profiles processed successfully.", false);
            }
            else
            {
                Logger.Log("One or more ICC profiles failed to process.", true);
            }

            // Non-zero when any profile failed, so callers can detect a failed installation.
            return allProcessedSuccessfully ? 0 : 1;
        }
    }
}
