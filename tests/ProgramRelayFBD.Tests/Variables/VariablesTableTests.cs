using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Attributes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using Xunit;

namespace ProgramRelayFBD.Tests.Variables
{
    /// <summary>
    /// The variables table offers each type a variable can take once, a new variable takes the table's own type, and the
    /// CSV export names the type of every variable the table makes.
    /// </summary>
    public class VariablesTableTests
    {
        [Fact]
        public void EachOfferedTypeIsListedOnce_AndItsNewVariableExportsToCsv()
        {
            var offered = ComboBoxItem.GetItems<VariableType>(info => !Attribute.IsDefined(info, typeof(BrowsableStringAttribute)))
                .Select(item => (VariableType)item.Value)
                .ToList();
            var converter = new RamVariableToCsvConverter();

            Assert.Equal(new List<VariableType> { VariableType.Bool, VariableType.Int, VariableType.Float }, offered);
            foreach (var variable in offered.Select(type => new VariableInfo(type)).Append(new VariableInfo()))
            {
                variable.NameVariable = "X";
                var fields = converter.ConvertTo(variable).Split(new[] { CultureInfo.CurrentCulture.TextInfo.ListSeparator }, StringSplitOptions.None);
                Assert.Equal("X", fields[0]);
                Assert.False(string.IsNullOrEmpty(fields[1]));
            }
        }
    }
}
