using System;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// One decoded dial report: KeyInfo names the key state BRIVERIADialHelper.SendKeyEvent picked
    /// (for example "fivewayKeyUpPressed" or "clockwiseKeyTriggered"), or is empty when none.
    /// </summary>
    public class DialKeyEventArgs : EventArgs
    {
        public string KeyInfo { get; set; } = string.Empty;
    }
}
