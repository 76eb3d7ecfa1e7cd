/*
 * Holds part of the MultiScreen page: a fixed lookup from numeric input-source codes to readable
 * names, a nested view model that exposes twenty-five image slots for data binding, and a delegate
 * shape for reading a current and maximum value from a monitor handle. The view model keeps each
 * image in a private field and raises PropertyChanged with that property's name on every set, so a
 * bound view refreshes only the slot that was assigned. The lookup table is static, so every
 * instance of the page shares the one dictionary, which is initialized once for the type.
 */
using DisplayWidgetCenter.AuthClient;
using DisplayWidgetCenter.Common;
using DisplayWidgetCenter.Core;
using DisplayWidgetCenter.View.PartialWindow;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using static DisplayWidgetCenter.Message;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiScreen.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MultiScreen : BasePage
    {
        #region Combobox Item
        /// <summary>
        /// Keys run from 0x01 to 0x1F but skip 0x19, giving 30 entries. A code of 0x19, 0x00 or
        /// anything above 0x1F finds no name: the indexer throws KeyNotFoundException and
        /// TryGetValue returns false, so code that reads codes from a device needs TryGetValue or a
        /// fallback name. For example, 0x11 (17) maps to "HDMI 1", while 0x19 (25) has no entry.
        /// The readonly modifier only stops the field from being reassigned; the dictionary itself
        /// could still be changed.
        /// </summary>
        private static readonly Dictionary<uint, string> InputSourceNames = new Dictionary<uint, string>
        {
            { 0x01, "VGA 1" },
            { 0x02, "VGA 2" },
            { 0x03, "DVI 1" },
            { 0x04, "DVI 2" },
            { 0x05, "Composite 1" },
            { 0x06, "Composite 2" },
            { 0x07, "S-video 1" },
            { 0x08, "S-video 2" },
            { 0x09, "Tuner 1" },
            { 0x0A, "Tuner 2" },
            { 0x0B, "Tuner 3" },
            { 0x0C, "Component 1" },
            { 0x0D, "Component 2" },
            { 0x0E, "Component 3" },
            { 0x0F, "DisplayPort 1" },
            { 0x10, "DisplayPort 2" },
            { 0x11, "HDMI 1" },
            { 0x12, "HDMI 2" },
            { 0x13, "HDMI 3" },
            { 0x14, "HDMI 4" },
            { 0x15, "Thunderbolt 1" },
            { 0x16, "Thunderbolt 2" },
            { 0x17, "Thunderbolt 3" },
            { 0x18, "Thunderbolt 4" },
            { 0x1A, "USB Type-C 1" },
            { 0x1B, "USB Type-C 2" },
            { 0x1C, "USB Type-C 3" },
            { 0x1D, "USB Type-C 4" },
            { 0x1E, "SDI 1" },
            { 0x1F, "SDI 2" },
        };

        /// <summary>
        /// Binding source for the page's images. A view binds to ImageSource1 through
        /// ImageSource25, and each slot is independent. A slot stays null until it is set, so a
        /// bound Image shows nothing until then.
        /// </summary>
        public class MainViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Stays null until a handler subscribes. WPF data binding attaches its own handler
            /// here when this object is used as a binding source.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// CallerMemberName fills the name only when the argument is left out. Every setter
            /// here passes nameof explicitly, so the raised name is correct no matter where the
            /// call comes from. The method is virtual, so a derived model can intercept
            /// notifications.
            /// </summary>
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                // The null-conditional invoke reads the delegate once. Raising with no subscribers
                // therefore does nothing instead of throwing.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Backing field for slot 1. The same field-plus-property pair repeats for all 25
            /// slots, so a new slot needs both parts, with the nameof argument matching the
            /// property name that bindings use.
            /// </summary>
            private System.Windows.Media.ImageSource _imageSource1;
            /// <summary>
            /// XAML binds to this by its name as a string path. Renaming the property compiles fine
            /// but leaves those bindings pointing at nothing.
            /// </summary>
            public System.Windows.Media.ImageSource ImageSource1
            {
                get { return _imageSource1; }
                set
                {
                    // The setter stores and notifies without comparing. Assigning the same
                    // ImageSource again still raises PropertyChanged and makes bound controls
                    // re-read it.
                    _imageSource1 = value;
                    // nameof keeps the notified name tied to this property. A mismatched name
                    // would leave the bound view showing the old image.
                    OnPropertyChanged(nameof(ImageSource1));
                }
            }

            private System.Windows.Media.ImageSource _imageSource2;
            public System.Windows.Media.ImageSource ImageSource2
            {
                get { return _imageSource2; }
                set
                {
                    _imageSource2 = value;
                    OnPropertyChanged(nameof(ImageSource2));
                }
            }

            private System.Windows.Media.ImageSource _imageSource3;
            public System.Windows.Media.ImageSource ImageSource3
            {
                get { return _imageSource3; }
                set
                {
                    _imageSource3 = value;
                    OnPropertyChanged(nameof(ImageSource3));
                }
            }

            private System.Windows.Media.ImageSource _imageSource4;
            public System.Windows.Media.ImageSource ImageSource4
            {
                get { return _imageSource4; }
                set
                {
                    _imageSource4 = value;
                    OnPropertyChanged(nameof(ImageSource4));
                }
            }

            private System.Windows.Media.ImageSource _imageSource5;
            public System.Windows.Media.ImageSource ImageSource5
            {
                get { return _imageSource5; }
                set
                {
                    _imageSource5 = value;
                    OnPropertyChanged(nameof(ImageSource5));
                }
            }

            private System.Windows.Media.ImageSource _imageSource6;
            public System.Windows.Media.ImageSource ImageSource6
            {
                get { return _imageSource6; }
                set
                {
                    _imageSource6 = value;
                    OnPropertyChanged(nameof(ImageSource6));
                }
            }

            private System.Windows.Media.ImageSource _imageSource7;
            public System.Windows.Media.ImageSource ImageSource7
            {
                get { return _imageSource7; }
                set
                {
                    _imageSource7 = value;
                    OnPropertyChanged(nameof(ImageSource7));
                }
            }

            private System.Windows.Media.ImageSource _imageSource8;
            public System.Windows.Media.ImageSource ImageSource8
            {
                get { return _imageSource8; }
                set
                {
                    _imageSource8 = value;
                    OnPropertyChanged(nameof(ImageSource8));
                }
            }

            private System.Windows.Media.ImageSource _imageSource9;
            public System.Windows.Media.ImageSource ImageSource9
            {
                get { return _imageSource9; }
                set
                {
                    _imageSource9 = value;
                    OnPropertyChanged(nameof(ImageSource9));
                }
            }

            private System.Windows.Media.ImageSource _imageSource10;
            public System.Windows.Media.ImageSource ImageSource10
            {
                get { return _imageSource10; }
                set
                {
                    _imageSource10 = value;
                    OnPropertyChanged(nameof(ImageSource10));
                }
            }
            private System.Windows.Media.ImageSource _imageSource11;
            public System.Windows.Media.ImageSource ImageSource11
            {
                get { return _imageSource11; }
                set
                {
                    _imageSource11 = value;
                    OnPropertyChanged(nameof(ImageSource11));
                }
            }

            private System.Windows.Media.ImageSource _imageSource12;
            public System.Windows.Media.ImageSource ImageSource12
            {
                get { return _imageSource12; }
                set
                {
                    _imageSource12 = value;
                    OnPropertyChanged(nameof(ImageSource12));
                }
            }

            private System.Windows.Media.ImageSource _imageSource13;
            public System.Windows.Media.ImageSource ImageSource13
            {
                get { return _imageSource13; }
                set
                {
                    _imageSource13 = value;
                    OnPropertyChanged(nameof(ImageSource13));
                }
            }

            private System.Windows.Media.ImageSource _imageSource14;
            public System.Windows.Media.ImageSource ImageSource14
            {
                get { return _imageSource14; }
                set
                {
                    _imageSource14 = value;
                    OnPropertyChanged(nameof(ImageSource14));
                }
            }

            private System.Windows.Media.ImageSource _imageSource15;
            public System.Windows.Media.ImageSource ImageSource15
            {
                get { return _imageSource15; }
                set
                {
                    _imageSource15 = value;
                    OnPropertyChanged(nameof(ImageSource15));
                }
            }

            private System.Windows.Media.ImageSource _imageSource16;
            public System.Windows.Media.ImageSource ImageSource16
            {
                get { return _imageSource16; }
                set
                {
                    _imageSource16 = value;
                    OnPropertyChanged(nameof(ImageSource16));
                }
            }

            private System.Windows.Media.ImageSource _imageSource17;
            public System.Windows.Media.ImageSource ImageSource17
            {
                get { return _imageSource17; }
                set
                {
                    _imageSource17 = value;
                    OnPropertyChanged(nameof(ImageSource17));
                }
            }

            private System.Windows.Media.ImageSource _imageSource18;
            public System.Windows.Media.ImageSource ImageSource18
            {
                get { return _imageSource18; }
                set
                {
                    _imageSource18 = value;
                    OnPropertyChanged(nameof(ImageSource18));
                }
            }

            private System.Windows.Media.ImageSource _imageSource19;
            public System.Windows.Media.ImageSource ImageSource19
            {
                get { return _imageSource19; }
                set
                {
                    _imageSource19 = value;
                    OnPropertyChanged(nameof(ImageSource19));
                }
            }

            private System.Windows.Media.ImageSource _imageSource20;
            public System.Windows.Media.ImageSource ImageSource20
            {
                get { return _imageSource20; }
                set
                {
                    _imageSource20 = value;
                    OnPropertyChanged(nameof(ImageSource20));
                }
            }

            private System.Windows.Media.ImageSource _imageSource21;
            public System.Windows.Media.ImageSource ImageSource21
            {
                get { return _imageSource21; }
                set
                {
                    _imageSource21 = value;
                    OnPropertyChanged(nameof(ImageSource21));
                }
            }

            private System.Windows.Media.ImageSource _imageSource22;
            public System.Windows.Media.ImageSource ImageSource22
            {
                get { return _imageSource22; }
                set
                {
                    _imageSource22 = value;
                    OnPropertyChanged(nameof(ImageSource22));
                }
            }

            private System.Windows.Media.ImageSource _imageSource23;
            public System.Windows.Media.ImageSource ImageSource23
            {
                get { return _imageSource23; }
                set
                {
                    _imageSource23 = value;
                    OnPropertyChanged(nameof(ImageSource23));
                }
            }

            private System.Windows.Media.ImageSource _imageSource24;
            public System.Windows.Media.ImageSource ImageSource24
            {
                get { return _imageSource24; }
                set
                {
                    _imageSource24 = value;
                    OnPropertyChanged(nameof(ImageSource24));
                }
            }

            /// <summary>
            /// Last of the twenty-five slots. A XAML binding path naming a higher slot finds no
            /// property, and WPF reports a binding error instead of throwing.
            /// </summary>
            private System.Windows.Media.ImageSource _imageSource25;
            public System.Windows.Media.ImageSource ImageSource25
            {
                get { return _imageSource25; }
                set
                {
                    _imageSource25 = value;
                    OnPropertyChanged(nameof(ImageSource25));
                }
            }
        }

        #endregion

        /// <summary>
        /// Private nested delegate type. A matching method takes a monitor handle and writes
        /// currentValue and maxValue through ref parameters, and it returns a bool that callers can
        /// check. Because the parameters are ref rather than out, callers must assign both uint
        /// variables before the call.
        /// </summary>
        private delegate bool GetVcpValueDelegate(IntPtr monitor, ref uint currentValue, ref uint maxValue);

    }
}
