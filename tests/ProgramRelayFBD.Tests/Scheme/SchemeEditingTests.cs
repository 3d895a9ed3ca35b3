using ProgramRelayFBD.Factories;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// Placing blocks: a block dropped from the library is a copy with parameters of its own.
    /// </summary>
    public class SchemeEditingTests
    {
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
    }
}
