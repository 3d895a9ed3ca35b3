/*
 * Finds an element by unique id in the drawing's active layer, highlights it and scrolls the main
 * view to it. It runs as a service that can be started, paused, resumed and stopped. Found
 * elements accumulate in a list. Highlighting runs only while Active, and each path that leaves
 * Active or clears results calls HandleLost on the stored elements first. Start re-highlights them
 * and scrolls to the first.
 */
using Nevron.Dom;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Services
{
	public class SearchService : INService, IDisposable
	{
		private readonly NDrawingDocument _drawingDocument;
		private ServiceStatus _serviceStatus;
		private bool _disposed;
		private string _name;

		private readonly List<ISearchableElement> _foundElements = new List<ISearchableElement>();

		public SearchService(NDrawingDocument document)
		{
			_drawingDocument = document;
		}

		public void FindElementById(Guid elementId)
		{
			var foundElem = _drawingDocument.ActiveLayer.Nodes.OfType<ISearchableElement>()
				.FirstOrDefault(el => el.UniqueId.Equals(elementId));

			// An unknown id leaves the list and the view unchanged.
			if (foundElem == null)
				return;

			UpdateFoundCollection(foundElem);
		}

		private void UpdateFoundCollection(ISearchableElement element)
		{
			// Results accumulate: earlier finds stay highlighted until ClearResults, and an
			// element found twice is stored twice.
			_foundElements.Add(element);
			HiglightElements();
			// Scrolling happens even when the service is not Active, though highlighting is then
			// skipped.
			ScrollToElement(element.UniqueId);
		}
		
		public void ClearResults()
		{
			ResetHigliht();
			_foundElements.Clear();
		}

		private void ScrollToElement(Guid elementId)
		{
			var view = _drawingDocument.GetMainView();
			view.ScrollClientRectangleToNode(elementId);
			view.SmartRefresh();
		}

		private void HiglightElements()
		{
			if (_serviceStatus != ServiceStatus.Active)
				return;

			foreach (var element in _foundElements)
			{
				element.HandleFound();
			}
		}

		private void ResetHigliht()
		{
			foreach (var element in _foundElements)
			{
				element.HandleLost();
			}
		}

		#region INService

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public ServiceStatus Status { get { return _serviceStatus; } }

		public object ProvideReference(Type referenceType)
		{
			// No references are offered to other services.
			return null;
		}

		public void Start()
		{
			if (_serviceStatus == ServiceStatus.Active)
				return;

			// The status becomes Active first, as HiglightElements returns early unless Active.
			_serviceStatus = ServiceStatus.Active;

			if (_foundElements.Any())
			{
				HiglightElements();
				ScrollToElement(_foundElements.First().UniqueId);
			}
		}

		public void Stop()
		{
			if (_serviceStatus == ServiceStatus.Stopped)
				return;

			ClearResults();
			_serviceStatus = ServiceStatus.Stopped;
		}

		public void Pause()
		{
			if (_serviceStatus != ServiceStatus.Active)
				return;

			ResetHigliht();
			_serviceStatus = ServiceStatus.Paused;
		}

		public void Resume()
		{
			if (_serviceStatus != ServiceStatus.Paused)
				return;

			_serviceStatus = ServiceStatus.Active;
			HiglightElements();
		}
		
		public void Restart()
		{
			ClearResults();
			// The list is empty after ClearResults, so Active is set directly with nothing to
			// re-highlight or scroll to.
			_serviceStatus = ServiceStatus.Active;
		}

		public void Dispose()
		{
			if (_disposed)
				return;

			_disposed = true;

			ClearResults();
		}

		#endregion
	}
}
