/*
 * UpdateSelectedView turns a name into a view object, first from a cache of stateful views and
 * otherwise through CreateView, and then publishes the result through two change-notifying
 * properties. A name that CreateView does not know is logged and leaves both properties as they
 * were.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using DisplayWidgetCenter.GameAssistSettings;
using DisplayWidgetCenter.SpatialScreenSettings;
using DisplayWidgetCenter.VirtualScreenSettings;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Chooses FeaturePage's view by name ("VirtualScreenSettings", "SpatialScreenSettings",
    /// "GameAssistSettings"). Views marked IStatefulView are built once and reused (with the
    /// current theme and language applied again); the others are built anew on every switch.
    /// </summary>
    public class DynamicContentPageViewModel : ObservableObject
    {
        private readonly DeviceContentSettings _settings;
        /// <summary>
        /// Ordinal keys, so a name must match case exactly. Only views that implement IStatefulView
        /// are stored, each under the name it was created with.
        /// </summary>
        private readonly Dictionary<string, object> _statefulViews = new Dictionary<string, object>(StringComparer.Ordinal);
        private object _currentView;
        private string _selectedViewName;

        public DynamicContentPageViewModel(DeviceContentSettings settings, string initialViewName)
        {
            _settings = settings;
            UpdateSelectedView(initialViewName);
        }

        public object CurrentView
        {
            get => _currentView;
            // SetProperty raises PropertyChanged only when the value differs, so reselecting the
            // cached view already shown does not notify again.
            private set => SetProperty(ref _currentView, value);
        }

        public string SelectedViewName
        {
            get => _selectedViewName;
            private set => SetProperty(ref _selectedViewName, value);
        }

        public void UpdateSelectedView(string viewName)
        {
            // Dictionary keys cannot be null, so a null name is looked up as an empty string,
            // which never matches. CreateView then returns null for it, and the call ends at the
            // warning with nothing changed. An unknown initial name in the constructor leaves both
            // properties null.
            if (_statefulViews.TryGetValue(viewName ?? string.Empty, out var view))
            {
                (view as BaseUserControl)?.ApplyDeviceContentSettings(_settings);
            }
            else
            {
                view = CreateView(viewName);
                if (view == null)
                {
                    Log.Warning("[DynamicContentPageViewModel::UpdateSelectedView] Unknown view: " + viewName);
                    return;
                }

                if (view is IStatefulView)
                {
                    // Stored only after creation succeeds, so later calls with this name reuse
                    // this same instance.
                    _statefulViews[viewName] = view;
                }
            }

            // The name is published before the view, so a handler of SelectedViewName still sees
            // the previous CurrentView.
            SelectedViewName = viewName;
            CurrentView = view;
        }

        private object CreateView(string viewName)
        {
            switch (viewName)
            {
                case "VirtualScreenSettings":
                    return new VirtualScreenSettingsContent(_settings);
                case "SpatialScreenSettings":
                    return new SpatialScreenSettingsContent(_settings);
                case "GameAssistSettings":
                    return new GameAssistSettingsContent();
                default:
                    return null;
            }
        }
    }
}
