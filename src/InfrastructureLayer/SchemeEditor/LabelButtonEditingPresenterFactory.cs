/*
 * Creates label button editing presenters that all share one select-variable service and one table
 * pages factory.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Settings;

using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.SchemeEditor
{
    /// <summary>
    /// Фабрика объекта управлениея кнопкой с меткой
    /// </summary>
    public sealed class LabelButtonEditingPresenterFactory : ILabelButtonEditingPresenterFactory
    {
        private readonly ISelectVariableService _selectVariableService;
        private readonly BaseTablePagesFactory _tablePagesFactory;

        public LabelButtonEditingPresenterFactory(ISelectVariableService selectVariableService, BaseTablePagesFactory tablePagesFactory)
        {
            _selectVariableService = selectVariableService;
            _tablePagesFactory = tablePagesFactory;
        }

        /// <inheritdoc />
        public ILabelButtonEditingPresenter Create(object dataBoundItem)
        {
            // The dataBoundItem argument is not used, so the caller sets DataBoundItem on the
            // result before Value or Text refer to a bound variable.
            return new LabelButtonEditingPresenter(_selectVariableService, _tablePagesFactory);
        }
    }
}
