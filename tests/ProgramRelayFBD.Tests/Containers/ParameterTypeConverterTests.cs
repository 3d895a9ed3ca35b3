using System;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using Xunit;

namespace ProgramRelayFBD.Tests.Containers
{
    /// <summary>
    /// A device container describes its parameters by a type name and a size (decimal or hex); the device settings
    /// and the compiler turn them into a value type and a variable type. Sizes a parameter type cannot have are refused.
    /// </summary>
    public class ParameterTypeConverterTests
    {
        [Theory]
        [InlineData("UNSIGNED", "2", typeof(ushort))]
        [InlineData("signed", "0x4", typeof(int))]
        [InlineData("ENUM", "12", typeof(ushort))]
        [InlineData("ENUM", "32", typeof(uint))]
        [InlineData("DATETIME", "4", typeof(uint))]
        [InlineData("STRING", "16", typeof(string))]
        public void ConvertTo_GivesTheValueTypeOfTheParameter(string parameterType, string size, Type expected)
        {
            Assert.Equal(expected, ParameterTypeConverter.ConvertTo(parameterType, size));
        }

        [Theory]
        [InlineData("ENUM", "1", VariableType.Bool)]
        [InlineData("UNSIGNED", "1", VariableType.Bit8)]
        [InlineData("SIGNED", "2", VariableType.Bit16)]
        [InlineData("ENUM", "20", null)]
        [InlineData("UNSIGNED", "3", null)]
        [InlineData("STRING", "16", null)]
        public void ConvertToVariableType_RefusesWhatNoVariableCanHold(string parameterType, string size, VariableType? expected)
        {
            if (expected is null)
                Assert.Throws<NotSupportedException>(() => ParameterTypeConverter.ConvertToVariableType(parameterType, size));
            else
                Assert.Equal(expected, ParameterTypeConverter.ConvertToVariableType(parameterType, size));
        }
    }
}
