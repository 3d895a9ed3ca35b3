using System;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// Placing and wiring blocks: a device's discrete pin is built with the default line type, a floating pin is reset to the
    /// untyped line (-1), a block dropped from the library is a copy with parameters of its own, and a connector taken off
    /// the scheme (a replaced macro's) leaves the input it fed.
    /// </summary>
    public class SchemeEditingTests
    {
        [Fact]
        public void LineTypesThatPinsAreBuiltAndResetWith_AreLineTypes()
        {
            var port = new PortConnection(Guid.NewGuid(), "I1", PointIndexMode.Last, 0, PortType.Output, default(VariableType));

            port.TypeLine = default(VariableType);
            Assert.Equal(VariableType.Bool, port.TypeLine);

            port.TypeLine = (VariableType)(-1);
            Assert.True(port.IsTypeCompatible(VariableType.Float));
        }

        [Fact]
        public void BlockCopiedFromTheLibrary_KeepsItsOwnParameters()
        {
            var master = new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>());
            master.Initialize();

            var copy = (ElementTimerTON)master.Clone();
            ((ElementTimerTON.PropertyElementTON)copy.Property).TimeImpulse.SetValue("5");

            Assert.NotSame(master.Property, copy.Property);
            Assert.Same(copy, copy.Property.ParentElement);
            Assert.Equal("0", ((ElementTimerTON.PropertyElementTON)master.Property).TimeImpulse.ToString());
        }

        [Fact]
        public void ConnectorRemovedFromTheScheme_LeavesTheInputItFed()
        {
            var layer = new NLayer();
            var from = new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>());
            var to = new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>());
            from.Initialize();
            to.Initialize();
            layer.AddChild(from);
            layer.AddChild(to);
            var output = from.Ports.Nodes.OfType<PortConnection>().First(p => p.TypePort == PortType.Output);
            var input = to.Ports.Nodes.OfType<PortConnection>().First(p => p.TypePort == PortType.Input);
            var connector = Connector.Factory.Create(new[] { output.Location, input.Location }, output, input, false);
            layer.AddChild(connector);
            connector.ConnectTo(output, input);
            Assert.Single(input.Plugs);

            layer.RemoveChild(connector);

            Assert.Empty(input.Plugs);
        }
    }
}
