/*
 * Synchronously reports whether the R1 glasses are present.
 */
namespace DisplayWidgetCenter
{
    public interface IR1PresenceProbe
    {
        bool IsR1Present();
    }
}
