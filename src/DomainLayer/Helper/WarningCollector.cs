/*
 * Collects distinct warning texts in one process-wide static list; Get returns empty for none, the
 * bare text for one, otherwise numbered entries like "1. a" joined by the separator.
 */
namespace ProgramRelayFBD.DomainLayer.Helper;

public sealed class WarningCollector
{
	private static readonly List<string> _warnings = new List<string>();

	public static void Clear()
	{
		_warnings.Clear();
	}

	public static string Get(string separator)
	{
		return _warnings.Count switch
		{
			0 => string.Empty,
			1 => _warnings[0],
			_ => string.Join(separator, _warnings.Select((string item, int i) => $"{i + 1}. {item}").ToArray()),
		};
	}

	public static void Add(string warning)
	{
		if (_warnings.IndexOf(warning) < 0)
		{
			_warnings.Add(warning);
		}
	}
}
