// Stand-in for Gu.Wpf.NumericInput's ValueChangedEventArgs<T>: the data of a numeric box's ValueChanged event.
using System;

namespace Gu.Wpf.NumericInput
{
    /// <summary>
    /// The new value of a numeric box.
    /// </summary>
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T newValue)
        {
            this.NewValue = newValue;
        }

        public T NewValue { get; }
    }
}
