/*
 * Base for objects that tell bound views a property changed; subclasses call OnPropertyRaised with
 * the property's name.
 */
using System.ComponentModel;

namespace belreren.Notify
{
    public class NotifyPropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyRaised(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
