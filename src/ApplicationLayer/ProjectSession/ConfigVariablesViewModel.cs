/*
 * Holds the variables-table popup size and one column-width configuration per page. UpdateConfigs
 * overwrites the size and merges in new page entries.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSession
{
    /// <summary>
    /// Конфигурации таблицы переменных
    /// </summary>
    public class ConfigVariablesViewModel
    {
        /// <summary>
        /// Keyed by PageName, so each page keeps only its latest configuration.
        /// PageWithColumnsWitdh enumerates the values of this dictionary.
        /// </summary>
        private readonly Dictionary<string, VariablesPageConfig> _pageToConfig = new Dictionary<string, VariablesPageConfig>();

        /// <summary>
        /// Ширина попапа
        /// </summary>
        public int ViewWidth { get; private set; }

        /// <summary>
        /// Высота попапа
        /// </summary>
        public int ViewHeight { get; private set; }

        /// <summary>
        /// Конфигурации страниц
        /// </summary>
        public IEnumerable<VariablesPageConfig> PageWithColumnsWitdh { get { return _pageToConfig.Values; } }

        public void UpdateConfigs(int width, int height, IEnumerable<VariablesPageConfig> newConfigs)
        {
            if (newConfigs == null)
            {
                throw new ArgumentNullException(nameof(newConfigs));
            }

            ViewWidth = width;
            ViewHeight = height;

            // Pages absent from newConfigs keep their earlier entry. When one call repeats a page
            // name, the last entry wins; a null PageName makes the dictionary throw.
            foreach (var pageConfig in newConfigs)
            {
                _pageToConfig[pageConfig.PageName] = pageConfig;
            }
        }
    }
}
