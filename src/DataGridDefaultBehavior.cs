using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Поведение таблицы переменных по умолчанию: видны все переменные, править можно все
    /// </summary>
    internal sealed class DataGridDefaultBehavior : DataGridBaseBehavior
    {
        public static DataGridDefaultBehavior Instance { get; } = new DataGridDefaultBehavior();

        private DataGridDefaultBehavior() : base(null, VariableType.Auto)
        {
        }
    }
}
