/*
 * Gives derived classes one protected method that raises PropertyChanged with the given property
 * name.
 */
namespace Jalnerel.General
{
    using System.ComponentModel;
    public class NotifyPropertyChangedClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged(string propName)
        {
            // Does nothing when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
