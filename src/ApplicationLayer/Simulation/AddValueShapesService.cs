/*
 * Rebuilds the simulation value shapes of every element on the drawing's active layer. Old input
 * and output shapes are cleared, and new ones are created into one node list, inserted as a batch
 * and brought to front above the scheme.
 */
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.Filters;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
	public sealed class AddValueShapesService
	{
		private readonly INServiceProvider _serviceProvider;

		public AddValueShapesService(INServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
		}

		public void AddToDocument(NDrawingDocument document, ProgramRelayFBD.ApplicationLayer.SchemeEditor.DrawingSimulationService simulationService)
		{
			var nodes = new NNodeList();
			var children = document.ActiveLayer.Children(Element.FilterOfElement);
			foreach (Element element in children)
			{
				element.InputsValueShapes.Clear();
				element.OutputValueShapes.Clear();
				element.CreateValueShapes(nodes, simulationService.FormatIntegerValue, _serviceProvider);
			}

			var batch = new NBatchInsert(document, nodes);

			if (batch.CanInsert(document.ActiveLayer, 1, false))
			{
				var eventSinkService = document.EventSinkService;
				// Events are paused during the insert, and the earlier pause status is restored in
				// finally even when the insert throws.
				var eventSinkServiceStatus = eventSinkService.PauseEx();
				try
				{
					batch.Insert(document.ActiveLayer, 1, false);
				}
				finally
				{
					eventSinkService.ResumeEx(eventSinkServiceStatus);
				}
			}
			
			// The reorder runs even when CanInsert refused the batch.
			var reorderBatch = new NBatchReorder(document, nodes);

			reorderBatch.BringToFront(false);
		}
	}
}
