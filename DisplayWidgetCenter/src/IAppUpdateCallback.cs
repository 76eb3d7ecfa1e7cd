/*
 * Lets update code set a progress bar's maximum (as a double) and its current value (as a long).
 */
namespace DisplayWidgetCenter
{
    public interface IAppUpdateCallback
    {
        void SyncProgressBarMaxValue(double value);
        void UpdateProgressBarUI(long progressBarValue);
    }
}
