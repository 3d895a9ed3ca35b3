/*
 * Handles simulator commands by dynamic dispatch to the When overload that matches the command's
 * runtime type. A command with no matching overload makes the runtime binder fail, and that
 * failure is rethrown as UnhandledCommandException. An update command finds the drawing simulation
 * service on the main view of the current project document. A toolbar command adds a button to the
 * simulation toolbar of the form view.
 */
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFbd.Messages.Commands.Simulator;
using System;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    internal sealed class SimulationCommandProcessor : BaseCommandProcessor
    {
        private readonly UpdateSimulationVariableService _updateSimulationVariable;
        private readonly IFormView _formView;
        private readonly IAddCommandToToolbarService _addCommandToToolbarService;

        public SimulationCommandProcessor(UpdateSimulationVariableService updateSimulationVariable, IAddCommandToToolbarService addCommandToToolbarService, IFormView formView, BaseCommandProcessor next = null)
            : base(next)
        {
            _updateSimulationVariable = updateSimulationVariable;
            _formView = formView;
            _addCommandToToolbarService = addCommandToToolbarService;
        }

        protected override CommandResult HandleCommand(Command command)
        {
            try
            {
                // The dynamic cast selects the overload at run time; a type with no overload
                // raises RuntimeBinderException.
                return When(command as dynamic);
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                throw new UnhandledCommandException(command);
            }
        }

		private CommandResult When(UpdateSimulationVariableCommand command)
		{
			var view = _formView.GetProjectDocument()?.GetMainView();
			// A missing document, view or service all end up as InvalidOperationException.
			var drawingService = (DrawingSimulationService?)((Nevron.Dom.INServiceProvider?)view)?.GetServiceOfType(typeof(DrawingSimulationService)) ?? throw new InvalidOperationException();

			_updateSimulationVariable.UpdateByVariableInfo(command.VariableUniqueId, command.NewValue, drawingService);
			return SuccessfulResult.Instance;
		}

		private CommandResult When(AddSimulationToolbarButtonCommand command)
		{
			_addCommandToToolbarService.AddToSimulationToolbar(command.CommandUniqueid, command.Description, command.Image, _formView);
			return SuccessfulResult.Instance;
		}
    }
}
