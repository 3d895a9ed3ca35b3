using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// File > New with Relay 12A, whose description names no input and output factory: the default factory gives the
    /// scheme a discrete or an analog input or output element for each pin, as the pin's type says, and an analog pin
    /// carries an analog value. An analog input's range, saved and opened again, takes a new minimum within it.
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

        [Fact]
        public async Task AnalogInputsRange_SavedAndOpenedAgain_TakesAMinimumWithinIt()
        {
            var relay12a = ShippedDevices.Load("relay12a.tag");
            var project = new DrawingDocument.Builder<DrawingDocument>(relay12a).GetResult();
            // AI9 as the default factory makes it, with a 4 to 20 range typed in the properties panel.
            var ai9 = ElementInputAnalogue.Create(relay12a.InputDescriptions[8], 8, 0, new NPointF(0, 0),
                new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, 10f, null, relay12a.InputDescriptions[8].PinType, 10f));
            project.ActiveLayer.AddChild(ai9);
            Type(ai9, "MaximumMeasuring", "20");
            Type(ai9, "MinimumMeasuring", "4");
            var opened = (await SchemeRoundTripTests.SavedAndOpened(project))!;

            var input = opened.ActiveLayer.Nodes.OfType<ElementInputAnalogue>().First();
            Type(input, "MinimumMeasuring", "5");

            Assert.Equal(5f, ((ElementInputAnalogue.PropertyInputAnalogue)input.Property).MinimumMeasuring.Value);
        }

        /// <summary>A value typed in the properties panel: its converter gives a new holder, which the grid hands to the setter.</summary>
        private static void Type(ElementInputAnalogue input, string row, string typed)
        {
            var property = TypeDescriptor.GetProperties(typeof(ElementInputAnalogue.PropertyInputAnalogue))[row];
            var context = Fake.Of<ITypeDescriptorContext>(new Dictionary<string, object> { ["get_PropertyDescriptor"] = property, ["get_Instance"] = input.Property });
            property.SetValue(input.Property, property.Converter.ConvertFrom(context, CultureInfo.InvariantCulture, typed));
        }
    }
}
