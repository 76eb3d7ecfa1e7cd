/*
 * Holds two assembly-wide mutable strings, both empty until some code assigns them.
 */
namespace DisplayWidgetCenter {
  internal static class CloudEventName {
    public static string CloudEventModelName = "";

    public static string CloudEventSeries = "";
  }
}
