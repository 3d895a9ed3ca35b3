/*
 * Adds a button to a form's simulator toolbar. The button starts a new group, shows the given
 * tooltip and image, and on click sends the visualization context an execute command carrying the
 * command id. The button is also registered in the toolbar command collection under that id and
 * the toolbar name.
 */
using System;
using System.Drawing;
using CommandProcessor;
using Nevron.UI.WinForm.Controls;
using VisualizationContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
	internal sealed class AddCommandToToolbarService : IAddCommandToToolbarService
	{
		private readonly ICommandProcessor _visualizationContextCommandProcessor;
		private readonly IToolbarCommandCollection _toolbarCommandCollection;

		public AddCommandToToolbarService(ICommandProcessor visualizationContextCommandProcessor,
			IToolbarCommandCollection toolbarCommandCollection)
		{
			_visualizationContextCommandProcessor = visualizationContextCommandProcessor;
			_toolbarCommandCollection = toolbarCommandCollection;
		}

		public void AddToSimulationToolbar(Guid commandUId, string tooltipText, Image image,
			IFormView formView)
		{
			var toolbarByName = formView.GetToolbarByName("toolbarSimulator");
			// A form without the simulator toolbar gets nothing, not even a registration in the
			// collection.
			if (toolbarByName is null)
			{
				return;
			}

			var command = new NCommand(new NCommandProperties
			{
				BeginGroup = true,
				TooltipText = tooltipText
			})
			{
				Properties =
				{
					ImageInfo =
					{
						Image = image
					}
				}
			};

			command.Click += (_, __) => { _visualizationContextCommandProcessor.Handle(new ExecuteToolbarCommand(commandUId)); };
			_toolbarCommandCollection.Add(commandUId, command, "toolbarSimulator");
			toolbarByName.Commands.Add(command);
		}
	}
}
