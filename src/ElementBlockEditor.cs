/*
 * Narrows the inherited drop-down to ElementBlock shapes on the active layer of the current
 * drawing. A block is kept only if it has at least one non-empty function-block variable name for
 * the direction the edited element needs.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Nevron.Filters;
using static ProgramRelayFBD.Element;

namespace ProgramRelayFBD
{
    class ElementBlockEditor : ElementVarStoreEditor
    {
        protected override IEnumerable GetElements(ITypeDescriptorContext context)
        {
            var form = Program.MainForm;
            var document = form.GetActiveDocument<Nevron.Diagram.NDrawingDocument>();
            if (document == null)
                yield break;

            var propertyElement = (PropertyElement)context.Instance;
            // This is an exact type match. Only a parent of type ElementStoreFB itself selects
            // store names; any other parent type, derived ones included, selects load names.
            var isStored = propertyElement.ParentElement.GetType() == typeof(ElementStoreFB);
            foreach (ElementBlock elementVarStore in document.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(ElementBlock))))
            {
                var variables = isStored ? elementVarStore.StoreVariableFbNames : elementVarStore.LoadVariableFbNames;
                if (variables == null)
                    continue;

                // Skips blocks whose name list is empty or holds only null or empty names.
                if (!variables.Exists(item => !string.IsNullOrEmpty(item)))
                    continue;

                yield return elementVarStore;
            }
        }
    }
}
