namespace DisplayWidgetCenter
{
    /// <summary>
    /// Marks a settings view that keeps its own state while FeaturePage swaps views, so the host
    /// reuses the instance instead of building a new one.
    /// </summary>
    public interface IStatefulView
    {
    }
}
