/*
 * Column widths for one variables-table page, stored as name and width pairs under the page's
 * name.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSession
{
    /// <summary>
    /// Конфигурация страницы таблицы переменных
    /// </summary>
    public class VariablesPageConfig
    {
        public string PageName { get; set; }

        public List<(string, int)> ColumnsWidth { get; set; } = new List<(string, int)>();
    }
}
