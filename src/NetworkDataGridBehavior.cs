using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Поведение таблицы сетевых переменных, показывающей только переменные, подходящие по спецификации
    /// </summary>
    internal sealed class NetworkDataGridBehavior : NetworkDataGridBaseBehavior
    {
        public NetworkDataGridBehavior(IEnumerable<StorageDescription> storages,
            Owen.General.ISpecification<BaseVariableInfo> specification, VariableType preferVariableType)
            : base(storages, specification, preferVariableType)
        {
        }
    }
}
