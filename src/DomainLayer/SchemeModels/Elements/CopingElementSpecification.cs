/*
 * Specification that matches diagram elements whose UniqueId is in a fixed set of Guids given at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    internal sealed class CopingElementSpecification : ISpecification<INDiagramElement>
    {
        private readonly Guid[] _elementsGuids;

        public CopingElementSpecification(IEnumerable<Guid> elementsGuids)
        {
            // The Guids are copied to an array once, so later changes to the source sequence do
            // not affect matching; each check is a linear search.
            _elementsGuids = elementsGuids.ToArray();
        }

        public bool IsSatisfied(INDiagramElement entity)
        {
            return _elementsGuids.Contains(entity.UniqueId);
        }
    }
}
