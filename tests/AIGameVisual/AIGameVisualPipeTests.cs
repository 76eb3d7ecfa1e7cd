using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows.Threading;
using DisplayWidget.AIGameVisual;
using Newtonsoft.Json;
using Xunit;

namespace DisplayWidgetCenter.Tests.AIGameVisual
{
    // Server_ClientMessage calls Dispatcher.Invoke(Action), which Mono's WindowsBase lacks, so
    // under Mono no engine message can be handed to it (the method fails to compile); the test
    // covers what runs here: the pipe link, the "list" request, Execute and the "go" translation.
    public class AIGameVisualPipeTests
    {
        // The test plays the engine: it connects to the pipe, gets the "list" request, receives
        // Execute's command and disconnects.
        [Fact]
        public void EngineConnectsGetsListRequestAndExecuteCommand()
        {
            using (var visual = new DisplayWidget.AIGameVisual.AIGameVisual(Dispatcher.CurrentDispatcher))
            {
                var pipe = new NamedPipeClientStream(".", "AIGameVisualPipe", PipeDirection.InOut);
                pipe.Connect(5000);
                var fromServer = new BinaryReader(pipe);
                Assert.Equal("list", JsonConvert.DeserializeObject<PipeMessage>(fromServer.ReadString()).Command);
                Assert.True(visual.IsConnected);

                visual.Execute(2);
                var sent = JsonConvert.DeserializeObject<PipeMessage>(fromServer.ReadString());
                Assert.Equal(("go", "2"), (sent.Command, sent.Data));

                pipe.Dispose();
                Assert.True(SpinWait.SpinUntil(() => !visual.IsConnected, 5000));
            }
        }

        // The "go" data as the handler reads it, translated into the OnInference result.
        [Fact]
        public void GoResultTranslatesCombinedAndGameVisualModels()
        {
            var data = "{\"Result\":{\"CombinedModel\":{\"Outputs\":{\"Classifier\":1,\"Confidence\":0.9}},\"GameVisualModel\":{\"Outputs\":{\"FPS\":0.7,\"RPG\":0.2}}}}";
            var result = JsonConvert.DeserializeObject<ModelResult>(data).TranslateToAIGameVisualResult();
            Assert.Equal((1.0, 0.9), (result.IsGameMode, result.Confidence));
            Assert.Equal(new[] { "FPS", "RPG" }, result.ClassifierResult.ConvertAll(r => r.Mode));
            Assert.Empty(new ModelResult().TranslateToAIGameVisualResult().ClassifierResult);
        }
    }
}
