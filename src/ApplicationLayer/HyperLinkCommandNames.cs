namespace ProgramRelayFBD.ApplicationLayer
{
	/// <summary>
	/// Содержит команды для гиперссылок
	/// </summary>
	public class HyperLinkCommandNames
	{
		/// <summary>
		/// Показывает макро для редактирования
		/// </summary>
		public const string EditMacroCommandName = "show document";
	}
}
