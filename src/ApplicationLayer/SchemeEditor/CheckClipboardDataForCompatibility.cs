/*
 * Decides whether clipboard data can be used by comparing only major and minor versions.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	/// <summary>
	/// Проверка совместимости данных с текущим экземпляром.
	/// </summary>
	sealed class CheckClipboardDataForCompatibility
	{
		public bool CheckByVersion(Version clipboardVersion, Version current)
		{
			// Build and revision are dropped: clipboard 2.3.9 against current 2.3.1 gives true,
			// 2.4 against 2.3 gives false.
			var first = new Version(clipboardVersion.Major, clipboardVersion.Minor);
			var second = new Version(current.Major, current.Minor);
			var compareResult = first.CompareTo(second);

			return compareResult <= 0;
        }
    }
}
