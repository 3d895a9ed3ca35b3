using System.ComponentModel;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Edits the network variable of an element by picking it in the network pages of the
    /// variables table: one page per RS-485 slot of the device.
    /// </summary>
    public sealed class NetworkVariableEditor : DialogEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The property panel's site hands the project settings repository to its editors.
            if (context?.Instance is not ElementNetReading.PropertyElementNet property
                || provider?.GetService(typeof(IProjectSettingsModelRepository)) is not IProjectSettingsModelRepository projectSettingsModelRepo)
            {
                return base.EditValue(context, provider, value);
            }
            return base.EditValue(context, provider, EditVariableProperty((BaseVariableInfo)value, property, projectSettingsModelRepo));
        }

        /// <summary>
        /// Returns the picked variable, or the old value when the selection is cancelled; changes
        /// made inside the table to the same variable refresh the property.
        /// </summary>
        internal static BaseVariableInfo EditVariableProperty(BaseVariableInfo value,
            ElementNetReading.PropertyElementNet property, IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            if (property?.ParentElement == null)
                return value;

            var form = FindFormView(property.ParentElement);
            var newVariableInfo = SelectVariable(value, property.ParentElement, form, projectSettingsModelRepo);
            if (newVariableInfo == null)
                return value;

            var newValue = newVariableInfo.InfoVariable;
            if (!ReferenceEquals(value, newValue))
                return newValue;

            if (newVariableInfo.IsModified)
            {
                property.OnPropertyChanged(form);
                property.Refresh();
            }
            return value;
        }

        /// <summary>
        /// Picks the network variable that an element keeps in the program though nothing uses it;
        /// the old value stays when the selection is cancelled.
        /// </summary>
        internal static BaseVariableInfo EditUnusedVariableProperty(BaseVariableInfo value,
            IProjectSettingsModelRepository projectSettingsModelRepo, Element element)
        {
            return SelectVariable(value, element, FindFormView(element), projectSettingsModelRepo)?.InfoVariable ?? value;
        }

        /// <summary>
        /// Throws when the element is on no drawing shown in a form.
        /// </summary>
        private static IFormView FindFormView(Element element)
        {
            return (element.Drawing?.GetMainView()?.GetParents() ?? Enumerable.Empty<Control>())
                   .OfType<IFormView>()
                   .FirstOrDefault()
                   ?? throw new InvalidOperationException();
        }

        /// <summary>
        /// Null when the user cancels. The pages are built per call and always disposed.
        /// </summary>
        private static VariableInfoBaseDecorator? SelectVariable(BaseVariableInfo value, Element element, IFormView form,
            IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            var drawing = element.Drawing as DrawingDocument ?? throw new InvalidOperationException();
            var variablesController = new DocumentVariablesController(drawing.ManagerInfoVariables, projectSettingsModelRepo);
            var tablePages = CreateNetworkPages(form.Presenter, form.Presenter.CreateVariablePageFactory(drawing), drawing,
                variablesController).ToList();
            try
            {
                return form.Presenter.SelectVariableFromTable(tablePages, value, drawing, Properties.Resources.String419, form.Window);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            finally
            {
                foreach (var page in tablePages)
                {
                    page.Dispose();
                }
            }
        }

        /// <summary>
        /// The slot of the relay's own device (Master) gets the page of the variables the relay
        /// gives to the network, any other slot the page of the remote devices' variables.
        /// </summary>
        private static IEnumerable<IVariablesTablePage> CreateNetworkPages(
            InfrastructureLayer.Adapters.FormPresenter presenter, IVariablePageFactory pagesFactory, DrawingDocument drawing,
            DocumentVariablesController variablesController)
        {
            var networkBehavior = new NetworkDataGridDefaultBehavior(drawing.DeviceDescription.Architecture.GetNetworkDescriptions());
            foreach (var item in presenter.SortToSlotNumber(presenter.GetDeviceOptions<IRs485DeviceInfo>()))
            {
                yield return item.Value[0].Mode == Rs485Mode.Master
                    ? pagesFactory.CreateNetworkVariablesPage(networkBehavior, item.Value[0], variablesController)
                    : pagesFactory.CreateRemoteNetworkVaraiblesPage(DataGridDefaultBehavior.Instance, item.Key, item.Value,
                        variablesController);
            }
        }
    }
}
