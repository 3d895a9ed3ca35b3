/*
 * Adds text search to the base variables presenter by passing the grid behavior a predicate that
 * matches each item against the search string.
 */
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.Behaviors;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.MVP;
using Owen.ExternalInterfaces.Validators;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    public abstract class VariablesFilterablePresenter : VariablesBasePresenter
    {
        protected VariablesFilterablePresenter(DrawingDocument document, VariablesPageConfig pageConfig,
            ISaveToFileService saveFileService) : base(document, pageConfig, saveFileService)
        {
        }

        internal void FilteredVariablesByString(DataGridBaseBehavior dataGridBehavior,
            IFilterable<VariableInfoBaseDecorator> source, string criteria)
        {
            // For a null or empty search, Filter receives a null predicate instead of one that
            // calls FilterByString with an empty string.
            if (string.IsNullOrEmpty(criteria))
            {
                dataGridBehavior.Filter(source, null);
                return;
            }

            dataGridBehavior.Filter(source, item => item.FilterByString(criteria));
        }
    }
}
