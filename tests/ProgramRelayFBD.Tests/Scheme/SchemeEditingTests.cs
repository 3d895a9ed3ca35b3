using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// Placing blocks: a block dropped from the library is a copy with parameters of its own; Write to FB takes the block
    /// picked in its Function block drop-down.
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

        [Fact]
        public void WriteToFb_TakesTheBlockPickedInItsDropDown()
        {
            var document = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            var ton = new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>());
            ton.Initialize();
            document.ActiveLayer.AddChild(ton);
            var write = ElementStoreFB.Create("Write to FB");
            document.ActiveLayer.AddChild(write);
            var property = (ElementLoadFB.PropertyElementLoadFB)write.Property;

            // The property grid sets what the drop-down's editor returns.
            property.ReferenceToElement = (Element)new SchemeBlocks(ton).EditValue(new PickingFirst(), property.ReferenceToElement);

            Assert.Same(ton, property.ReferenceToElement);
        }

        /// <summary>The drop-down's editor with the scheme's blocks, which ElementBlockEditor finds in the main window's document.</summary>
        private sealed class SchemeBlocks : ElementVarStoreEditor
        {
            private readonly Element[] _blocks;

            public SchemeBlocks(params Element[] blocks) => _blocks = blocks;

            protected override IEnumerable GetElements(ITypeDescriptorContext context) => _blocks;
        }

        /// <summary>The grid's drop-down where the user clicks the first item.</summary>
        private sealed class PickingFirst : IServiceProvider, IWindowsFormsEditorService
        {
            public object GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null!;

            public void DropDownControl(Control control) => ((ListBox)control).SelectedIndex = 0;

            public void CloseDropDown() { }

            public DialogResult ShowDialog(Form dialog) => throw new NotSupportedException();
        }
    }
}
