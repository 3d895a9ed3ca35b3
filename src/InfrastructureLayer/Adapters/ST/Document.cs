using System;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
	public sealed partial class Document : IDocument
	{
		private readonly IHistoryService _historyService;

		/// <summary>
		/// A new id is made for each instance, so two documents for the same function share
		/// FunctionId but differ in UniqueId.
		/// </summary>
		public Guid UniqueId { get; } = Guid.NewGuid();
		public Guid FunctionId { get; }
		public bool IsModified { get; set; }
		public string Title { get; }

		public Document(Guid functionId, IHistoryService historyService)
		{
			// A history service is required. Null is rejected at construction.
			_historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
			FunctionId = functionId;
		}

		public IHistoryService GetHistoryService()
		{
			return _historyService;
		}

		/// <summary>
		/// An ST function has no file of its own; like a macro, its tab gets no tooltip.
		/// </summary>
		public string GetTooltipDocument()
		{
			return null;
		}
	}
}
