using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace WelmeLio.Core.Common
{
    /// <summary>
    /// A class providing a base for a class whose data supports change notifications (properties) with 
    /// capabilities to check Valid state via IDataErrorInfo interface
    /// </summary>
    
    public class NotificationObjectValidate : NotificationObject, IDataErrorInfo
    {
        #region IDataErrorInfo Members

        /// <summary>
        /// IDataErrorInfo. Included only for sake of completeness
        /// </summary>
        public string Error
        {
            get
            {
                // The dictionary exists only once a validator has been set. Reading the field
                // instead of Validators avoids creating it here.
                if (_dictValidators == null) return null;
                var seqErrors = _dictValidators.Values.Where(s => s.Error != null).Select(s => s.Error);
                // Errors are joined with newlines. When validators exist but none fails, the
                // result is an empty string, not null.
                return string.Join("\n", seqErrors);
            }
        }

        /// <summary>
        /// IDataErrorInfo interface to string indexer (property) - by property notation
        /// </summary>
        /// <param name="columnName">Name of property for which to retrieve error state</param>
        public string this[string columnName] 
        {
            get
            {
                if (_dictValidators == null) return null;
                ErrorState state;
                // An unknown property name reports null, which means no error.
                return _dictValidators.TryGetValue(columnName, out state) ? state.Error : null;
            }
        }
        #endregion

        #region NotificationObject Members


        /// <summary>
        /// Sets and notifies of a change in the value of a public property
        /// </summary>
        /// <typeparam name="T">Type of the Object whose property is to be changed</typeparam>
        ///  <param name="propertyName">Name of the property (member variable that backs the public property) to be changed</param>
        /// <param name="field">The backing "private" member of the object that returns the value of the property</param>
        /// <param name="tNewValue">The value with which to compare for a "change"</param>
        /// <returns>True if a change in the property value is detected, otherwise False</returns>
        protected override bool SetAndNotify<T>(ref T field, T tNewValue, string propertyName) 
        {
            // Equals(object, object) boxes value types. An unchanged value skips both validation
            // and notification.
            if (Equals(field, tNewValue)) return false;

            field = tNewValue;
            // The validator is marked stale before the change is raised, so handlers that read the
            // indexer in response get a fresh result.
            ValidateRefresh(propertyName);
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Marks the property's validator stale before its change is raised, so the other setters
        /// inherited from NotificationObject refresh validation as SetAndNotify does
        /// </summary>
        /// <param name="propertyName">Name of the changed property; null names no one property</param>
        protected override void RaisePropertyChanged(string propertyName = null)
        {
            if (propertyName != null) ValidateRefresh(propertyName);
            base.RaisePropertyChanged(propertyName);
        }

        #endregion

        #region IDataErrorInfo Helper Methods

        /// <summary>
        /// Sets the validator delegate (function) for a specific property
        /// </summary>
        /// <typeparam name="T">Type of value returned by the property</typeparam>
        /// <param name="propertyName">Name of the property to validate</param>
        /// <param name="funcValidate">The validation function which returns an error string or null if validation is OK</param>
        protected void SetValidator<T>(string propertyName, Func<string> funcValidate)
        {
            // Any validator already set for the same name is replaced. The new state starts stale,
            // so the first read runs the validator.
            Validators[propertyName] = new ErrorState(funcValidate);
        }

        /// <summary>
        /// Removes a validator (validation function) for a specified property
        /// </summary>
        /// <typeparam name="T">Type of value returned by the property</typeparam>
        /// <param name="propertyName">Name of the property</param>
        protected void RemoveValidator<T>(string propertyName)
        {
            if (_dictValidators == null) return;
            Validators.Remove(propertyName);
        }
        
        /// <summary>
        /// Determines if any validated property is in an invalid state
        /// </summary>
        /// <returns>True if any property being validated is invalid (IE - returns error string through IDataErrorInfo)</returns>
        protected bool HasErrors()
        {
            // Reading Error runs any validator that is still marked stale.
            return (_dictValidators != null) && _dictValidators.Values.Any(s => s.Error != null);
        }

        /// <summary>
        /// Determines if a validated property is valid. Matches IDataErrorInfo validate logic
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyName">Name of the property to determine validate for</param>
        /// <returns>True if the property has an error</returns>
        protected bool HasError<T>(string propertyName)
        {
            if (_dictValidators == null) return false;
            ErrorState validationEntry;
            return Validators.TryGetValue(propertyName, out validationEntry) && validationEntry.Error != null;
        }

        #endregion

        #region Private Helper Methods

        // Validators lazy property
        private Dictionary<string, ErrorState> Validators
        {
            get
            {
                // The dictionary is created on first use by SetValidator or RemoveValidator.
                return _dictValidators ?? (_dictValidators = new Dictionary<string, ErrorState>());
            }
        }

        /// <summary>
        /// Refreshes the validation status for a specified property name
        /// </summary>
        /// <param name="columnName">Property name</param>
        private void ValidateRefresh(string columnName) 
        {
            // Without a dictionary there are no validators to refresh, and the dictionary is not
            // created.
            if (_dictValidators == null) return;
            ErrorState state;
            if (Validators.TryGetValue(columnName, out state)) 
            {
                state.Refresh();
            }
        }

        #endregion

        // Nested helper class encapsulating an error state
        private class ErrorState
        {
            private readonly Func<string> _funcValidate;
            private string _strError;
            /// <summary>
            /// The flag starts true so that the first read of Error runs the validator.
            /// </summary>
            private bool _bRefresh = true;

            /// <summary>
            /// Initialize error state
            /// </summary>
            /// <param name="funcValidate">delegate to determine error value</param>
            public ErrorState(Func<string> funcValidate)
            {
                _funcValidate = funcValidate;
            }

            /// <summary>
            /// Error state
            /// </summary>
            public string Error
            {
                get
                {
                    Update();
                    return _strError;
                }
            }

            /// <summary>
            /// Mark the error state to be updated
            /// </summary>
            public void Refresh() 
            { 
                _bRefresh = true; 
            }

            /// <summary>
            /// Update the error state if required
            /// </summary>
            private void Update()
            {
                // The validator runs at most once per Refresh call; later reads return the cached
                // result.
                if (!_bRefresh) return;

                // The flag is cleared before the call, so a validator that throws is not rerun on
                // every read.
                _bRefresh = false;
                _strError = null;
                try
                {
                    _strError = _funcValidate();
                }
                catch (Exception e)
                {
                    // An exception from the validator is not rethrown; its message becomes the
                    // error text.
                    _strError = e.Message;
                }
            }
        }

        /// <summary>
        /// Dictionary of property name to validator (function) mappings
        /// </summary>
        private Dictionary<string, ErrorState> _dictValidators;
    }
}
