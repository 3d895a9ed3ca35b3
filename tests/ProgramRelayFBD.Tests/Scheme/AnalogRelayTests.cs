using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// File > New with Relay 12A, whose description names no input and output factory: the default factory gives the
    /// scheme a discrete or an analog input or output element for each pin, as the pin's type says, and an analog pin
    /// carries an analog value.
    /// </summary>
    public class AnalogRelayTests
    {
        [Fact]
        public void NewProject_GetsADiscreteOrAnAnalogElementForEachPin_AsItsTypeSays()
        {
            var relay12a = ShippedDevices.Load("relay12a.tag");

            var project = ProjectFactory.Create(relay12a, new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            project.CreateInputsOutputs();

            var elements = project.ActiveLayer.Nodes.OfType<Element>().ToList();
            IEnumerable<string> Pins(Type type) => elements.Where(e => e.GetType() == type).Select(e => e.Title).ToList();
            Assert.Equal(Enumerable.Range(1, 8).Select(i => "I" + i), Pins(typeof(ElementInput)));
            Assert.Equal(new[] { "AI9", "AI10", "AI11", "AI12" }, Pins(typeof(ElementInputAnalogue)));
            Assert.Equal(Enumerable.Range(1, 8).Select(i => "Q" + i), Pins(typeof(ElementOutput)));
            Assert.Equal(new[] { "AO9", "AO10" }, Pins(typeof(ElementOutputAnalogue)));
            var discrete = ((IVariableDescriptorContainer)elements.OfType<ElementOutput>().First()).GetVariableDescriptors().Single().TypeVariable;
            Assert.All(elements.Where(e => e is ElementInputAnalogue || e is ElementOutputAnalogue),
                e => Assert.NotEqual(discrete, ((IVariableDescriptorContainer)e).GetVariableDescriptors().Single().TypeVariable));
        }
    }
}
