// Stand-in for the maker's EasiUI explorer base class (Sytazo.EasiUI.Controls.Explorer): only the members EasiCamera calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Sytazo.EasiUI.Controls.Explorer
{
    /// <summary>
    /// Base of view models: SetValue stores a value and raises PropertyChanged when it changed.
    /// </summary>
    public class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
