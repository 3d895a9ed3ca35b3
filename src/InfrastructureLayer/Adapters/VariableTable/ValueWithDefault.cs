namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    /// <summary>
    /// Запись ValueWithDefault.
    /// </summary>
    internal sealed record ValueWithDefault<T>(T Value, T DefaultValue)
    {
        /// <summary>
        /// Создание объекта.
        /// </summary>
        internal static ValueWithDefault<T> AsDefault(T defaultValue) => new ValueWithDefault<T>(defaultValue, defaultValue);

        /// <summary>
        /// Изменение значения.
        /// </summary>
        internal ValueWithDefault<T> ChangeValue(T newValue) => this with { Value = newValue };

        /// <summary>
        /// Проверка на равенство стандартному значению.
        /// </summary>
        internal bool IsNotEqualsDefault()
        {
            // Uses object.Equals, so a null Value equals a null default, and value types compare
            // by value.
            return !Equals(Value, DefaultValue);
        }
    }
}
