/*
 * Supplies the input index that a measurement step reads, placed after two blocks of channelsCount
 * entries: 4 channels and channel 1 give 2·4 + 1 = 9.
 */
using System;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100;

internal class CurrentInputIndexer : IInputIndexer
{
    public CurrentInputIndexer(int channelsCount, int channelIndex)
    {
        if (channelsCount <= 0 || channelIndex < 0)
        {
            throw new ArgumentException();
        }

        _channelsCount = channelsCount;
        _channelIndex = channelIndex;
    }

    public int Index => 2 * _channelsCount + _channelIndex;

    private readonly int _channelsCount;
    private readonly int _channelIndex;
}
