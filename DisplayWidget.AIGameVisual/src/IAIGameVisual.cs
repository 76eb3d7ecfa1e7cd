/*
 * Declares a disposable contract that is set up with a thread count, run by index, and raises
 * inference events.
 */
using Microsoft.Extensions.Logging;
using System;

namespace DisplayWidget.AIGameVisual;

public interface IAIGameVisual : IDisposable
{
    ILogger Logger { get; set; }

    /// <summary>
    /// The setter is public, so callers as well as implementations can change this flag.
    /// </summary>
    bool IsConnected { get; set; }

    event EventHandler<OnInferenceArgs> OnInference;

    bool Init(int threads);

    bool InitFromProgramData(int threads);

    void Execute(int index);

}
