using System;
using CommandProcessor;
using Owen.ExternalInterfaces.Interfaces;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
	/// <summary>
	/// The undo history of a function's editor: the ST add-on keeps it and says when undo and redo
	/// become possible; undo and redo are asked of it.
	/// </summary>
	public sealed class HistoryService : IHistoryService
	{
		private readonly Guid _functionId;
		private readonly ICommandProcessor _stContextProcessor;
		private bool _canUndo;
		private bool _canRedo;

		public HistoryService(Guid functionId, ICommandProcessor stContextProcessor)
		{
			_functionId = functionId;
			_stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
		}

		public bool CanUndo() => _canUndo;

		public bool CanRedo() => _canRedo;

		public void Undo()
		{
			_stContextProcessor.Handle(new UndoCommand(_functionId)).ThrowIfCommandExecutedWithException();
		}

		public void Redo()
		{
			_stContextProcessor.Handle(new RedoCommand(_functionId)).ThrowIfCommandExecutedWithException();
		}

		internal void ChangeUndoAvailability(bool isAvailable) => _canUndo = isAvailable;

		internal void ChangeRedoAvailability(bool isAvailable) => _canRedo = isAvailable;
	}
}
