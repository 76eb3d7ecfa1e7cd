using System;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Raised by BRIVERIADialHelper.IsConnected when the dial's connection changes; NewValue is the
    /// new state (true once the dial is opened, false once it is closed).
    /// </summary>
    public class HIDConnectEventArgs : EventArgs
    {
        public HIDConnectEventArgs(bool newValue)
        {
            NewValue = newValue;
        }

        public bool NewValue { get; }
    }
}
