/*
 * Maps ranges of global variable indices to demultiplexer elements, so an address can be resolved
 * to the demultiplexer whose input range contains it.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

internal sealed class DemultiplexerCollection
{
    private readonly List<(ValueRange<GlobalVariableIndex> InputVariableIndexRange, DemultiplexerElement Demultiplexer)>
        _demultiplexerElements;

    public DemultiplexerCollection()
    {
        _demultiplexerElements =
            new List<(ValueRange<GlobalVariableIndex> InputVariableIndexRange,
                DemultiplexerElement Demultiplexer)>();
    }

    public void Add(ValueRange<GlobalVariableIndex> inputVariableIndexRange,
                    DemultiplexerElement demultiplexer)
    {
        // A new range is refused with InvalidOperationException when its MinValue or its MaxValue
        // already lies inside a stored range; only these two endpoints are tested.
        if (_demultiplexerElements.Any(item => item.InputVariableIndexRange.Contains(inputVariableIndexRange.MinValue)
                                               || item.InputVariableIndexRange.Contains(
                                                   inputVariableIndexRange.MaxValue)))
            throw new InvalidOperationException();

        _demultiplexerElements.Add((inputVariableIndexRange, demultiplexer));
    }

    public DemultiplexerElement GetDemultiplexerElement(GlobalVariableIndex address)
    {
        // Ranges are searched in insertion order and the first containing one wins. With no match,
        // FirstOrDefault yields a default tuple, so the result is the default of
        // DemultiplexerElement.
        var found = _demultiplexerElements.FirstOrDefault(item => item.InputVariableIndexRange.Contains(address));
        return found.Demultiplexer;
    }
}
