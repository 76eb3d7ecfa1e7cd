/*
 * Launches an external inference engine process and talks to it over a named pipe of JSON
 * messages, relaying what it sends back to a UI dispatcher. The constructor starts the pipe
 * server, and one of the Init methods then starts the engine, which is expected to connect as a
 * client. On connect the display list is requested at once. Execute sends a "go" request whose
 * result later returns as a "go" message and raises OnInference. A "list" reply replaces
 * DisplayList, and "error" is logged. Dispose kills the engine and stops the server.
 */
using Microsoft.Extensions.Logging;
using NamedPipeWrapper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace DisplayWidget.AIGameVisual
{
    public class AIGameVisual : IAIGameVisual, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Both event handlers that touch DisplayList or raise OnInference route through this
        /// dispatcher, so that work runs on the dispatcher's thread rather than the pipe
        /// callback's.
        /// </summary>
        Dispatcher _uiDispatcher;
        bool _isConnected;
        public Microsoft.Extensions.Logging.ILogger? Logger { get; set; }
        /// <summary>
        /// Changes come from the pipe connect and disconnect handlers without going through the
        /// dispatcher, so PropertyChanged for this property fires on the pipe callback's thread.
        /// </summary>
        public bool IsConnected { 
            get => _isConnected;
            set => SetValue(ref _isConnected, value);
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        public event EventHandler<OnInferenceArgs>? OnInference;

        public ObservableCollection<DisplayInfo> DisplayList { get; set; } = new ObservableCollection<DisplayInfo>();

        /// <summary>
        /// Created with the object and started in the constructor, so the server is already
        /// listening before any Init method launches the engine.
        /// </summary>
        private NamedPipeServer<string> _server = new NamedPipeServer<string>("AIGameVisualPipe");
        Process? _engineProcess;
        bool _isDisposed;
        bool _isDebug;
        bool _isSavePicture;

        public AIGameVisual(Dispatcher uiDispatcher, bool isDebug = false, bool isSavePicture = false)
        {
            Console.WriteLine("AIGameVisual created");

            _isDebug = isDebug;
            _isSavePicture = isSavePicture;
            _uiDispatcher = uiDispatcher;
            // Handlers are attached before Start so that an early connection or message is not
            // raised with no handler in place.
            _server.ClientConnected += Server_ClientConnected;
            _server.ClientDisconnected += Server_ClientDisconnected;
            _server.ClientMessage += Server_ClientMessage;
            _server.Start();
        }
        /// <summary>
        /// Each message is a serialized PipeMessage. For "go", Data is itself a JSON string that is
        /// deserialized a second time into ModelResult. Messages that deserialize to null, and
        /// unknown commands, are dropped silently.
        /// </summary>
        private void Server_ClientMessage(NamedPipeConnection<string, string> connection, string message)
        {
            var postMsg = JsonConvert.DeserializeObject<PipeMessage>(message);
            if (postMsg == null)
                return;
            switch (postMsg.Command)
            {
                case "go":
                    var result = JsonConvert.DeserializeObject<ModelResult>(postMsg.Data);
                    // Invoke is synchronous, so the pipe handler waits until every OnInference
                    // subscriber has returned.
                    _uiDispatcher.Invoke(() =>
                    {
                        OnInference?.Invoke(this, new OnInferenceArgs(result.TranslateToAIGameVisualResult()));
                    });
                    break;
                case "list":
                    var displayList = JsonConvert.DeserializeObject<List<DisplayInfo>>(postMsg.Data);
                    if (displayList != null)
                    {
                        // The whole list is replaced rather than merged, so observers see a reset
                        // followed by one add per item.
                        _uiDispatcher.Invoke(() =>
                        {
                            DisplayList.Clear();
                            foreach (var item in displayList)
                            {
                                DisplayList.Add(item);
                            }
                        });
                    }
                    break;
                case "error":
                    Logger?.LogError(postMsg.Data);
                    break;
                default:
                    break;
            }
        }
        private void Server_ClientConnected(NamedPipeConnection<string, string> connection)
        {
            IsConnected = true; 
            // Requesting the list on connect fills DisplayList without the caller having to call
            // UpdateDisplayList.
            _server.PushMessage(JsonConvert.SerializeObject(new PipeMessage { Command = "list" }));
        }
        private void Server_ClientDisconnected(NamedPipeConnection<string, string> connection)
        {
            IsConnected = false;
        }
        /// <summary>
        /// Returns at once; the engine's answer arrives later as a "list" message, which is handled
        /// in Server_ClientMessage.
        /// </summary>
        public void UpdateDisplayList()
        {
            _server.PushMessage(JsonConvert.SerializeObject(new PipeMessage { Command = "list" }));
        }
        /// <summary>
        /// Any running engine is killed first, so at most one is tracked. The path is relative, so
        /// it resolves against the process's current directory. For example, threads 4 with debug
        /// on and saving off gives the arguments "-config ModelConfig.cfg -i -log -threads 4 ". The
        /// method always returns true, and a failed start surfaces as an exception from Start.
        /// </summary>
        public bool Init(int threads)
        {
            if (_isDisposed)
                throw new ObjectDisposedException("AIGameVisual is disposed");
            if (_engineProcess != null)
            {
                _engineProcess.Kill();
                _engineProcess = null;
            }

            _engineProcess = new Process();
            _engineProcess.StartInfo.FileName = "AIEngine.exe";
            _engineProcess.StartInfo.WorkingDirectory = @".\AIEngine\";
            _engineProcess.StartInfo.Arguments = "-config ModelConfig.cfg -i ";
            _engineProcess.StartInfo.UseShellExecute = true;
            if (_isDebug)
            {
                _engineProcess.StartInfo.Arguments += "-log ";
            }
            if(_isSavePicture)
            {
                _engineProcess.StartInfo.Arguments += "-save ";
            }
            _engineProcess.StartInfo.Arguments += $"-threads {threads} ";
            _engineProcess.Start();
            return true;
        }
        /// <summary>
        /// Same launch as Init, but the engine folder is built under the machine-wide common
        /// application data folder, which also serves as the working directory.
        /// </summary>
        public bool InitFromProgramData(int threads)
        {
            if (_isDisposed)
                throw new ObjectDisposedException("AIGameVisual is disposed");
            if (_engineProcess != null)
            {
                _engineProcess.Kill();
                _engineProcess = null;
            }

            string programDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", "DisplayWidgetCenter", "AIEngine");
            string engineFilePath = Path.Combine(programDataFolder, "AIEngine.exe");
            _engineProcess = new Process();
            _engineProcess.StartInfo.FileName = engineFilePath;
            _engineProcess.StartInfo.WorkingDirectory = programDataFolder;
            _engineProcess.StartInfo.Arguments = "-config ModelConfig.cfg -i ";
            _engineProcess.StartInfo.UseShellExecute = true;
            if (_isDebug)
            {
                _engineProcess.StartInfo.Arguments += "-log ";
            }
            if (_isSavePicture)
            {
                _engineProcess.StartInfo.Arguments += "-save ";
            }
            _engineProcess.StartInfo.Arguments += $"-threads {threads} ";
            _engineProcess.Start();
            return true;
        }
        public bool InitFromProgramFile(int threads)
        {
            if (_isDisposed)
                throw new ObjectDisposedException("AIGameVisual is disposed");
            if (_engineProcess != null)
            {
                _engineProcess.Kill();
                _engineProcess = null;
            }

            // Engine installed under Program Files (x86), where AIEngineManager looks first.
            string programFileFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "BRIVERIA", "AIEngine");
            _engineProcess = new Process();
            _engineProcess.StartInfo.FileName = Path.Combine(programFileFolder, "AIEngine.exe");
            _engineProcess.StartInfo.WorkingDirectory = programFileFolder;
            // Builds the same flag string as the other Init methods in a single expression, in the
            // same order.
            _engineProcess.StartInfo.Arguments = "-config ModelConfig.cfg -i " + (_isDebug ? "-log " : "") + (_isSavePicture ? "-save " : "") + $"-threads {threads} ";
            _engineProcess.StartInfo.UseShellExecute = true;
            _engineProcess.Start();
            return true;
        }
        /// <summary>
        /// Repeated calls do nothing. Afterwards the Init methods throw ObjectDisposedException,
        /// while Execute and UpdateDisplayList do not check this flag.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
            {
                if (_engineProcess != null)
                {
                    _engineProcess.Kill();
                    _engineProcess = null;
                }
                _server.Stop();
                _isDisposed = true;
            }
        }
        /// <summary>
        /// A null current value always counts as a change. Otherwise the old and new values are
        /// compared with Equals, and PropertyChanged is raised under the caller's member name only
        /// when they differ.
        /// </summary>
        public void SetValue<T>(
            ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            if ( property!=null && property.Equals(value))
            {
                return;
            }
            property = value;
            OnPropertyChanged(propertyName);
        }
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The index is sent as a decimal string; the result comes back later as a "go" message and
        /// raises OnInference.
        /// </summary>
        public void Execute(int index)
        {
            // The index travels as a decimal string in Data, for example 2 becomes "2". Any
            // JSON-valid value is accepted, and no request id is attached.
            _server.PushMessage(JsonConvert.SerializeObject(new PipeMessage
            {
                Command = "go",
                Data = index.ToString()
            }));
        }
    }
}
