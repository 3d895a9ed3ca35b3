/*
 * Holds what StFunctionElement.FromSnapshot needs to rebuild the element: the shared block
 * snapshot, the function id, the last modification id and the director snapshot. Name is filled
 * from the element's title by StFunctionElement.CreateSnapshot, but FromSnapshot does not read it
 * back.
 */
using System;
using ProgramRelayFBD.DomainLayer.ElementBuilders;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class StFunctionElementSnapshot
    {
        #region constructors

        public StFunctionElementSnapshot(
            ElementBlockSnapshot elementBlockSnapshot,
            Guid functionUId,
            Guid lastModificationId,
            FunctionalBlocksDirectorSnapshot functionalBlocksDirectorSnapshot,
            string name)
        {
            ElementBlockSnapshot = elementBlockSnapshot;
            FunctionUId = functionUId;
            LastModificationId = lastModificationId;
            FunctionalBlocksDirectorSnapshot = functionalBlocksDirectorSnapshot;
            Name = name;
        }

        #endregion

        #region properties

        public ElementBlockSnapshot ElementBlockSnapshot { get; }
        public Guid FunctionUId { get; }
        public Guid LastModificationId { get; }
        public FunctionalBlocksDirectorSnapshot FunctionalBlocksDirectorSnapshot { get; }
        public string Name { get; }

        #endregion
    }
}
