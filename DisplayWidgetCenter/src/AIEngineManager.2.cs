/*
 * Locates the engine executable in the shared program-data folder or under the current working
 * directory. It creates an AIGameVisual on the UI dispatcher and exposes the engine's DisplayList
 * and IsConnected properties through one-way bindings. It also tracks which monitor the engine
 * captures, both by index and by a "DISPLAYn" name. AiEngineInitial must run first, because it
 * creates the engine and the bindings that SetUIBinding, Execute and
 * IsResetCaptureMonitorIndexByDisplayList rely on. SetCaptureMonitorIndex supplies the name used
 * later to re-find the monitor after the display list changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Threading;
using DisplayWidget.AIGameVisual;
using Serilog;
using System.Text.RegularExpressions;

namespace DisplayWidgetCenter
{
    public class AIEngineManager
    {
        #region Variable
        public DisplayWidget.AIGameVisual.AIGameVisual GameVisualEngine { get; set; }

        /// <summary>
        /// Records which location matched, which selects InitFromProgramData or Init during
        /// initialisation.
        /// </summary>
        private static bool isFileInProgramData = false;
        public static string AiEnginePath = "";
        private int captureMonitorIndex = 0;
        private string captureMonitorName = "";
        public bool IsInitializing = false;
        private Binding displayBinding;
        private Binding isReadyBinding;
        #endregion

        #region Public Method
        /// <summary>
        /// The flag is cleared on every call, so a stale true from an earlier lookup cannot select
        /// the program-data init path.
        /// </summary>
        public static bool CheckIsAiEngineExist()
        {
            isFileInProgramData = false;
            if (CheckProgramDataDirectory())
            {
                isFileInProgramData = true;
                return true;
            }
            if (CheckCurrentAppDirectory())
            {
                return true;
            }
            return false;
        }

        private static bool CheckProgramDataDirectory()
        {
            string dirName = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", "DisplayWidgetCenter", "AIEngine"), "AIEngine.exe");
            if (File.Exists(dirName))
            {
                AiEnginePath = dirName;
                Log.Information("[DisplayWidgetLite::CheckProgramDataDirectory] AIAgent exe Path: " + AiEnginePath);
                return true;
            }
            return false;
        }

        private static bool CheckCurrentAppDirectory()
        {
            // Resolved against the current working directory, so the result depends on how the
            // process was launched.
            string dirName = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "AIEngine"), "AIEngine.exe");
            if (File.Exists(dirName))
            {
                AiEnginePath = dirName;
                Log.Information("[DisplayWidgetLite::CheckCurrentAppDirectory] AIAgent exe Path: " + AiEnginePath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each successful call adds another unhandled-exception subscription and replaces the
        /// engine and both bindings. IsInitializing becomes true only on success.
        /// </summary>
        public bool AiEngineInitial(Dispatcher uiDispatcher)
        {
            try
            {
              if (CheckIsAiEngineExist() == false)
              {
                return false;
              }
              AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

              GameVisualEngine = new AIGameVisual(uiDispatcher, true, false);
              if (isFileInProgramData == true)
              {
                  // if both side file exit, use programData first
                  GameVisualEngine.InitFromProgramData(1);
              }
              else
              {
                  GameVisualEngine.Init(1);
              }
              // New Binding objects are created each time. Controls bound earlier keep the old
              // bindings until SetUIBinding is called again.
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
                  Log.Error($"[DisplayWidgetCenter::AiEngineInitial] Error: {ex}");

                  return false;
            }
        }

        /// <summary>
        /// Disposes the engine when the process hits an unhandled exception.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (GameVisualEngine != null)
            {
                GameVisualEngine.Dispose();
            }
        }

        /// <summary>
        /// Both enabled state and checked state follow IsConnected. This must follow
        /// AiEngineInitial, which creates isReadyBinding. Any exception is swallowed.
        /// </summary>
        public void SetUIBinding(CheckBox checkbox)
        {
            try
            {
                checkbox.SetBinding(CheckBox.IsEnabledProperty, isReadyBinding);
                checkbox.SetBinding(CheckBox.IsCheckedProperty, isReadyBinding);
            }
            catch { }
        }

        public void SetCaptureMonitorIndex(int index, string fulldDeviceName)
        {
            captureMonitorIndex = index;
            captureMonitorName = GetCaptureMonitorName(fulldDeviceName);
        }

        /// <summary>
        /// Regex `DISPLAY\d+` is case-sensitive and takes the first match. For example,
        /// "\\.\DISPLAY2" yields "DISPLAY2". No match, or a null input that makes Match throw,
        /// yields an empty string.
        /// </summary>
        private string GetCaptureMonitorName(string fulldDeviceName)
        {
            try
            {
                // 使用正則表達式提取 "DISPLAYN" 部分
                Regex regex = new Regex(@"DISPLAY\d+");
                Match match = regex.Match(fulldDeviceName);

                // 檢查是否匹配成功
                if (match.Success)
                {
                    string extractedDisplay = match.Value;
                    Console.WriteLine(extractedDisplay); // 輸出 "DISPLAY1"
                    Log.Information("[DisplayWidgetCenter::GetCaptureMonitorName] Capture DisplayName: " + extractedDisplay);
                    return extractedDisplay;
                }
                else
                {
                    Log.Information("[DisplayWidgetCenter::GetCaptureMonitorName] Capture DisplayName not found");
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetCaptureMonitorName] Error: {ex}");
                return string.Empty;
            }
        }

        /// <summary>
        /// A substring test is used, and the first listed display whose name contains the stored
        /// name wins. The method returns true only when that display's index differs, in which case
        /// it stores the new index and restarts capture via Execute. An empty stored name, a
        /// missing engine, no match or any exception all return false.
        /// </summary>
        public bool IsResetCaptureMonitorIndexByDisplayList()
        {
            try
            {
                if (GameVisualEngine == null || String.IsNullOrEmpty(captureMonitorName) == true)
                {
                    return false;
                }
                foreach (DisplayInfo display in GameVisualEngine.DisplayList)
                {
                    if (display.Name.Contains(captureMonitorName) == true)
                    {
                        if (captureMonitorIndex == display.Index)
                        {
                            Log.Information("[DisplayWidgetCenter::IsResetCaptureMonitorIndexByDisplayList] The Same Index");
                            return false;
                        }
                        captureMonitorIndex = display.Index;
                        Execute();
                        Log.Information("[DisplayWidgetCenter::IsResetCaptureMonitorIndexByDisplayList] ReAssign Capture Monitor Index: " + captureMonitorIndex + " ,Name: " + display.Name);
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

        /// <summary>
        /// Capture starts on the current captureMonitorIndex. A missing engine is skipped, and
        /// errors are swallowed.
        /// </summary>
        public void Execute()
        {
            try
            {
                if (GameVisualEngine != null)
                {
                    GameVisualEngine.Execute(captureMonitorIndex);
                }
            }
            catch
            {

            }
        }
        
        /// <summary>
        /// Removes one handler subscription and disposes the engine. GameVisualEngine still refers
        /// to the disposed object afterwards.
        /// </summary>
        public void CaptureDispose()
        {
            try
            {
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
                if (GameVisualEngine != null)
                {
                    GameVisualEngine.Dispose();
                }
            }
            catch { }
        }
        #endregion
    }
}
