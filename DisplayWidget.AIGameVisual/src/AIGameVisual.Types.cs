/*
 * Plain data types carry AI engine inference output to the game-visual code. A ModelResult holds
 * per-model output dictionaries keyed by model name, and TranslateToAIGameVisualResult flattens
 * them into an AIGameVisualResult, which OnInferenceArgs wraps for event delivery; PipeMessage
 * pairs a command with a data string.
 */
using System;
using System.Collections.Generic;

namespace DisplayWidget.AIGameVisual;

public class AIGameVisualResult
{
    public double Confidence { get; set; }
    
    public double IsGameMode { get; set; }

    public List<ImageClassifierResult> ClassifierResult { get; set; } = new List<ImageClassifierResult>();
}

public class DisplayInfo
{
    public string Name { get; set; }

    public int Index { get; set; }
}

public class ImageClassifierResult
{
    public string Mode { get; set; } = string.Empty;

    public double Score { get; set; }
}

public class ModelResult
{
    /// <summary>
    /// Missing models are skipped, leaving zero scores and an empty list, but when CombinedModel is
    /// present its Outputs must hold both Classifier and Confidence keys or the dictionary indexer
    /// throws.
    /// </summary>
    public AIGameVisualResult TranslateToAIGameVisualResult()
    {
        AIGameVisualResult result = new AIGameVisualResult();
        if (Result.ContainsKey("CombinedModel"))
        {
            result.IsGameMode = Result["CombinedModel"].Outputs["Classifier"];
            result.Confidence = Result["CombinedModel"].Outputs["Confidence"];
        }

        if (Result.ContainsKey("GameVisualModel"))
        {
            // Each GameVisualModel output becomes one entry, with the key as Mode and the value as
            // Score, in the dictionary's enumeration order.
            foreach (var output in Result["GameVisualModel"].Outputs)
            {
                ImageClassifierResult imageClassifierResult = new ImageClassifierResult();
                imageClassifierResult.Mode = output.Key;
                imageClassifierResult.Score = output.Value;
                result.ClassifierResult.Add(imageClassifierResult);
            }
        }

        return result;
    }
    public string ModelName { get; set; } = string.Empty;

    public string ModelDescription { get; set; } = string.Empty;

    public Dictionary<string, AIResult> Result { get; set; } = new Dictionary<string, AIResult>();
}

public class AIResult
{
    public string Description { get; set; } = string.Empty;

    public Dictionary<string, double> Outputs { get; set; } = new Dictionary<string, double>();
}

public class OnInferenceArgs : EventArgs
{
    public AIGameVisualResult Result;

    public OnInferenceArgs(AIGameVisualResult result)
    {
        Result = result;
    }
}

public class PipeMessage
{
    public string Command { get; set; } = string.Empty;

    public string Data { get; set; } = string.Empty;

}
