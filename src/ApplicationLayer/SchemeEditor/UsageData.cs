/*
 * Immutable result of a usage check: the element's path, copied into an array, and the command
 * that shows where the element is used.
 */
using Owen.ExternalInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Контейнер данных для использования результата проверки
    /// </summary>
    public sealed class UsageData
    {
        /// <summary>
        /// Путь к элементу
        /// </summary>
        public string[] Path { get; }

        /// <summary>
        /// Команда, показывающая место использование
        /// </summary>
        public ICommand ShowUsageCommand { get; }

        /// <summary>
        /// Контейнер данных для использования результата проверки <see cref="UsageData"/>
        /// </summary>
        /// <param name="path">Путь к элементу.</param>
        /// <param name="showUsageCommand">Команда, показывающая место использования.</param>
        /// <exception cref="ArgumentException">Пути не должно содержать null</exception>
        public UsageData(IEnumerable<string> path, ICommand showUsageCommand)
        {
            // Copied before validation, so later changes to the caller's sequence do not affect
            // it. A null segment throws ArgumentException, and a null path fails in ToArray.
            Path = path.ToArray();
            if (Path.Any(item => item == null))
            {
                throw new ArgumentException("path");
            }

            // Stored as given, without a null check.
            ShowUsageCommand = showUsageCommand;
        }
    }
}
