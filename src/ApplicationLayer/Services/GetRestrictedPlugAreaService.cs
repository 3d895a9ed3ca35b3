/*
 * Computes areas that selected reorderable plugs may not be moved into. When the selection
 * contains at least one IReorderablePlug, the result is the bounds of every other reorderable plug
 * on the active layer, each trimmed by one unit at the top. Otherwise the result is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Owen.ExternalInterfaces;

using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using System.Runtime.CompilerServices;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    public class GetRestrictedPlugAreaService
    {
        public IEnumerable<NRectangleF> GetRestrictedMoveAreas(Nevron.Diagram.WinForm.NDrawingView view)
        {
            var selectedNodes = view.Selection.Nodes.OfType<IReorderablePlug>().ToList();

            if (selectedNodes.Any())
            {
                // The selected list is taken at call time, but this query is lazy and reads the
                // layer's nodes whenever it is enumerated.
                return view.Document.ActiveLayer.Nodes
                    .OfType<IReorderablePlug>()
                    .Where(item => !selectedNodes.Contains(item))
                    .Select(item => CutRectangle(item.Bounds));
            }
            else
                return Array.Empty<NRectangleF>();
        }

        Nevron.GraphicsCore.NRectangleF CutRectangle(NRectangleF bound)
        {
            // Shifting the top down by 1 while shrinking the height by 1 keeps the bottom edge
            // fixed; for example, (10, 20, 30, 40) becomes (10, 21, 30, 39).
            return new NRectangleF(bound.Location.X, bound.Location.Y + 1, bound.Width, bound.Height - 1);
        }
    }
}
