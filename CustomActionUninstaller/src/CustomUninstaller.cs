/*
 * An installer that, on uninstall, runs the base uninstall steps and then deletes a fixed list of
 * data subfolders. It looks for them under the "targetdir" install directory and under a fixed
 * folder in the common application data directory. Errors are swallowed so the uninstall is not
 * blocked.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace CustomActionUninstaller
{
    [RunInstaller(true)]
    public class CustomUninstaller : Installer
    {
        private IContainer components;

        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                // Runs first; if it throws, the outer catch swallows the error and no folders are
                // deleted.
                base.Uninstall(savedState);

                // 定义需要删除的文件夹相对路径
                string[] dirPaths =
                {
                    "AIEngine",
                    "EBWebView",
                    "ColorReport",
                    "HotKey",
                    "log",
                    "UserConfig",
                    "VcpCache",
                    "SmartVoiceControl",
                    "Config",
                    "hotkey",
                    "AirVisionXrealSDK",
                    "DisplayProfile",
                    "VirtualScreen",
                    "VirtualScreenSettings",
                    Path.Combine("VirtualScreenSettings", "PresetWallpaper")
                };

                // 1. 优先从 MSI 传入的 targetdir 参数删除（适配自定义安装目录）
                string targetDir = Context.Parameters["targetdir"];
                // Skipped when the parameter is missing or the folder is gone; the application
                // data cleanup below still runs either way.
                if (!string.IsNullOrEmpty(targetDir) && Directory.Exists(targetDir))
                {
                    // Deletion is recursive, so once "VirtualScreenSettings" is removed, its
                    // nested "PresetWallpaper" entry no longer exists and is passed over by the
                    // existence check.
                    foreach (var relativePath in dirPaths)
                    {
                        string fullPath = Path.Combine(targetDir, relativePath);
                        TryDeleteDirectory(fullPath);
                    }
                }

                // 2. 兼容固定的ProgramData路径
                string programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string programDataAppPath = Path.Combine(programData, "BRIVERIA", "DisplayWidgetCenter");
                foreach (var relativePath in dirPaths)
                {
                    string fullPath = Path.Combine(programDataAppPath, relativePath);
                    TryDeleteDirectory(fullPath);
                }
            }
            catch (Exception)
            {
                // 日志忽略（MSI卸载环境无控制台）
            }
        }

        /// <summary>
        /// Catches errors per directory, so one locked or protected folder does not stop deletion
        /// of the rest of the list.
        /// </summary>
        private void TryDeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    // 强制删除目录及所有子文件
                    Directory.Delete(path, true);
                }
            }
            catch
            {
                // 忽略文件被占用/权限不足等异常（避免阻断卸载）
            }
        }


        /// <summary>
        /// Disposes the container only when called from Dispose() and the container was created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public CustomUninstaller()
        {
        }
    }
}
