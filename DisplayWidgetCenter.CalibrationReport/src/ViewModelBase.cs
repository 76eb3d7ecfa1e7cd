/*
 * Base for view models that raise change notifications for bound properties, plus a small struct
 * holding three double values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DisplayWidgetCenter.CalibrationReport
{
    public struct UVT
    {
        public double u;
        public double v;
        public double t;
    }
    public abstract class ViewModelBase: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one. The property
        /// name defaults to the calling setter's name.
        /// </summary>
        protected virtual bool SetValue<T>(ref T storage, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) { return false; }
            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        // 這個方法是用來互相叫用的，上面是屬性值有變動時，下面通知是誰綁定到這個屬性值，就會隨著變動
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
