/*
 * Wraps another property descriptor and forwards every member to it except SetValue. SetValue
 * catches any exception from the wrapped setter and shows the innermost message in a box titled
 * with the application name. Because nothing is rethrown, the grid sees the set as having
 * succeeded.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Свойство элемента в сетке свойств: исключение при записи значения показывается пользователю сообщением,
    /// а значение остаётся прежним.
    /// </summary>
    internal sealed class ExceptionInterceptorPropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor _descriptor;

        public ExceptionInterceptorPropertyDescriptor(PropertyDescriptor descriptor)
            : base(descriptor)
        {
            _descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        }

        public override Type ComponentType => _descriptor.ComponentType;

        public override bool IsReadOnly => _descriptor.IsReadOnly;

        public override Type PropertyType => _descriptor.PropertyType;

        public override bool CanResetValue(object component) => _descriptor.CanResetValue(component);

        public override object GetValue(object component) => _descriptor.GetValue(component);

        public override void ResetValue(object component) => _descriptor.ResetValue(component);

        public override bool ShouldSerializeValue(object component) => _descriptor.ShouldSerializeValue(component);

        public override void SetValue(object component, object value)
        {
            try
            {
                _descriptor.SetValue(component, value);
            }
            catch (Exception e)
            {
                // GetBaseException reaches the innermost cause, for example the error wrapped
                // inside a TargetInvocationException from a reflected setter.
                MessageBoxEx.Show(e.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            }
        }
    }
}
