namespace ProgramRelayFBD.ApplicationLayer
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Обертка для получения имени с индексом
	/// </summary>
	public sealed class GetIndexedNameService
	{
		/// <summary>
		/// Поиск первого свободного порядкового номера среди имен
		/// </summary>
		/// <param name="names">Список имен</param>
		/// <param name="baseName">Шаблон имени</param>
		/// <returns>Возвращает имя с порядковым номером</returns>
		public string Get(IEnumerable<string> names, string baseName)
		{
			var freeIndex = FindFreeIndexInNames(names, baseName);
			// Index 0 means the bare base name is free; otherwise a suffix is added, e.g. "Block"
			// with "Block" and "Block-1" taken gives "Block-2".
			return (freeIndex != 0) ? $"{baseName}-{freeIndex}" : baseName;
		}

		/// <summary>
		/// Поиск свободного порядкового номера среди имен по шаблону
		/// </summary>
		/// <param name="names">Список имен</param>
		/// <param name="baseName">Шаблон имени</param>
		/// <returns>Возвращает индекс имени</returns>
		private static int FindFreeIndexInNames(IEnumerable<string> names, string baseName, int startIndex = 0)
		{
			// baseName goes into the pattern unescaped, so regex characters in it change the
			// match. A match without digits, including the bare name, counts as index 0.
			var matches = names
				.SelectMany(n => Regex.Matches(n, baseName + @"\s*-\s*(\d*)|" + baseName, RegexOptions.Compiled).Cast<Match>())
				.Select(item => int.TryParse(item.Groups[1].Value, out var index) ? index : 0)
				.OrderBy(item => item)
				.ToList();

			// Returns the lowest index not taken, not one above the highest; gaps get reused.
			for(var i = startIndex; i < 99999; i++)
			{
				if(matches.IndexOf(i) < 0)
					return i;
			}

			throw new InvalidOperationException();
		}
	}
}
