/*
 * Deletes every ShapeValue child of the drawing's active layer in one batch; nothing happens when
 * there are none, and an InvalidOperationException is thrown if the batch cannot delete or its
 * delete fails.
 */
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Filters;

using System;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    internal sealed class RemoveValueShapesService
    {
        public void RemoveAll(NDrawingDocument document)
        {
            var nodes = document.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(DomainLayer.Simulation.ShapeValue)));
            if (nodes.Count == 0)
                return;

            var command = new NBatchDelete(document, nodes);
            if (!command.CanDelete(false) || !command.Delete(false).Succeeded)
                throw new InvalidOperationException();
        }
    }
}
