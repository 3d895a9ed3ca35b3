/*
 * Holds a value with optional bounds and notifies through its own cancelable ValueChanging and its
 * ValueChanged events. Both events are excluded from serialization, so subscribers are not saved.
 * SetValue converts input to the current value's type with ConvertToValue, which ValueProperty and
 * its subclasses also call. It then applies an inclusive range check when both bounds are set.
 * GetRangeToString formats the bounds of any IValueProperty through a resource string.
 */
using System;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD
{
    [Serializable]
    public class ValuePropertyEx : IValueProperty, ICloneable
    {
        #region private data
        protected object minValue;
        protected object maxValue;
        protected object value;

        /// <summary>
        /// The field: target puts NonSerialized on the event's generated delegate field, which is
        /// what the formatter would otherwise store.
        /// </summary>
        [field:NonSerialized]
        public event EventHandler ValueChanged;
        [field:NonSerialized]
        public event EventHandler<CancelableEventArgs> ValueChanging;

        
        #region Implementation of IValueProperty

        public object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // Equal values, including two nulls, return without raising either event.
                if (Equals(this.value, value))
                {
                    return;
                }
                if (!this.FireValueChanging(value))
                {
                    return;
                }
                this.value = value;
                this.FireValueChanged();
            }
        }

        public object MinValue
        {
            get
            {
                return this.minValue;
            }
            set
            {
                this.minValue = value;
            }
        }

        public object MaxValue
        {
            get
            {
                return this.maxValue;
            }
            set
            {
                this.maxValue = value;
            }
        }

        public bool SetValue(object value)
        {
            // Here the current value must be non-null, because its runtime type is the conversion
            // target and GetType on null throws. Conversion happens before the bound check, so
            // input that cannot be converted throws even when no bounds are set.
            var typeDest = this.value.GetType();
            var valueDest = ConvertToValue(value, typeDest);

            if (this.minValue == null || this.maxValue == null)
            {
                Value = valueDest;
                return true;
            }

            var min = ConvertToValue(this.minValue, typeDest);
            var max = ConvertToValue(this.maxValue, typeDest);

            // valueDest must implement IComparable, and both bounds are inclusive. For a double
            // with min 1.0 and max 5.0, "5,0" converts to 5.0 and is accepted, while "5,1" returns
            // false and leaves Value unchanged.
            var minComparisonResult = ((IComparable)valueDest).CompareTo(min);
            var maxComparisonResult = ((IComparable)valueDest).CompareTo(max);

            if (minComparisonResult < 0 || maxComparisonResult > 0)
            {
                return false;
            }
            this.Value = valueDest;
            return true;
        }
        #endregion

        internal static object ConvertToValue(object value, Type typeDest)
        {
            if (typeDest == typeof(float) || typeDest == typeof(double)) // у FloatingPointNumberParam запятая в числах разделителем целой и дробной части
            {
                // Only string input bound for float or double takes this path: commas become dots
                // and parsing is invariant, so "3,5" becomes "3.5" and then 3.5 whatever the
                // current culture.
                if (value is string)
                {
                    return Convert.ChangeType(value.ToString().Replace(',', '.'), typeDest, System.Globalization.NumberFormatInfo.InvariantInfo);
                }
            }
            // Non-string input and all other target types go through Convert.ChangeType with the
            // current culture, which throws when the value cannot be converted.
            return Convert.ChangeType(value, typeDest, System.Globalization.CultureInfo.CurrentCulture);
        }

        public string GetExportType()
        {
            return this.Value.GetType().FullName;
        }

        public object GetExportValue()
        {
            return this.value;
        }
        #endregion private data

        #region public constructors
        public ValuePropertyEx() { }
        public ValuePropertyEx(object value)
            : this(value, null, null)
        { }
        public ValuePropertyEx(object value, object min, object max)
        {
            this.minValue = min;
            this.maxValue = max;
            this.value = value;
        }
        #endregion public constructors

        #region public methods

        private void FireValueChanged()
        {
            // The handler is copied to a local first, so the null check and the call use the same
            // delegate.
            var handler = this.ValueChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected bool FireValueChanging(object value)
        {
            var handler = this.ValueChanging;
            if (handler != null)
            {
                var args = new CancelableEventArgs(value);
                handler(this, args);
                return !args.Cancel;
            }
            return true;
        }

        #region public void PerformValueChanged()
        /// <summary>
        /// Симулирует отданное значение изменилось.
        /// </summary>
        public void PerformValueChanged()
        {
            this.FireValueChanged();
        }
        #endregion public void PerformValueChanged()

        internal static string GetRangeToString(IValueProperty value)
        {
            // The minimum and maximum are passed as the first and second format arguments; a null
            // bound formats as empty text.
            return string.Format(Owen.ExternalInterfaces.Properties.Resources.String3, value.MinValue, value.MaxValue);
        }

        public override string ToString()
        {
            // A null value yields an empty string.
            return this.Value?.ToString() ?? string.Empty;
        }

        #endregion public methods

        #region ICloneable Members

        public object Clone()
        {
            // Builds the runtime type through its public parameterless constructor and copies the
            // value and bounds. Event subscribers are not carried over to the copy.
            var result = Activator.CreateInstance(this.GetType()) as ValuePropertyEx;
            result.value = this.value;
            result.minValue = this.minValue;
            result.maxValue = this.maxValue;
            return result;
        }
        #endregion
    }
}
