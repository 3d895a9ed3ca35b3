using System;
using System.ComponentModel;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using Xunit;

namespace ProgramRelayFBD.Tests.Containers
{
    /// <summary>
    /// The device settings show a container parameter by the type its PROPERTY item gives and the mapping its DESCRIPTOR
    /// names: the stored type decides the limits, the shown type the converter the grid edits the value with.
    /// </summary>
    public class ParameterTypeTests
    {
        [Fact]
        public void Create_EnumIsStoredAsNumberAndShownAsOneOfItsStrings()
        {
            var type = ParameterType.Create("ENUM", "0x8", null);

            Assert.Equal(typeof(byte), type.ValueType.Type);
            Assert.Equal(typeof(EnumValuePointer), type.DisplayType.Type);
            Assert.Equal((byte)255, type.MaxValue);
            Assert.False(type.DisplayMinMax);
        }

        [Theory]
        [InlineData("hex", MappingTypeEnum.Hex)]
        [InlineData("4", MappingTypeEnum.Default)]
        [InlineData(null, MappingTypeEnum.Default)]
        public void Create_ReadsTheMappingByNameAndIgnoresAlignmentCodes(string mappingMode, MappingTypeEnum expected)
        {
            var type = ParameterType.Create("UNSIGNED", "2", mappingMode);

            Assert.Equal(typeof(ushort), type.ValueType.Type);
            Assert.Equal(expected, type.ValueType.MappingType);
            Assert.Equal((ushort)0, type.MinValue);
            Assert.Equal(ushort.MaxValue, type.MaxValue);
            Assert.True(type.DisplayMinMax);
        }

        [Fact]
        public void Create_RefusesATypeNoParameterHas()
        {
            Assert.Throws<NotSupportedException>(() => ParameterType.Create("UNSIGNED", "3", null));
        }

        [Fact]
        public void TypeConverterProvider_ShowsHexMappedNumbersInHexAndReadsThemBack()
        {
            var type = ParameterType.Create("UNSIGNED", "2", "Hex");
            var descriptor = new DescriptorSection(new DescriptionItem("DESCRIPTOR"));

            TypeConverter converter = new TypeConverterProvider().GetByParameterDataType(type.ValueType, descriptor, type, new string[0], 1251);

            Assert.Equal("0x1F", converter.ConvertToInvariantString((ushort)31));
            Assert.Equal((ushort)31, converter.ConvertFromInvariantString("0x1F"));
        }
    }
}
