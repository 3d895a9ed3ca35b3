/*
 * Holds a popup message's title, text and optional target, and maps hyperlink keys to commands so
 * that a clicked link runs its command. Equality compares title, converted text and target
 * reference, which lets the popup service recognise duplicates.
 */
using Owen.ExternalInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer
{
	/// <summary>
	/// Сообщение для отображения.
	/// </summary>
	public sealed class MessageItem
	{
		/// <summary>
		/// Заголовок.
		/// </summary>
		public string Title => _title;

		private readonly string _title;

		/// <summary>
		/// Содержание или текст.
		/// </summary>
		public string Message => _message;

		private readonly string _message;

		private readonly object _target;

		private readonly Dictionary<string, ICommand> _hyperLinkCommands;

		/// <summary>
		/// Without links the dictionary is empty and every click is ignored.
		/// </summary>
		public MessageItem(string title, string message, object target = null) : this(title, message, target, Enumerable.Empty<(string item, ICommand)>())
		{
		}

		public MessageItem(string title, string message, object target, IEnumerable<(string hyperLinkKey, ICommand command)> hyperLinkCommands)
		{
			_title = title;
			// Line breaks become HTML breaks for rich text display; Message returns this converted
			// text, and a null message throws here.
			_message = message.Replace(Environment.NewLine, "<br/>");
			_target = target;
			// ToDictionary throws if two links share a key.
			_hyperLinkCommands = hyperLinkCommands.ToDictionary(item => item.hyperLinkKey, item => item.command);
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			if (!(obj is MessageItem messageItem))
			{
				return false;
			}

			// The target is compared by reference through object ==, not by its own Equals.
			return string.Equals(_title, messageItem._title, StringComparison.CurrentCulture) && string.Equals(_message, messageItem._message, StringComparison.CurrentCulture) && _target == messageItem._target;
		}

		public void ExecuteHyperLinkCommand(string url)
		{
			// Clicks on URLs without a registered command are ignored.
			if (!_hyperLinkCommands.TryGetValue(url, out var command))
			{
				return;
			}

			command.Execute();
		}
	}
}
