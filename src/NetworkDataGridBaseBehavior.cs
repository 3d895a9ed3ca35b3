using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Поведение таблицы сетевых переменных: знает области памяти, в которых создаются переменные
    /// </summary>
    public abstract class NetworkDataGridBaseBehavior : DataGridBaseBehavior
    {
        protected NetworkDataGridBaseBehavior(IEnumerable<StorageDescription> storages,
            Owen.General.ISpecification<BaseVariableInfo>? specification, VariableType preferVariableType)
            : base(specification, preferVariableType)
        {
            Storages = storages ?? throw new ArgumentNullException(nameof(storages));
        }

        /// <summary>
        /// Сетевые области памяти устройства
        /// </summary>
        public IEnumerable<StorageDescription> Storages { get; }
    }
}
