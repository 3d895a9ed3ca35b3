/*
 * Supplies the inherited drop-down with ElementRetainReading shapes from the active layer of the
 * current drawing. The class is marked obsolete.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD
{
    [Obsolete("Устарело")]
    class ElementRetainEditor : ElementVarStoreEditor
    {
        protected override IEnumerable GetElements(ITypeDescriptorContext context)
        {
            var form = Program.MainForm;
            var document = form.GetActiveDocument<Nevron.Diagram.NDrawingDocument>();
            // With no active drawing, the sequence is empty and the drop-down opens with no
            // entries.
            if (document != null)
            {
                var children = document.ActiveLayer.Children(new Nevron.Filters.NInstanceOfTypeFilter(typeof(ElementRetainReading)));
                foreach (Element elementVarStore in children)
                {
                    // Elements whose text form is null or empty are left out of the list.
                    if (!string.IsNullOrEmpty(elementVarStore.ToString()))
                        yield return elementVarStore;
                }
            }
        }
    }
}
