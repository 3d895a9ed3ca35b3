using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Поведение таблицы переменных, показывающей только переменные, подходящие по спецификации
    /// </summary>
    internal sealed class DataGridBehavior : DataGridBaseBehavior
    {
        public DataGridBehavior(Owen.General.ISpecification<BaseVariableInfo> specification,
            VariableType preferVariableType) : base(specification, preferVariableType)
        {
        }
    }
}
