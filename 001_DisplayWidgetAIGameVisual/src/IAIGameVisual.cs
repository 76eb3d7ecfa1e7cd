using Microsoft.Extensions.Logging;
using System;

namespace DisplayWidget.AIGameVisual;

public interface IAIGameVisual : IDisposable
{
    ILogger Logger { get; set; }

    bool IsConnected { get; set; }

    event EventHandler<OnInflurenceArgs> OnInflurence;

    bool Init(int threads);

    bool InitFromProgramData(int threads);

    void Execute(int index);

}
