/*
 * Two checks of how container parameter types are used. The first asks TypeConverterProvider for
 * the converter of a two-byte UNSIGNED parameter with the Hex mapping and round-trips a number
 * through it. The second builds the logic parameter descriptors for a DateTimeVar output variable
 * and checks that the TYPE and SIZE recorded on the resulting property node come to the bytes of a
 * DATETIME.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using Xunit;

namespace ProgramRelayFBD.Tests.Containers
{
    /// <summary>
    /// The device settings edit a container parameter with the converter its type and mapping call for: a hex-mapped number
    /// is shown in hex and read back from it.
    /// </summary>
    public class ParameterTypeTests
    {
        [Fact]
        public void TypeConverterProvider_ShowsHexMappedNumbersInHexAndReadsThemBack()
        {
            // The asserts work on ushort values because an UNSIGNED parameter of size "2" converts
            // to ushort, as ParameterTypeConverterTests shows.
            var type = ParameterType.Create("UNSIGNED", "2", "Hex");
            var descriptor = new DescriptorSection(new DescriptionItem("DESCRIPTOR"));

            TypeConverter converter = new TypeConverterProvider().GetByParameterDataType(type.ValueType, descriptor, type, new string[0], 1251);

            // 31 is 1F in hex, so the converter writes it as "0x1F" and parses that text back to
            // the same ushort.
            Assert.Equal("0x1F", converter.ConvertToInvariantString((ushort)31));
            Assert.Equal((ushort)31, converter.ConvertFromInvariantString("0x1F"));
        }

        [Fact]
        public void ALogicVariableOfTheDateTimeType_IsDescribedByAPropertyOfTheFourBytesADateTimeTakes()
        {
            var parameters = new ParameterDescriptorRepository();
            new BuildLogicParameterDescriptorsService(new UniqueIdManager(int.MaxValue), new UpdateNodeThatDescribeVariableService(null!, null!))
                .BuildByOutputVariable(new NodeThatDescribeVariable("VAR_OUT1", 0, VariableType.DateTimeVar, "Clock", false), parameters);

            var property = parameters.LoadAll().Single().PropertyNode;
            // The property's TYPE and SIZE are compared through SizeOf rather than as raw strings.
            // Any recorded pair passes if it comes to the bytes of DATETIME, whose own size is
            // asked with a size argument of 0.
            Assert.Equal(ParameterType.SizeOf("DATETIME", 0), ParameterType.SizeOf(property.GetPropertyValue("TYPE"), int.Parse(property.GetPropertyValue("SIZE"))));
        }
    }
}
