/*
 * Gives the model classes change notification and per-property validation errors. Setters go
 * through SetField, which raises PropertyChanged only when the new value differs under the default
 * equality comparer. Validation code records error resource keys with AddError and drops them with
 * ClearErrors. Each of these raises ErrorsChanged only when the recorded errors really change. The
 * error dictionary is created only on first use, so HasErrors and GetErrors must cope with its
 * absence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace SelraVio
{
    /// <summary>
    /// Base of the model classes: property change notification and validation errors (resource keys).
    /// </summary>
    public abstract class NotifyBase : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        // Made when first needed: ServiceStack.Text builds some models without running a constructor.
        private Dictionary<string, List<string>> errors;

        /// <summary>
        /// Keeps the computed flag out of serialized models.
        /// </summary>
        [IgnoreDataMember]
        public bool HasErrors
        {
            get { return errors != null && errors.Count > 0; }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // The result is null, not an empty list, for a null name, a property without errors,
            // or when no error was ever added. Otherwise it is the stored list itself, not a copy.
            List<string> propertyErrors = null;
            if (errors != null && propertyName != null)
            {
                errors.TryGetValue(propertyName, out propertyErrors);
            }
            return propertyErrors;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void AddError(string property, string errorKey)
        {
            if (errors == null)
            {
                errors = new Dictionary<string, List<string>>();
            }
            if (!errors.TryGetValue(property, out var propertyErrors))
            {
                propertyErrors = new List<string>();
                errors[property] = propertyErrors;
            }
            // A key already recorded is skipped, so validating the same bad value again adds no
            // entry and raises no event.
            if (!propertyErrors.Contains(errorKey))
            {
                propertyErrors.Add(errorKey);
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(property));
            }
        }

        protected void ClearErrors(string property)
        {
            // This removes every key of the property at once. When nothing was recorded, Remove
            // returns false and no event fires.
            if (errors != null && errors.Remove(property))
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(property));
            }
        }
    }
}
