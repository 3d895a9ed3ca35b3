using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using Xunit;

namespace ProgramRelayFBD.Tests.Variables
{
    /// <summary>
    /// The variables table of a relay's project offers each type a variable can take once, and its CSV export names the
    /// type of every variable made with one of them as the table's type column names it.
    /// </summary>
    public class VariablesTableTests
    {
        /// <summary>Keeps the text the table saves.</summary>
        private sealed class SavedText : ISaveToFileService
        {
            public string Text { get; private set; } = string.Empty;

            public void SaveTextToFileAs(string text, string fileName, string fileExtension, Encoding encoding = null) => Text = text;
        }

        [Fact]
        public void EachOfferedTypeIsListedOnce_AndExportsToCsvUnderItsName()
        {
            var description = ShippedDevices.Load("relay8.tag");
            var document = new DrawingDocument.Builder<DrawingDocument>(description).GetResult();
            var saved = new SavedText();
            var presenter = new VariablesPresenter(document, new VariablesPageConfig(), saved);

            var offered = ((IEnumerable<ComboBoxItem>)presenter.GetTypeVariableColumn().DataSource).ToList();
            Assert.Equal(3, offered.Select(item => item.Value).Distinct().Count());
            Assert.Equal(offered.Count, offered.Select(item => item.Name).Distinct().Count());
            foreach (var (item, index) in offered.Select((item, index) => (item, index)))
                document.ManagerInfoVariables.Add(new VariableInfo((VariableType)item.Value) { NameVariable = "V" + index });
            presenter.SaveVariablesToFile();

            var rows = saved.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Skip(1)
                .Select(row => row.Split(new[] { CultureInfo.CurrentCulture.TextInfo.ListSeparator }, StringSplitOptions.None)).ToList();
            Assert.Equal(offered.Select((item, index) => ("V" + index, item.Name)), rows.Select(fields => (fields[0], fields[1])));
        }
    }
}
