using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Поведение таблицы сетевых переменных по умолчанию: видны все переменные, новая переменная целая
    /// (битовую сетевую переменную программа не принимает)
    /// </summary>
    internal sealed class NetworkDataGridDefaultBehavior : NetworkDataGridBaseBehavior
    {
        public NetworkDataGridDefaultBehavior(IEnumerable<StorageDescription> storages)
            : base(storages, null, VariableType.Int)
        {
        }
    }
}
