/*
 * Backs the enum-value drop-down editor. It turns (number, text) pairs into a BindingList of
 * ListStringItemViewModel rows for the grid, supplies the grid's two columns, and answers the
 * view's questions about adding and deleting rows. Each row gets the presenter as its service
 * provider, so the row's validation attributes can fetch the code-page validator through
 * GetService.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Owen.ExternalInterfaces.Behaviors;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    internal sealed class ListStringEditorPresenter : IServiceProvider
    {
        public BindingList<ListStringItemViewModel> SourceList { get; }


        private readonly IValidateTextByCodePageService _validateTextByCodePage;

        public ListStringEditorPresenter(IEnumerable<(ushort number, string value)> sourceList, IValidateTextByCodePageService validateTextByCodePage)
        {
            SourceList = new BindingList<ListStringItemViewModel>((from element in sourceList
                                                                  select new ListStringItemViewModel(element.number.ToString(), element.value, this)).ToList());
            _validateTextByCodePage = validateTextByCodePage;
            // Subscribed after the initial rows are built, so the incoming numbers are kept as
            // given until the first deletion, which renumbers every row from 0.
            SourceList.ListChanged += (_, args) =>
            {
                if (args.ListChangedType != ListChangedType.ItemDeleted)
                {
                    return;
                }
                RecalculateNumbers();
            };
        }

        public IEnumerable<object> GetColumns()
        {
            string nameOfColumn = nameof(ListStringItemViewModel.Number);
            yield return new DataGridViewTextBoxColumn
            {
                DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight },
                DataPropertyName = nameOfColumn,
                Name = Properties.Resources.ValueString,
                ReadOnly = true
            };
            nameOfColumn = nameof(ListStringItemViewModel.Value);
            yield return new DataGridViewTextBoxColumn { DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleLeft }, DataPropertyName = nameOfColumn, Name = Properties.Resources.DefaultMappingParameterEnumValue };
        }

        public void AddNewItem()
        {
            // An empty list reads as 0. Adding stops once the last number is 65535, the ushort
            // maximum. A new row's number is the current count, e.g. rows 0, 1, 2 give new row 3,
            // and its value starts null.
            if (ushort.Parse(SourceList.LastOrDefault()?.Number ?? "0") >= ushort.MaxValue)
            {
                return;
            }
            SourceList.Add(new ListStringItemViewModel(SourceList.Count.ToString(), null, this));
        }

        public bool IsPropertyValue(string propertyName)
        {
            return string.Equals(nameof(ListStringItemViewModel.Value), propertyName, StringComparison.InvariantCulture);
        }

        public bool IsLastRow()
        {
            // Counts rows whose value is not blank; the view cancels any row deletion while
            // exactly one such row remains.
            return SourceList.Count(lsivm => !string.IsNullOrWhiteSpace(lsivm.Value)) == 1;
        }
        public object GetService(Type serviceType)
        {
            if (serviceType.IsAssignableFrom(typeof(IValidateTextByCodePageService)))
            {
                return _validateTextByCodePage;
            }

            throw new NotSupportedException();
        }

        private void RecalculateNumbers()
        {
            // Writes the numbers directly, without validation or PropertyChanged, leaving the rows
            // numbered 0 to Count-1 in list order.
            for (ushort index = 0; index < SourceList.Count; ++index)
            {
                SourceList[index].UpdateNumberWithoutValidation(index.ToString());
            }
        }
    }
}
