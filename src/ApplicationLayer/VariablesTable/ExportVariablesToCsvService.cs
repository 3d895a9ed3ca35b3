/*
 * Writes variables as CSV text. The converter's header comes first, then one converted line per
 * variable in enumeration order. The whole text goes to the save service with the "csv" extension.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public sealed class ExportVariablesToCsvService<T> : IExportVariablesToCsvService<T> where T : BaseVariableInfo
    {
        private readonly IVariablesToCsvConverter<T> _variablesToCsvConverter;

        public ExportVariablesToCsvService(IVariablesToCsvConverter<T> variablesToCsvConverter)
        {
            _variablesToCsvConverter = variablesToCsvConverter ?? throw new ArgumentNullException(nameof(variablesToCsvConverter));
        }

        public void ExportToFile(IEnumerable<T> variables, string fileName, ISaveToFileService saveFileService)
        {
            // An empty sequence still produces a file holding the header line. AppendLine ends
            // each line with Environment.NewLine.
            var builder = new StringBuilder();
            builder.AppendLine(_variablesToCsvConverter.Header);
            foreach (var variable in variables)
                builder.AppendLine(_variablesToCsvConverter.ConvertTo(variable));

            saveFileService.SaveTextToFileAs(builder.ToString(), fileName, "csv", null);
        }
    }
}
