using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using Xunit;

namespace ProgramRelayFBD.Tests.Devices
{
    /// <summary>
    /// The input and output elements of a scheme read a device's pins as a bit mask or as one value each: the
    /// device description may say so itself, else a digital pin is a bit.
    /// </summary>
    public class InOutDescriptionSpecificationTests
    {
        [Theory]
        [InlineData(InOutPinType.Digital, null, true)]
        [InlineData(InOutPinType.Analog, null, false)]
        [InlineData(InOutPinType.Digital, false, false)]
        [InlineData(InOutPinType.Analog, true, true)]
        public void BitMask_FollowsTheDescriptionElseThePinType(VariableType pinType, bool? usedBitMask, bool expected)
        {
            var pin = new InOutDescription { PinType = pinType, UsedBitMask = usedBitMask };

            Assert.Equal(expected, InOutDescriptionAsBitMaskSpecification.Instance.IsSatisfied(pin));
        }
    }
}
