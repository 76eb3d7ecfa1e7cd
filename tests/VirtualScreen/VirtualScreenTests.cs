// Virtual screen, run without the VirtualScreen program: VirtualPeer stands in for it on
// "VirtualScreenPipe". Message-mode pipes don't run under Mono, so the peer is the service's pipe
// server (set in its _pipeServer field) and feeds its replies to the service's own message handler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DisplayIpc;
using DisplayWidgetCenter.VirtualScreenSettings;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DisplayWidgetCenter.Tests.VirtualScreen
{
    [CollectionDefinition(nameof(VirtualScreenTests), DisableParallelization = true)]
    public class VirtualScreenTestsCollection { }

    [Collection(nameof(VirtualScreenTests))]
    public class VirtualScreenTests : IDisposable
    {
        /// <summary>
        /// Plain stand-in for VirtualScreen.exe: registers as "AirVision", records the commands it
        /// gets and, when Answer is set, answers ApplyModeProfile with the request's RequestId.
        /// </summary>
        private sealed class VirtualPeer : IRoutedPipeServer
        {
            /// <summary>
            /// Fixed for this peer's lifetime; Deliver passes it as the sending connection, and the
            /// service later gives it back as the expected connection id, so a new VirtualPeer
            /// looks like a new program instance.
            /// </summary>
            public readonly string ConnectionId = Guid.NewGuid().ToString();
            /// <summary>
            /// Every command the service sends is appended here under a lock, because replies and
            /// sends can run on thread-pool threads at the same time.
            /// </summary>
            public readonly List<AirVisionCommand> Commands = new List<AirVisionCommand>();
            /// <summary>
            /// When false, ApplyModeProfile is recorded but never answered, which the test of an
            /// apply reply that never comes relies on.
            /// </summary>
            public bool Answer = true;
            public string ServerId => "DWC";
            /// <summary>
            /// Only the id "AirVision" resolves to a connection; any other client id gets null, as
            /// if that client never connected.
            /// </summary>
            public string GetClientConnectionId(string clientId) => clientId == "AirVision" ? ConnectionId : null;
            public Task<bool> SendMessageAsync(IPCMessage message) => Receive(message);
            public Task<bool> SendMessageToClientAsync(IPCMessage message, string targetClientId) => Receive(message);
            /// <summary>
            /// Refuses delivery when the service targets a connection id other than this peer's, so
            /// a send aimed at a retired connection reports false instead of reaching the new one.
            /// </summary>
            public Task<bool> SendMessageToClientAsync(IPCMessage message, string targetClientId, string expectedConnectionId) =>
                expectedConnectionId == ConnectionId ? Receive(message) : Task.FromResult(false);
            public void Start() { }
            public void Stop() { }
            /// <summary>
            /// The service's handlers are never attached; messages reach the service only through
            /// Deliver.
            /// </summary>
            public event EventHandler<MessageReceivedEventArgs<IPCMessage>> MessageReceivedEvent { add { } remove { } }
            public event EventHandler<ClientConnectedEventArgs> ClientConnectedEvent { add { } remove { } }
            public event EventHandler<ClientDisconnectedEventArgs> ClientDisconnectedEvent { add { } remove { } }

            /// <summary>
            /// All three send methods end here, so any content that isn't an AirVisionCommand makes
            /// the cast throw instead of being recorded.
            /// </summary>
            private Task<bool> Receive(IPCMessage message)
            {
                var command = (AirVisionCommand)message.Content;
                lock (Commands) Commands.Add(command);
                // The reply copies the request's RequestId, for example the id the apply
                // generated, so the service can pair it with the waiting apply; other methods get
                // no reply.
                if (Answer && command.Method == "ApplyModeProfile")
                {
                    var reply = new JObject
                    {
                        ["RequestId"] = JObject.Parse(command.Param)["RequestId"],
                        ["Result"] = new JObject { ["Succeeded"] = true, ["Wallpaper"] = true, ["CursorFollow"] = true, ["EdgeCrossing"] = true, ["LowPowerMode"] = true }
                    };
                    // The reply goes out on the thread pool rather than inside the send call, so
                    // Receive can report success to the sender first, as a separate program's
                    // reply would arrive later.
                    _ = Task.Run(() => Deliver(new AirVisionCommand { Method = "ApplyModeProfile", Param = reply.ToString() }));
                }
                return Task.FromResult(true);
            }

            /// <summary>
            /// Calls the service's non-public HandleMessageAsync through reflection; EventMessage
            /// content is tagged as an Event and all else as an AirVisionCommand, always sent from
            /// "AirVision" to "DWC".
            /// </summary>
            public Task Deliver(BaseMessage content) =>
                (Task)typeof(VirtualScreenIpcService).GetMethod("HandleMessageAsync", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Service, new object[] { new IPCMessage { MessageType = content is EventMessage ? MessageType.Event : MessageType.AirVisionCommand, Sender = "AirVision", Receiver = "DWC", Content = content }, ConnectionId });

            /// <summary>
            /// A RegisterClient event with ClientId "AirVision" on this peer's connection is what
            /// makes the route ready in the route test below.
            /// </summary>
            public Task Register() => Deliver(new EventMessage { EventName = EventName.RegisterClient, EventData = "{\"ClientId\":\"AirVision\"}" });

            /// <summary>
            /// Throws if the method was never sent, so a missing command fails the test at this
            /// call.
            /// </summary>
            public AirVisionCommand Last(string method) { lock (Commands) return Commands.Last(c => c.Method == method); }
        }

        /// <summary>
        /// One instance shared by every test, which is why the collection above turns off parallel
        /// runs.
        /// </summary>
        private static VirtualScreenIpcService Service => VirtualScreenIpcService.Instance;
        /// <summary>
        /// A fresh folder per test instance, so settings and wallpaper files never carry over
        /// between tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vscreen-tests-" + Guid.NewGuid().ToString("N"));
        private readonly VirtualPeer _peer = new VirtualPeer();

        public VirtualScreenTests()
        {
            Directory.CreateDirectory(_folder);
            // Each test swaps the service's pipe server for its own peer, so commands recorded by
            // one test never show up in another.
            typeof(VirtualScreenIpcService).GetField("_pipeServer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Service, _peer);
        }

        /// <summary>
        /// Deletes the whole folder with its contents; registry values are removed by their own
        /// test.
        /// </summary>
        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Every call builds a new repository on the same UserSettings.json, so a value saved
        /// through one instance and loaded through another has passed through the file.
        /// </summary>
        private ModeProfileRepository Repository(WallpaperLibrary library = null) =>
            new ModeProfileRepository(new PhysicalModeProfileStorage(Path.Combine(_folder, "UserSettings.json")), null, library);

        /// <summary>
        /// Activates a mode through a new coordinator and checks that it succeeded and became the
        /// applied mode; the default layout has an empty Displays list.
        /// </summary>
        private static async Task<ModeRuntimeCoordinator> Activate(ModeProfileMode mode, ModeProfileSnapshot profile, string layout = "{\"Displays\":[]}")
        {
            var coordinator = new ModeRuntimeCoordinator(new VirtualScreenRuntimeCommands());
            // The peer answers ApplyModeProfile only after Register, so callers must register
            // first or the activation waits.
            var activation = coordinator.ActivateDifferentModeAsync(new ModeActivationRequest(mode, layout, profile));
            // A reply that isn't matched to its request would leave this waiting.
            Assert.Same(activation, await Task.WhenAny(activation, Task.Delay(10000)));
            // Result is read only after WhenAny has shown the activation finished, so this never
            // blocks.
            Assert.True(activation.Result.Succeeded);
            Assert.Equal(mode.ToString(), coordinator.CurrentAppliedMode.ToString());
            return coordinator;
        }

        [Fact]
        public async Task CustomLayoutScreensOnEachSideAndTheSetLayoutCommand()
        {
            var anchor = CustomLayoutGeometry.CreateAnchorRect(16, 9);
            var placed = new List<CustomLayoutRect>();
            foreach (var side in CustomLayoutGeometry.AllSides)
            {
                // Each side is placed against the 16x9 anchor while avoiding the screens already
                // in placed.
                Assert.True(CustomLayoutGeometry.TryFindSidePlacement(anchor, side, 16, 9, anchor, placed, out var center));
                placed.Add(CustomLayoutRect.FromCenter(center.X, center.Y, 16, 9));
            }
            // Up, Down, Left, Right: half a unit from the anchor's edge, centred on it.
            Assert.Equal(new[] { 67d, 67d, 50.5, 83.5 }, placed.Select(r => r.CenterX));
            // Worked example: the up screen's centre Y is 27.5 - 9 - 0.5 = 18 and the down one is
            // 27.5 + 9 + 0.5 = 37; left and right X are 67 ∓ 16 ∓ 0.5.
            Assert.Equal(new[] { 18d, 37d, 27.5, 27.5 }, placed.Select(r => r.CenterY));
            Assert.True(CustomLayoutGeometry.IsLayoutValid(anchor, placed));
            // Past the right screen the 80-wide grid ends.
            Assert.False(CustomLayoutGeometry.TryFindSidePlacement(placed[3], CustomLayoutSide.Right, 16, 9, anchor, placed, out _));

            await _peer.Register();
            // Nothing was saved before this, so the profile is loaded while UserSettings.json does
            // not exist yet.
            var coordinator = await Activate(ModeProfileMode.Custom1, Repository().LoadProfileForActivation(ModeProfileMode.Custom1));
            // Applying for the applied mode sends both the layout JSON and the widget placement,
            // and the two checks below read each of them.
            Assert.True((await coordinator.ApplyLayoutForAppliedModeAsync(ModeProfileMode.Custom1, "{\"Displays\":[1]}", new PerformanceWidgetPlacement(0.25, 0.75))).Succeeded);
            Assert.Equal("{\"Displays\":[1]}", _peer.Last("SetLayout").Param);
            Assert.Equal(0.25, (double)JObject.Parse(_peer.Last("SetWidgetPlacement").Param)["X"]);
            // Another mode's layout is not sent.
            Assert.False((await coordinator.ApplyLayoutForAppliedModeAsync(ModeProfileMode.Work, "{\"Displays\":[2]}", null)).Succeeded);
        }

        [Fact]
        public async Task ModeProfileIsSavedLoadedAndAppliedByRequestId()
        {
            // Wallpaper and advanced settings are saved through separate repository instances, so
            // the second save must keep the first save's wallpaper in the file.
            Repository().SaveAdvanced(ModeProfileMode.Game, true, false, true);
            Repository().SaveWallpaper(ModeProfileMode.Game, ModeProfileWallpaperSource.Preset, "Aurora.png");
            var profile = Repository().LoadProfileForActivation(ModeProfileMode.Game);
            Assert.Equal("Aurora.png", profile.Wallpaper.Selection);
            Assert.True(profile.Advanced.LowPowerEnabled && !profile.Advanced.MouseMovementEffectEnabled);

            await _peer.Register();
            var coordinator = await Activate(ModeProfileMode.Game, profile);
            var sent = JObject.Parse(_peer.Last("ApplyModeProfile").Param);
            Assert.Equal("Aurora.png", (string)sent["WallpaperFileName"]);
            // The three saved flags reach the peer as CursorFollow, EdgeCrossing and LowPowerMode
            // in this order.
            Assert.Equal(new[] { true, false, true }, new[] { (bool)sent["CursorFollow"], (bool)sent["EdgeCrossing"], (bool)sent["LowPowerMode"] });
            Assert.Equal(ModeProfileWallpaperSource.Preset, coordinator.Snapshot.WallpaperSource);
        }

        /// <summary>The settings file, which another program may hold for a moment so that reading it fails.</summary>
        private sealed class BusyStorage : IModeProfileStorage
        {
            /// <summary>
            /// Writes and existence checks always go to the real file; only reads can be made to
            /// fail.
            /// </summary>
            private readonly PhysicalModeProfileStorage _file;
            public bool Busy;
            public BusyStorage(string path) { _file = new PhysicalModeProfileStorage(path); }
            public bool Exists() => _file.Exists();
            /// <summary>
            /// While Busy is set every read throws IOException, as a file locked by another program
            /// would.
            /// </summary>
            public string ReadAllText() => Busy ? throw new IOException("The file is in use by another process.") : _file.ReadAllText();
            public void WriteAtomically(string content) => _file.WriteAtomically(content);
        }

        [Fact]
        public void SavedModeProfilesOutliveAReadThatFailsForTheMoment()
        {
            var storage = new BusyStorage(Path.Combine(_folder, "UserSettings.json"));
            // Built straight on the storage, so the failing reads reach the repository's own
            // loading code.
            var repository = new ModeProfileRepository(storage);
            repository.SaveWallpaper(ModeProfileMode.Game, ModeProfileWallpaperSource.Preset, "Aurora.png");
            repository.SaveAdvanced(ModeProfileMode.Game, true, false, true);

            // A failed read is not a malformed file: it is reported, and nothing is replaced with defaults.
            storage.Busy = true;
            Assert.Throws<IOException>(() => repository.LoadWallpaper(ModeProfileMode.Game));
            Assert.Throws<IOException>(() => repository.LoadAdvanced(ModeProfileMode.Game));
            storage.Busy = false;

            // The file still holds both saves after the failed reads, so loading again gives back
            // the saved wallpaper and flags.
            var profile = repository.LoadProfileForActivation(ModeProfileMode.Game);
            Assert.Equal("Aurora.png", profile.Wallpaper.Selection);
            Assert.True(profile.Advanced.LowPowerEnabled && !profile.Advanced.MouseMovementEffectEnabled);
        }

        [Fact]
        public async Task ApplyReplyThatNeverComesWaitsUntilTheRouteEnds()
        {
            // The peer records the apply but never answers, so only a mismatched reply or the
            // route's end can touch it.
            _peer.Answer = false;
            await _peer.Register();
            // The RequestId that the peer would echo comes from this call, not from the test.
            var apply = new VirtualScreenRuntimeCommands().ApplyModeProfileAsync(new ApplyModeProfileCommand { CursorFollow = true });
            // No timeout of its own: a reply for another request leaves it waiting.
            await _peer.Deliver(new AirVisionCommand { Method = "ApplyModeProfile", Param = "{\"RequestId\":\"other\",\"Result\":{\"Succeeded\":true}}" });
            // 300 ms without completing shows that the reply for "other" was not paired with this
            // request.
            Assert.False(await Task.WhenAny(apply, Task.Delay(300)) == apply);

            Service.InvalidateVirtualScreenRoute("test: VirtualScreen gone");
            // Ending the route fails the waiting apply with InvalidOperationException instead of
            // leaving it pending.
            await Assert.ThrowsAsync<InvalidOperationException>(() => apply);
        }

        [Fact]
        public async Task CustomWallpaperIsImportedPreviewedSetAndDeleted()
        {
            var library = new WallpaperLibrary(Path.Combine(_folder, "WallpaperLibrary"));
            var image = Path.Combine(_folder, "beach.png");
            // The three bytes are not a real image; Import accepts them here, and importing the
            // same file twice adds a second copy.
            File.WriteAllBytes(image, new byte[] { 1, 2, 3 });
            var asset = library.Import(image);
            // The second import keeps the first file and gets the name "beach (2).png".
            Assert.Equal("beach (2).png", library.Import(image).FileName);
            Assert.Equal(asset.FullPath, library.Resolve("beach.png"));

            var repository = Repository(library);
            repository.SaveWallpaper(ModeProfileMode.Work, ModeProfileWallpaperSource.Custom, asset.FileName);
            // A Custom source whose file the library can't resolve makes SaveWallpaper throw
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => repository.SaveWallpaper(ModeProfileMode.Game, ModeProfileWallpaperSource.Custom, "missing.png"));

            await _peer.Register();
            // The preview is sent to the peer as its own PreviewWallpaper command, apart from any
            // activation.
            await new VirtualScreenRuntimeCommands().PreviewWallpaperAsync("CustomSkybox", asset.FileName);
            Assert.Contains(asset.FileName, _peer.Last("PreviewWallpaper").Param);
            await Activate(ModeProfileMode.Work, repository.LoadProfileForActivation(ModeProfileMode.Work));
            Assert.Equal(asset.FileName, (string)JObject.Parse(_peer.Last("ApplyModeProfile").Param)["WallpaperFileName"]);

            // Deleting the asset turns the profiles that used it Off.
            library.Delete(asset.FileName, repository);
            // Delete is given the repository so it can reset the Work profile that pointed at the
            // deleted file.
            Assert.Equal(ModeProfileWallpaperSource.Off, repository.LoadWallpaper(ModeProfileMode.Work).Source);
            // Only "beach (2).png" is left in the library.
            Assert.Single(library.List());
        }

        [Fact]
        public void GpuPreferenceIsWrittenBesideOtherSettings()
        {
            // The value name is the executable's full path in the user's DirectX GPU preferences
            // key.
            const string path = @"Software\Microsoft\DirectX\UserGpuPreferences";
            var exe = Path.Combine(_folder, "VirtualScreen.exe");
            using (var key = Registry.CurrentUser.CreateSubKey(path))
                key.SetValue(exe, "SwapEffectUpgradeEnable=1;GpuPreference=1;");
            try
            {
                // The starting value holds GpuPreference=1 next to another setting; the check
                // below shows only GpuPreference changes, to 2, and the other setting is kept.
                var result = VirtualScreenGpuPreferenceManager.EnsurePreference(exe, VirtualScreenGpuResolverClient.HighPerformanceGpuPreference);
                Assert.True(result.Success && result.Changed);
                using (var key = Registry.CurrentUser.OpenSubKey(path))
                    Assert.Equal("SwapEffectUpgradeEnable=1;GpuPreference=2;", key.GetValue(exe));
                // Asking again for 2 finds the value already set and reports no change.
                Assert.False(VirtualScreenGpuPreferenceManager.EnsurePreference(exe, 2).Changed);
                // A bare file name with no folder is refused with Success false.
                Assert.False(VirtualScreenGpuPreferenceManager.EnsurePreference("VirtualScreen.exe", 2).Success);
            }
            finally
            {
                // Runs even when an assert fails; passing false to DeleteValue means a missing
                // value doesn't throw.
                using (var key = Registry.CurrentUser.CreateSubKey(path))
                    key.DeleteValue(exe, false);
            }
        }

        [Fact]
        public async Task RouteIsReadyOnRegistrationAndEndsOnStopOrLostConnection()
        {
            await _peer.Register();
            // Registration has already made the route ready, so this wait finishes at once with
            // the default cancellation token.
            var route = await Service.CaptureVirtualScreenRouteWait().WaitAsync(default);
            Assert.True(route.IsReady && Service.IsVirtualScreenRouteCurrent(route.RouteGeneration));

            // A disconnect from another connection is stale and changes nothing.
            Service.NotifyVirtualScreenClientDisconnected("AirVision", "some-old-connection");
            // The route's generation is still current after the stale disconnect.
            Assert.True(Service.IsVirtualScreenRouteCurrent(route.RouteGeneration));

            var closed = 0;
            Action onClosed = () => closed++;
            Service.VirtualScreenClosed += onClosed;
            try
            {
                // Device loss: the registered connection drops.
                Service.NotifyVirtualScreenClientDisconnected("AirVision", _peer.ConnectionId);
                // The disconnect ends the route: its generation is no longer current, its reset
                // token is cancelled and VirtualScreenClosed fires exactly once.
                Assert.False(Service.IsVirtualScreenRouteCurrent(route.RouteGeneration));
                Assert.True(route.RouteResetToken.IsCancellationRequested);
                Assert.Equal(1, closed);

                // Start again: the retired connection can't make the route ready; a new instance can.
                var wait = Service.CaptureVirtualScreenRouteWait().WaitAsync(default);
                // The old peer registers again on its retired connection id, which must leave the
                // wait unfinished.
                await _peer.Register();
                Assert.False(wait.IsCompleted);
                var next = new VirtualPeer();
                // A new peer has a new ConnectionId, so the service sees a new instance.
                typeof(VirtualScreenIpcService).GetField("_pipeServer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Service, next);
                await next.Register();
                var restarted = await wait;
                Assert.True(restarted.IsReady);
                // The generation goes up by exactly one; the failed re-registration on the retired
                // connection did not count as a new route.
                Assert.Equal(route.RouteGeneration + 1, restarted.RouteGeneration);

                // Stop: invalidating the route (as closing VirtualScreen does) ends it again.
                Service.InvalidateVirtualScreenRoute("test: stop");
                // Invalidating the route ends the current generation, just as the disconnect did.
                Assert.False(Service.IsVirtualScreenRouteCurrent(restarted.RouteGeneration));
            }
            finally
            {
                // Unsubscribes from the shared service so later tests don't change this test's
                // counter.
                Service.VirtualScreenClosed -= onClosed;
            }
        }
    }
}
