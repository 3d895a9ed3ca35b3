/*
 * Defines how the variables table behaves while connected to the relay. It reuses the base grid
 * behavior and changes only which cells are locked.
 */
using System.Windows.Forms;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Поведение таблицы переменных в режиме связи с реле
    /// </summary>
    internal sealed class RemoteDataGridBehavior : DataGridBaseBehavior
    {
        /// <summary>
        /// Создает экземпляр <see cref="RemoteDataGridBehavior"/>
        /// </summary>
        /// <param name="specification"></param>
        /// <param name="preferVariableType"></param>
        public RemoteDataGridBehavior(Owen.General.ISpecification<BaseVariableInfo> specification,
            VariableType preferVariableType) : base(specification, preferVariableType)
        {
        }

        /// <inheritdoc/>
        protected override bool IsReadOnly(DataGridViewCell cell)
        {
            // Only cells bound to the TypeVariable property are read-only. The name match is
            // ordinal and therefore case-sensitive, and this method returns false for every other
            // column.
            return string.Equals(cell.OwningColumn.DataPropertyName, nameof(BaseVariableInfo.TypeVariable),
                System.StringComparison.Ordinal);
        }
    }
}
