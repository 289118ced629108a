// Stand-in for MVVM Light's GalaSoft.MvvmLight.ViewModelBase: property setters that raise PropertyChanged,
// done by CommunityToolkit.Mvvm's ObservableObject.
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace GalaSoft.MvvmLight
{
    /// <summary>
    /// Base class of the view models.
    /// </summary>
    public abstract class ViewModelBase : ObservableObject
    {
        /// <summary>
        /// Sets the field and raises PropertyChanged when the value changes.
        /// </summary>
        /// <returns>True when the value changed.</returns>
        protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            return this.SetProperty(ref field, newValue, propertyName);
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged when the value changes; with broadcast, also sends a
        /// PropertyChangedMessage through Messenger.Default.
        /// </summary>
        /// <returns>True when the value changed.</returns>
        protected bool Set<T>(ref T field, T newValue, bool broadcast, [CallerMemberName] string propertyName = null)
        {
            T oldValue = field;
            if (!this.SetProperty(ref field, newValue, propertyName))
            {
                return false;
            }

            if (broadcast)
            {
                WeakReferenceMessenger.Default.Send(new PropertyChangedMessage<T>(this, propertyName, oldValue, newValue));
            }

            return true;
        }
    }
}
