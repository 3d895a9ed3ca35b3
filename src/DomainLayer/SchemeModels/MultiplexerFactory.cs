/*
 * Creates a MultiplexerElement typed to hold outputCount bits: 9 outputs need ceil(9/8) = 2 bytes,
 * so INT16; more than 32 throws.
 */
using System;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Entities.Elements;

namespace ProgramRelayFBD.DomainLayer.SchemeModels
{
    public sealed class MultiplexerFactory : BaseMultiplexerFactory
    {
        internal MultiplexerElement CreateFromOutputCount(int outputCount)
        {
            return new MultiplexerElement(GetVariableTypeBySize((int)Math.Ceiling(outputCount / 8d)));
        }
    }
}
