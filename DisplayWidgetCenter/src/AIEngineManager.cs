/*
 * Finds the AI engine executable, validates it, and creates and initializes an AIGameVisual
 * instance whose properties feed WPF bindings and whose Execute is called with a monitor index.
 * CheckIsAiEngineExist records both the path and which of three locations matched, and
 * AiEngineInitial uses that location to choose the Init call. After initialization, SetUIBinding
 * ties a checkbox to the engine, while SetCaptureMonitorIndex and
 * IsResetCaptureMonitorIndexByDisplayList keep the index matched to a display name when the
 * display list changes. CaptureDispose detaches the exception hook and releases the engine.
 */
using System;
using System.IO;
using System.Net.Http.Headers;
using System.Reflection.Emit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using DisplayWidget.AIGameVisual;
using Serilog;
using Newtonsoft.Json;

using DisplayWidgetCenter.Security;
using System.Text.RegularExpressions;

namespace DisplayWidgetCenter
{
    public class AIEngineManager
    {
        /// <summary>
        /// Member order is not the probe order; CheckIsAiEngineExist tries ProgramFiles, then
        /// ProgramData, then CurrentDirectory.
        /// </summary>
        public enum AiEngineLocation
        {
            CurrentDirectory,
            ProgramFiles,
            ProgramData,
            NotFound
        }

        /// <summary>
        /// Static, so the last probe result is shared across instances; every probe resets it to
        /// NotFound before checking.
        /// </summary>
        public static AiEngineLocation FoundLocation = AiEngineLocation.NotFound;
        /// <summary>
        /// Keeps its previous value when a probe finds nothing, while FoundLocation goes back to
        /// NotFound.
        /// </summary>
        public static string AiEnginePath = "";

        public AIGameVisual GameVisualEngine { get; set; }
        /// <summary>
        /// Set true only after AiEngineInitial succeeds; nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool IsInitializing = false;

        /// <summary>
        /// Index passed to GameVisualEngine.Execute; captureMonitorName is the DISPLAYn token used
        /// to find that index again in the display list.
        /// </summary>
        private int captureMonitorIndex = 0;
        private string? captureMonitorName = null;
        private Binding displayBinding;
        private Binding isReadyBinding;

        public static bool CheckIsAiEngineExist()
        {
            FoundLocation = AiEngineLocation.NotFound;

            if (CheckProgramFileDirectory())
            {
                FoundLocation = AiEngineLocation.ProgramFiles;
                return true;
            }

            if (CheckProgramDataDirectory())
            {
                FoundLocation = AiEngineLocation.ProgramData;
                return true;
            }

            if (CheckCurrentAppDirectory())
            {
                FoundLocation = AiEngineLocation.CurrentDirectory;
                return true;
            }
            return false;
        }

