/*
 * Stores a value with optional minimum and maximum bounds and lets ValueChanging subscribers veto
 * a change. Accepted changes are reported through the MyEvent object's OnValueChanged. SetValue
 * converts incoming input to the current value's type through ValuePropertyEx.ConvertToValue. When
 * both bounds are set it range-checks the result, then hands it to the Value setter. Subclasses
 * override SetValue, ToString, Clone and the export methods to change parsing, formatting and
 * storage.
 */
using System;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD
{
    [Serializable]
    [Obsolete("Рекомендуется использовать класс ValuePropertyEx.")]
    public class ValueProperty : ICloneable, IValueProperty
    {
        #region private data
        protected object minValue;
        protected object maxValue;
        protected object value;

        public event EventHandler<CancelableEventArgs> ValueChanging;

        internal MyEvent Event => this.ev;

        public object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // Equal values, including two nulls, return early, so neither ValueChanging nor
                // OnValueChanged fires when nothing changes.
                if (object.Equals(this.value, value))
                {
                    return;
                }
                // A handler that sets Cancel keeps the old value and suppresses the changed
                // notification.
                if (!FireValueChanging(value))
                {
                    return;
                }
                this.value = value;
                this.Event.OnValueChanged(this, EventArgs.Empty);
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

        private MyEvent ev = new MyEvent();

        #endregion private data

        #region public constructors
        public ValueProperty() { }
        public ValueProperty(object value)
            : this(value, null, null)
        { }
        public ValueProperty(object value, object min, object max)
        {
            this.minValue = min;
            this.maxValue = max;
            this.value = value;
        }
        #endregion public constructors

        #region public methods

        public virtual bool SetValue(object value)
        {
            // The runtime type of the current value is the conversion target; a null current value
            // leaves typeDest null.
            var typeDest = this.value?.GetType();

            // If either bound is missing, no range check runs. A non-null current value gets the
            // input converted to its type, while a null current value stores the input as given.
            if (this.minValue == null || this.maxValue == null)
            {
                Value = this.value != null
                    ? ValuePropertyEx.ConvertToValue(value, typeDest)
                    : value;
                return true;
            }

            var valueDest = ValuePropertyEx.ConvertToValue(value, typeDest);
            var min = ValuePropertyEx.ConvertToValue(this.minValue, typeDest);
            var max = ValuePropertyEx.ConvertToValue(this.maxValue, typeDest);

            // Both bounds are inclusive. For an int value with min 0 and max 10, input "10"
            // converts to 10, equals max and is accepted; "11" returns false and leaves Value
            // unchanged. A true result only means the range check passed, since the setter can
            // still skip the change on equality or cancellation.
            var minComparisonResult = ((IComparable)valueDest).CompareTo(min);
            var maxComparisonResult = ((IComparable)valueDest).CompareTo(max);

            if (minComparisonResult < 0 || maxComparisonResult > 0)
            {
                return false;
            }
            this.Value = valueDest;
            return true;
        }

        public override string ToString()
        {
            return this.value == null ? string.Empty : this.value.ToString();
        }

        #region public void PerformValueChanged()
        /// <summary>
        /// Симулирует отданное значение изменилось.
        /// </summary>
        public void PerformValueChanged()
        {
            this.Event.OnValueChanged(this, EventArgs.Empty);
        }


        #endregion public void PerformValueChanged()

        /// <summary>
        /// Returns true when no handler is attached. Otherwise it wraps the proposed value in
        /// CancelableEventArgs and returns the inverse of Cancel after the handlers run.
        /// </summary>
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
        #endregion public methods

        #region ICloneable Members

        public virtual object Clone()
        {
            // The runtime type needs a public parameterless constructor here. The copy shares the
            // same value and bound objects, gets a fresh MyEvent, and has no ValueChanging
            // subscribers.
            var result = Activator.CreateInstance(this.GetType()) as ValueProperty;
            result.value = this.value;
            result.minValue = this.minValue;
            result.maxValue = this.maxValue;
            return result;
        }

        #endregion

        #region IExportableValue Members

        public virtual string GetExportType()
        {
            // The type comes from Value, so a null Value throws NullReferenceException here.
            return this.Value.GetType().FullName;
        }

        public virtual object GetExportValue()
        {
            return this.value;
        }

        #endregion
    }
}
