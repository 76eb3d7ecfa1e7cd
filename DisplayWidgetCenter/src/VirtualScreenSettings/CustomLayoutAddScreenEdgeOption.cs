/*
 * Reports whether one side of one screen can still take a new screen or widget. It asks the owning
 * view model on every read, so the answer follows the current layout. When the layout changes, the
 * owner calls NotifyLayoutStateChanged so that bindings read IsAvailable again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    // Provider for one edge of one screen.
    public sealed class CustomLayoutAddScreenEdgeOption : ObservableObject
    {
        private readonly VirtualScreenSettingsViewModel _owner;

        internal CustomLayoutAddScreenEdgeOption(
            VirtualScreenSettingsViewModel owner,
            string mode,
            CustomLayoutScreenItem host,
            CustomLayoutSide side)
        {
            // The owner is required because IsAvailable queries it on every read.
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            Mode = mode;
            Host = host;
            Side = side;
        }

        public string Mode { get; }
        internal CustomLayoutScreenItem Host { get; }
        internal CustomLayoutSide Side { get; }

        // A screen edge can offer either a supported display ratio or a widget.
        public bool IsAvailable => _owner.CanAddCustomScreen(Mode, Host, Side)
            || _owner.CanAddCustomWidget(Mode, Host, Side);

        internal void NotifyLayoutStateChanged()
        {
            OnPropertyChanged(nameof(IsAvailable));
        }
    }
}
