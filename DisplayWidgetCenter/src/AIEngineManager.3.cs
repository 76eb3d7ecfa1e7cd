/*
 * Detects an AIEngine executable under the current working directory, then creates and initialises
 * an AIGameVisual engine. It exposes the engine's IsConnected state through a one-way WPF binding
 * and tracks which display is being captured. AiEngineInitial must succeed first, since before it
 * the engine and bindings are null and Execute and IsResetCaptureMonitorIndexByDisplayList do
 * nothing. SetCaptureMonitorIndex stores an index plus the DISPLAYn token of a device name.
 * IsResetCaptureMonitorIndexByDisplayList later uses that token to find the display's current
 * index in the engine's DisplayList and restart capture there. CaptureDispose unhooks the
 * process-wide exception handler and disposes the engine.
 */
using DisplayWidget.AIGameVisual;
using HidLibrary;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace DisplayWidgetCenter
{
   public class AIEngineManager
    {
        /// <summary>
        /// Becomes true only at the end of a successful AiEngineInitial.
        /// </summary>
        public bool IsInitializing = false;
        public AIGameVisual GameVisualEngine { get; set; }
        private int captureMonitorIndex;
        /// <summary>
        /// Holds the DISPLAYn token, or an empty string when none was found; empty disables the
        /// index re-check.
        /// </summary>
        private string captureMonitorName;

        private Binding displayBinding;
        private Binding isReadyBinding;

        /// <summary>
        /// Both the folder and the exe are checked relative to the current working directory, so
        /// the result depends on where the process was started.
        /// </summary>
        public static bool CheckIsAiEngineExist()
        {
            //The "AIEngine" folder exist,and "AIEngine.exe" exist, it presents this package is AIAgent Package.
            string AIEngineFilePath = Directory.GetCurrentDirectory() + @"\" + "AIEngine";
            string AIEngineName = AIEngineFilePath + @"\" + "AIEngine.exe";
            bool isFileExist = false;
            bool isFolderExist = false;
            isFolderExist = Directory.Exists(AIEngineFilePath);
            isFileExist = File.Exists(AIEngineName);
            if (isFileExist && isFolderExist)
            {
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
                // Hooked before the engine is built; the handler tolerates a null engine, and
                // CaptureDispose removes it.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                GameVisualEngine = new AIGameVisual(uiDispatcher, true, false);
                GameVisualEngine.Init(1);

                displayBinding = null;
                // One-way bindings read DisplayList and IsConnected from the engine, so UI bound
                // to them follows the engine's notifications.
                displayBinding = new Binding("DisplayList");
                displayBinding.Source = this.GameVisualEngine;
                displayBinding.Mode = BindingMode.OneWay;

                isReadyBinding = null;
                isReadyBinding = new Binding("IsConnected");
                isReadyBinding.Source = this.GameVisualEngine;
                isReadyBinding.Mode = BindingMode.OneWay;
                IsInitializing = true;
                return true;
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::AiEngineInitial] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Raised for an unhandled exception on any thread in the domain; disposing the engine here
        /// stops capture before the process goes down.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            
            if (GameVisualEngine != null)
            {
                // Step-to-step procedure:
                // 1. Pause the AIEngine(capture) activity
                // 2. Notify DisplayWidgetLite.AIGameVisual to disable/pause frame grabbing
                GameVisualEngine.Dispose();
            }
        }
        
        /// <summary>
        /// Binding both properties to IsConnected keeps the checkbox enabled and checked exactly
        /// while the engine is connected. If this is called before AiEngineInitial, the binding is
        /// null and the failure is swallowed.
        /// </summary>
        public void SetUIBinding(System.Windows.Controls.CheckBox checkbox)
        {
            try
            {
                checkbox.SetBinding(CheckBox.IsEnabledProperty, isReadyBinding);
                checkbox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, isReadyBinding);
            }
            catch
            {
            }
        }

        public void SetCaptureMonitorIndex(int index, string fulldDeviceName)
        {
            captureMonitorIndex = index;
            // For example "\\.\DISPLAY2" yields "DISPLAY2".
            captureMonitorName = GetCaptureMonitorName(fulldDeviceName);
        }

        private string GetCaptureMonitorName(string fulldDeviceName)
        {
            try
            {
                // Case-sensitive match on the first "DISPLAY" followed by digits.
                Regex regex = new Regex(@"DISPLAY\d+");
                Match match = regex.Match(fulldDeviceName);

                if (match.Success)
                {
                    string extracted = match.Value;
                    Console.WriteLine(extracted);
                    Serilog.Log.Information("[DisplayWidgetCenter::GetCaptureMonitorName] Capture DisplayName: " + extracted);
                    return extracted;
                }
                else
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::GetCaptureMonitorName] Capture DisplayName not found");
                    return string.Empty;
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetCaptureMonitorName] Error: " + e.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true only when capture was restarted at a new index. For example, stored index 0
        /// and name "DISPLAY2" with a list entry named "...DISPLAY2" at Index 1 sets the index to
        /// 1, calls Execute and returns true.
        /// </summary>
        public bool IsResetCaptureMonitorIndexByDisplayList()
        {
            try
            {
                if (GameVisualEngine == null || string.IsNullOrEmpty(captureMonitorName))
                {
                    return false;
                }
                foreach (DisplayInfo display in GameVisualEngine.DisplayList)
                {
                    // Contains means "DISPLAY1" also matches a name containing "DISPLAY12"; the
                    // first matching entry in list order decides.
                    if (display.Name.Contains(captureMonitorName))
                    {
                        if (captureMonitorIndex == display.Index)
                        {
                            Serilog.Log.Information("[DisplayWidgetCenter::IsResetCaptureMonitorIndexByDisplayList] The Same Index");
                            return false;
                        }
                        captureMonitorIndex = display.Index;
                        // Reset Execute to let adaptor captor display selection.
                        Execute();
                        Serilog.Log.Information("[DisplayWidgetCenter::IsResetCaptureMonitorIndexByDisplayList] ReAssign Capture Monitor Index: " + captureMonitorIndex.ToString() + " ,Name: " + display.Name);
                        return true; //There is match recored
                    }
                }
                return false; //There is not any match recored
            }
            catch
            {
                return false; //There is not any match recored
            }
        }

        /// <summary>
        /// Starts capture on the stored index; does nothing before initialisation, and exceptions
        /// are swallowed.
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

        public void CaptureDispose()
        {
            try
            {
                // Unhooked first so that a later unhandled exception does not dispose the engine a
                // second time.
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
                if (GameVisualEngine != null)
                {
                    GameVisualEngine.Dispose();
                }
                    
            }
            catch
            {
            }
        }
    }
}
