/*
 * Holds the plumbing shared by variable-table presenters: a document, a saved page layout and a
 * file-save service, all of which must be non-null at construction. The grid helpers set each
 * column's tooltip from a description attribute on the bound type, build the watermarked name
 * column, apply the saved column widths, and capture the current widths into a new page config.
 * Together, the last two let a page keep its column widths when it is closed and reopened.
 * Subclasses decide how their variables are written to a file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using Owen.ExternalInterfaces.Validators;
using ProgramRelayFBD.MVP;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    public abstract class VariablesBasePresenter
    {
        protected readonly DrawingDocument _document;
        protected readonly ISaveToFileService _saveFileService;

        private readonly VariablesPageConfig _pageConfig;

        internal DrawingDocument Document
        {
            get { return _document; }
        }

        internal abstract void SaveVariablesToFile();

        protected VariablesBasePresenter(DrawingDocument document, VariablesPageConfig pageConfig, ISaveToFileService saveFileService)
        {
            _document = document ?? throw new ArgumentNullException("document");
            _pageConfig = pageConfig ?? throw new ArgumentNullException("pageConfig");
            _saveFileService = saveFileService ?? throw new ArgumentNullException("saveFileService");
        }

        /// <summary>
        /// A column gets a tooltip only when its Name matches a public property of T; every other
        /// column gets an empty tooltip.
        /// </summary>
        public virtual void InitiliazeDataGrid<T>(NDataGridView dataGrid)
        {
            foreach (var column in dataGrid.Columns.OfType<DataGridViewColumn>())
            {
                column.ToolTipText = GetColumnTooltip<T>(column.Name);
            }
        }

        internal DataGridViewColumn GetNameVariableColumn(Font font)
        {
            return new DataGridViewWatermarkColumn(font)
            {
                Name = "NameVariable",
                HeaderText = Resources.String56,
                WatermarkText = Owen.ExternalInterfaces.Properties.Resources.EmptyVariable,
                DataPropertyName = nameof(NetworkVariableDecorator.NameVariable),
                CellTemplate =
                {
                    Style =
                    {
                        Alignment = DataGridViewContentAlignment.MiddleLeft,
                        Padding = new Padding(3, 0, 0, 0)
                    }
                }
            };
        }

        /// <summary>
        /// Returns the MyDescriptionAttribute text of the property named columnName, or an empty
        /// string when that property or attribute is missing.
        /// </summary>
        protected string GetColumnTooltip<T>(string columnName)
        {
            var property = typeof(T).GetProperty(columnName);

            return property == null
                ? string.Empty
                : (Attribute.GetCustomAttribute(property,
                    typeof(MyDescriptionAttribute)) as MyDescriptionAttribute)?.Description ?? string.Empty;
        }

        /// <summary>
        /// Only existing names that start with baseName are passed to GetIndexedNameService, which
        /// picks the next indexed name from them.
        /// </summary>
        internal string GetNextIndexedVariableName(string baseName)
        {
            var names = Document.GetVariableDescriptors(d => d.NameVariable.StartsWith(baseName)).Select(bvi => bvi.NameVariable);

            var getIndexedNameService = new GetIndexedNameService();
            return getIndexedNameService.Get(names, baseName);
        }

        internal void SetColumnsWidth(DataGridView dataGrid)
        {
            foreach (DataGridViewColumn column in dataGrid.Columns)
            {
                // ColumnsWidth holds (name, width) pairs. When no pair matches, FirstOrDefault
                // returns the default tuple, whose null name fails the check below, so the column
                // keeps its current width.
                var columnWidth = _pageConfig.ColumnsWidth
                    .FirstOrDefault(c => c.Item1 == column.Name);

                if (!string.IsNullOrEmpty(columnWidth.Item1))
                {
                    column.Width = columnWidth.Item2;
                }
            }
        }

        /// <summary>
        /// Records every column's name and width under pageName, in the form that SetColumnsWidth
        /// reads back.
        /// </summary>
        internal VariablesPageConfig CreateCurrentPageConfig(DataGridView dataGrid, string pageName)
        {
            var currentColumnsWidth = dataGrid.Columns
                .OfType<DataGridViewColumn>()
                .Select(c => (c.Name, c.Width))
                .ToList();

            return new VariablesPageConfig
            {
                PageName = pageName,
                ColumnsWidth = currentColumnsWidth
            };
        }
    }
}
