using System;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// The pin of a module's input follows a parameter of the module: the module's description matches parameter values to
    /// pin types, and choosing a value sets the pin to its type.
    /// </summary>
    public class ModulePinTypeTests
    {
        private static readonly VariableTypeExtension InputKind = new()
        {
            Name = "InputKind",
            Matches =
            {
                new VariableTypeExtension.ValueToType { Value = "Discrete", ToType = "DISCRETE" },
                new VariableTypeExtension.ValueToType { Value = "Analog", ToType = "FLOAT" },
                new VariableTypeExtension.ValueToType { Value = "Counter", ToType = "Thermocouple" }
            }
        };

        [Fact]
        public void ChosenValueGivesItsPinType_WhateverTheCaseOfValueAndTypeName()
        {
            var service = new GetPinTypeService();

            Assert.Equal(VariableType.Float, service.GetByParameterValue("analog", InputKind));
            Assert.Equal(VariableType.Discrete, service.GetByParameterValue("discrete", InputKind));
        }

        [Fact]
        public void ValueMatchedToAnUnknownTypeName_IsRefused()
        {
            Assert.Throws<NotSupportedException>(() => new GetPinTypeService().GetByParameterValue("Counter", InputKind));
        }
    }
}
