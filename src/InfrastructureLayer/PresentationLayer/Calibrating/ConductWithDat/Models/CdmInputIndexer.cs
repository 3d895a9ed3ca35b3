/*
 * Maps a channel to an input index laid out in blocks of totalChannels. Negative polarity selects
 * the second block, positive the third, and any other polarity throws.
 */
using System;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models
{
    internal class CdmInputIndexer : IInputIndexer
    {
        private int _channelIndex;
        private readonly int _totalChannels;
        private readonly int _multiplier;

        public CdmInputIndexer(int channelIndex, int totalChannels, CdmVoltagePolarity polarity)
        {
            _channelIndex = channelIndex;
            _totalChannels = totalChannels;
            _multiplier = polarity switch
            {
                CdmVoltagePolarity.Positive => 2,
                CdmVoltagePolarity.Negative => 1,
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// With 8 channels, channel 3 maps to 2·8+3 = 19 for positive and 1·8+3 = 11 for negative.
        /// </summary>
        public int Index => _multiplier * _totalChannels + _channelIndex;
    }
}
