/*
 * Holds one pin's id, name and variable type as read-only values. The start and end coordinates of
 * its line are stored as four separate floats.
 */
using System;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class PinSnapshot
    {
        #region Constructors

        public PinSnapshot(Guid uniqueId, float startPointX, float startPointY, float endPointX, float endPointY, string name, VariableType type)
        {
            UniqueId = uniqueId;
            StartPointX = startPointX;
            StartPointY = startPointY;
            EndPointX = endPointX;
            EndPointY = endPointY;
            Name = name;
            Type = type;
        }

        #endregion

        #region Properties

        public Guid UniqueId { get; }

        /// <summary>
        /// Coordinates are kept as plain floats, one per axis and end, not as a point type.
        /// </summary>
        public float StartPointX { get; }
        public float StartPointY { get; }
        public float EndPointX { get; }
        public float EndPointY { get; }
        public string Name { get; }

        public VariableType Type { get; }

        #endregion
    }
}
