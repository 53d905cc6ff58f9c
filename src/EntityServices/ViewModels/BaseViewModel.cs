/*
 * Base for the view models here: raises PropertyChanged for a named property so bound views
 * refresh, and does nothing when no handler is attached.
 */
using System.ComponentModel;

namespace EntityServices.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
