using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Поведение таблицы сетевых переменных по умолчанию: видны все переменные
    /// </summary>
    internal sealed class NetworkDataGridDefaultBehavior : NetworkDataGridBaseBehavior
    {
        public NetworkDataGridDefaultBehavior(IEnumerable<StorageDescription> storages)
            : base(storages, null, VariableType.Auto)
        {
        }
    }
}
