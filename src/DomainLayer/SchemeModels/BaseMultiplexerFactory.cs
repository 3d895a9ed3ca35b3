/*
 * Maps a byte count to the smallest relay variable type that holds it, shared as a protected
 * static helper by the multiplexer and demultiplexer factories.
 */
using System;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels
{
    public abstract class BaseMultiplexerFactory
    {
        protected static VariableType GetVariableTypeBySize(int size)
        {
            switch (size)
            {
                // Three bytes has no type of its own, so it rounds up to INT32; any size above
                // four or below zero throws NotSupportedException.
                case 3:
                case 4:
                    return VariableType.INT32;
                case 2:
                    return VariableType.INT16;
                case 1:
                    return VariableType.INT8;
                case 0:
                    return VariableType.Empty;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
