using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace ProgramRelayFBD.MVP
{
    /// <summary>
    /// Base of the view models: raises <see cref="PropertyChanged"/> for the views bound to them.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Name of the property that the expression reads, e.g. <c>() => Text</c> gives "Text".
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert
                ? convert.Operand
                : property.Body;
            return (body as MemberExpression)?.Member.Name
                   ?? throw new ArgumentException("The expression does not read a property.", nameof(property));
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(GetPropertyName(property));
        }
    }
}
