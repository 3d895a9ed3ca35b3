/*
 * Builds a DemultiplexerElement whose input variable type is sized to hold one bit per index in a
 * global variable index range.
 */
using System;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.SchemeModels
{
    public sealed class DemultiplexerFactory : BaseMultiplexerFactory
    {
        internal DemultiplexerElement CreateFromInputVariableIndexRange(ValueRange<GlobalVariableIndex> inputIndexRange)
        {
            // Index count is MaxValue - MinValue + 1, rounded up to whole bytes: a range of 10
            // indexes gives ceil(10/8) = 2, so INT16; more than 32 indexes throws.
            return new DemultiplexerElement(inputIndexRange, GetVariableTypeBySize((int)Math.Ceiling((inputIndexRange.MaxValue - inputIndexRange.MinValue + 1) / 8d)));
        }
    }
}
