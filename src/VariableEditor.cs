/*
 * A modal editor that lets the user pick a variable for a function-block property from table pages
 * built by the form's presenter. EditVariableProperty finds the form view that hosts the element's
 * drawing and builds a RAM page, plus a service page when the factory returns one. It then passes
 * the pages to SelectVariableFromTable. A different variable becomes the new value. The same
 * variable keeps the value and, if it was modified, notifies the form and refreshes the element.
 */
using Nevron.UI.WinForm.Controls;
using ProgrammableRelayFb = Owen.ProgrammableRelay.FB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using static ProgramRelayFBD.Element;

namespace ProgramRelayFBD
{
    public sealed class VariableEditor : DialogEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // When the instance is not a PropertyElement, EditVariableProperty returns the value
            // untouched.
            return base.EditValue(context, provider, EditVariableProperty((BaseVariableInfo) value, context.Instance as PropertyElement));
        }

        internal static BaseVariableInfo EditVariableProperty(BaseVariableInfo value, PropertyElement propertyElement)
        {
            if (propertyElement?.ParentElement == null)
                return value;

            // A missing drawing, main view or form view throws instead of silently keeping the
            // value.
            var form = (propertyElement.ParentElement.Drawing?.GetMainView()?.GetParents() ?? Enumerable.Empty<Control>())
                .OfType<IFormView>()
                .FirstOrDefault()
                ?? throw new InvalidOperationException();

            var drawing = propertyElement.ParentElement.Drawing as DrawingDocument
                          ?? throw new InvalidOperationException();

            var pagesFactory = form.Presenter.CreateVariablePageFactory(drawing);

            // ToList builds the pages now, so the finally block disposes exactly the pages that
            // were shown.
            var tablePages = CreateTableVariablesPage(pagesFactory, propertyElement.ParentElement.TypeFB).ToList();
            try
            {
                var newVariableInfo = form.Presenter.SelectVariableFromTable(tablePages, value, drawing, Properties.Resources.String419, form.Window);

                var newValue = newVariableInfo.InfoVariable;
                // Reference comparison: any other object counts as a new selection, even if it
                // describes the same variable.
                if (!ReferenceEquals(value, newValue))
                    return newValue;

                if (newVariableInfo.IsModified)
                {
                    propertyElement.OnPropertyChanged(form);
                    propertyElement.Refresh();
                }

                return value;
            }
            catch (OperationCanceledException)
            {
                return value;
            }
            finally
            {
                foreach (var page in tablePages)
                {
                    page.Dispose();
                }
            }
        }

        private static IEnumerable<IVariablesTablePage> CreateTableVariablesPage(
            IVariablePageFactory pagesFactory, ProgrammableRelayFb elementTypeFb)
        {
            yield return pagesFactory.CreateRamVariablesPage(DataGridDefaultBehavior.Instance, VariablePageMode.Default);
            // The flag is true only for the FBEvents block type. A null page means this element
            // gets no service tab.
            var servicePage = pagesFactory.CreateServiceVariablesPage(elementTypeFb == ProgrammableRelayFb.FBEvents);
            if (servicePage != null)
                yield return servicePage;
        }
    }
}
