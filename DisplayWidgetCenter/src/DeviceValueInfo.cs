namespace DisplayWidgetCenter
{
    /// <summary>
    /// One VCP reading from the glasses: the current value and the maximum the device reports.
    /// Both are kept as the boxed value the protocol read (uint over DDC, int over the SDK), and
    /// callers convert them.
    /// </summary>
    public class DeviceValueInfo
    {
        public DeviceValueInfo(object currentValue, object maxValue)
        {
            CurrentValue = currentValue;
            MaxValue = maxValue;
        }

        public object CurrentValue { get; }

        public object MaxValue { get; }
    }
}