        private static bool CheckProgramFileDirectory()
        {
            string filePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "BRIVERIA", "AIEngine"), "AIEngine.exe");
            if (File.Exists(filePath))
            {
                AiEnginePath = filePath;
                Log.Information($"[DisplayWidgetCenter::CheckProgramFileDirectory] AIAgent exe Path: {AiEnginePath}");
                return true;
            }
            return false;
        }

        private static bool CheckProgramDataDirectory()
        {
            string filePath = Path.Combine(Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "AIEngine"), "AIEngine.exe");
            if (File.Exists(filePath))
            {
                AiEnginePath = filePath;
                Log.Information($"[DisplayWidgetCenter::CheckProgramDataDirectory] AIAgent exe Path: {AiEnginePath}");
                return true;
            }
            return false;
        }

        private static bool CheckCurrentAppDirectory()
        {
            string filePath = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "AIEngine"), "AIEngine.exe");
            if (File.Exists(filePath))
            {
                AiEnginePath = filePath;
                Log.Information($"[DisplayWidgetCenter::CheckCurrentAppDirectory] AIAgent exe Path: {AiEnginePath}");
                return true;
            }
            return false;
        }

        public bool AiEngineInitial(Dispatcher uiDispatcher)
        {
            try
            {
                if (!CheckIsAiEngineExist())
                {
                    return false;
                }
                // Validation and engine setup share one using block, so the lock spans both.
                using (ExecutableCertificateValidator.LockForExclusiveAccess(AiEnginePath))
                {
                    var validation = ExecutableCertificateValidator.ValidateBriveriaExecutable(AiEnginePath, out var certInfo);
                    if (validation != ExecutableValidationResult.Success)
                    {
                        Log.Warning($"[DisplayWidgetCenter::AiEngineInitial] Blocked launch of '{AiEnginePath}': {validation}");
                        return false;
                    }

                    // Removing before adding keeps exactly one subscription when AiEngineInitial
                    // runs more than once.
                    AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                    // Release any prior instance before constructing a new one.
                    GameVisualEngine?.Dispose();
                    GameVisualEngine = new(uiDispatcher, true, false);
                    try
                    {
                        // The probe's FoundLocation selects the Init variant; CurrentDirectory and
                        // any other value fall to plain Init.
                        switch (FoundLocation)
                        {
                            case AiEngineLocation.ProgramFiles:
                                GameVisualEngine.InitFromProgramFile(1);
                                break;
                            case AiEngineLocation.ProgramData:
                                GameVisualEngine.InitFromProgramData(1);
                                break;
                            default:
                                GameVisualEngine.Init(1);
                                break;
                        }
                    }
                    catch
                    {
                        // On a failed Init the half-built engine is disposed and cleared before
                        // rethrowing, so the outer catch logs, returns false and leaves no live
                        // instance.
                        GameVisualEngine.Dispose();
                        GameVisualEngine = null;
                        throw;
                    }
                }


                // Bindings are rebuilt against the new engine; a checkbox follows it only if
                // SetUIBinding is called after this point.
                displayBinding = null;
                displayBinding = new Binding("DisplayList");
                displayBinding.Source = GameVisualEngine;
                displayBinding.Mode = BindingMode.OneWay;

                isReadyBinding = null;
                isReadyBinding = new Binding("IsConnected");
                isReadyBinding.Source = GameVisualEngine;
                isReadyBinding.Mode = BindingMode.OneWay;

                IsInitializing = true;
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::AiEngineInitial] Error: {ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// Disposes the engine on any unhandled exception in the AppDomain, not only ones from the
        /// engine, and leaves the field set.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            if (GameVisualEngine != null)
            {
                GameVisualEngine.Dispose();
            }
        }

        public void SetUIBinding(CheckBox checkbox)
        {
            try
            {
                // IsEnabled and IsChecked both follow IsConnected one way, so the box is enabled
                // and ticked exactly while connected. Before AiEngineInitial the bindings are
                // null, and the empty catch swallows any resulting exception.
                checkbox.SetBinding(CheckBox.IsEnabledProperty, isReadyBinding);
                checkbox.SetBinding(CheckBox.IsCheckedProperty, isReadyBinding);
            }
            catch { }
        }

        public void SetCaptureMonitorIndex(int index, string fullDeviceName)
        {
            captureMonitorIndex = index;
            // An index given with a name lacking a DISPLAYn token leaves captureMonitorName empty,
            // so IsResetCaptureMonitorIndexByDisplayList will not reassign it.
            captureMonitorName = GetCaptureMonitorName(fullDeviceName);
        }

        private string GetCaptureMonitorName(string fullDeviceName)
        {
            try
            {
                // Returns the first case-sensitive match, for example "DISPLAY2" from
                // \\.\DISPLAY2.
                string pattern = @"DISPLAY\d+";
                Regex regex = new Regex(pattern);
                Match lastMatch = regex.Match(fullDeviceName);
                if (lastMatch.Success)
                {
                    string findMatch = lastMatch.Value;
                    Console.WriteLine(findMatch);
                    Log.Information($"[DisplayWidgetCenter::GetCaptureMonitorName] Capture DisplayName: {findMatch}");
                    return findMatch;
                }
                else
                {
                    Log.Information($"[DisplayWidgetCenter::GetCaptureMonitorName] Capture DisplayName not found");
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetCaptureMonitorName] Error: {ex.ToString()}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true only when a listed display's Name contains captureMonitorName and its Index
        /// differs; the index is then updated and Execute runs with it. Contains works on
        /// substrings, so "DISPLAY1" also matches a name holding "DISPLAY12", and the first such
        /// entry wins.
        /// </summary>
        public bool IsResetCaptureMonitorIndexByDisplayList()
        {
            try
            {
                if (GameVisualEngine == null || string.IsNullOrEmpty(captureMonitorName))
                    return false;
                foreach (DisplayInfo item in GameVisualEngine.DisplayList)
                {
                    if (item.Name.Contains(captureMonitorName))
                    {
                        if (captureMonitorIndex == item.Index)
                        {
                            Log.Information($"[DisplayWidgetCenter::IsResetCaptureMonitorIndexByDisplayList] The Same Index");
                            return false;
                        }

                        captureMonitorIndex = item.Index;
                        Execute();
                        Log.Information($"[DisplayWidgetCenter::IsResetCaptureMonitorIndexByDisplayList] ReAssign Capture Monitor Index: {captureMonitorIndex} ,Name: {item.Name}");
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public void Execute()
        {
            try
            {
                // With no engine this does nothing; any exception from Execute is discarded.
                GameVisualEngine?.Execute(captureMonitorIndex);
            }
            catch
            {
            }
        }

        public void CaptureDispose()
        {
            try
            {
                // Always detach the unhandled-exception hook before disposing the engine.
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;

                // Clearing the field makes Execute, the index reassignment and the exception hook
                // treat the engine as absent afterwards.
                if (GameVisualEngine != null)
                {
                    GameVisualEngine.Dispose();
                    GameVisualEngine = null;
                }
            }
            catch { }
        }
    }
}
