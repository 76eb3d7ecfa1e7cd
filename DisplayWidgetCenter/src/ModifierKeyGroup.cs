/*
 * Three settable flags for the Ctrl, Alt and Shift modifiers, each false until set.
 */
namespace DisplayWidgetCenter {
  public class ModifierKeyGroup {
    public bool Ctrl {
      get;set;
    }

    public bool Alt {
      get;set;
    }

    public bool Shift {
      get;set;
    }

    public ModifierKeyGroup() {
    }
  }
}
