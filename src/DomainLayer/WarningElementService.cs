/*
 * Highlights a set of diagram elements as warnings and resets them again, acting as a Nevron
 * diagram service that can be started, paused, resumed and stopped. Callers stage elements with
 * AddElement, then CommitElements resets elements no longer staged, makes the staged set current
 * and highlights it while running. Highlighting brings elements to the front and sets their
 * warning state, resetting restores their default state, and both refresh all views when the list
 * is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer
{
    internal sealed class WarningElementService : INService, INReferenceProvider
    {
        private readonly NDrawingDocument _drawingDocument;
        private readonly List<NStyleableElement> _elements;
        private readonly List<NStyleableElement> _temporaryCollection;
        private ServiceStatus _serviceStatus;
        private string _name;

        public WarningElementService(NDrawingDocument drawingDocument)
        {
            _drawingDocument = drawingDocument;
            _elements = new List<NStyleableElement>();
            _temporaryCollection = new List<NStyleableElement>();
            // The status starts at its default value, Running, so this pauses the service until
            // AddElement stages an element and resumes it.
            Pause();
        }

        internal IEnumerable<NStyleableElement> GetHighlightedElements()
        {
            return _elements;
        }

        /// <summary>
        /// Runs the action inside ModifiedService.Pause when the document provides that service,
        /// and calls it directly otherwise; Stop uses it for its reset, while Pause and
        /// CommitElements reset directly.
        /// </summary>
        private void PauseModifiedService(Action action)
        {
            var modifiedService = (ModifiedService) _drawingDocument.GetServiceOfType(typeof(ModifiedService));

            if (modifiedService == null)
            {
                action();
            }
            else
            {
                modifiedService.Pause(action);
            }
        }

        internal void AddElement(NStyleableElement element)
        {
            // Duplicates are ignored, so staging one element twice keeps a single entry. Adding to
            // a paused service resumes it, which highlights the committed list, not the staged
            // one.
            if (_temporaryCollection.IndexOf(element) >= 0)
            {
                return;
            }

            _temporaryCollection.Add(element);
            if (Status == ServiceStatus.Paused)
            {
                Resume();
            }
        }

        internal IEnumerable<INStyleable> CommitElements()
        {
            // Example: committed {A, B} and staged {B, C} give elementsForRemove {A}; A is reset,
            // the list becomes {B, C}, and {A} is returned to the caller.
            var elementsForRemove = _elements.Except(_temporaryCollection).ToArray();
            Reset(elementsForRemove);
            _elements.Clear();
            _elements.AddRange(_temporaryCollection);
            _temporaryCollection.Clear();
            // While paused or stopped the new list is stored but not highlighted; Start or Resume
            // highlights it later.
            if (Status == ServiceStatus.Running)
            {
                Highlight(_elements);
            }
            return elementsForRemove;
        }

        private void Highlight(IEnumerable<NStyleableElement> connectors)
        {
            var elementsForHilight = connectors.ToList();
            NNodeList nodeList = elementsForHilight.ToNNodeList();
            var batch = new NBatchReorder(_drawingDocument, nodeList);
            // Reordering happens only when the batch reports it can bring the nodes forward.
            if (batch.CanBringForward(false))
            {
                batch.BringToFront(false);
            }

            // Only elements implementing ISelectionStyleableElement change state; the others are
            // only reordered.
            foreach (var element in elementsForHilight.OfType<ISelectionStyleableElement>())
            {
                element.SetWarningState();
            }

            if (elementsForHilight.Count > 0)
            {
                _drawingDocument.SmartRefreshAllViews();
            }
        }

        private void Reset(IEnumerable<INStyleable> connectors)
        {
            var resetElements = connectors.ToList();
            foreach (var element in resetElements.OfType<ISelectionStyleableElement>())
            {
                element.SetDefaultState();
            }

            if (resetElements.Count > 0)
            {
                _drawingDocument.SmartRefreshAllViews();
            }
        }

        public object ProvideReference(Type referenceType)
        {
            throw new NotSupportedException();
        }

        public void Start()
        {
            if (Status == ServiceStatus.Running)
            {
                return;
            }

            Highlight(_elements);
            // Start from Stopped or Paused highlights the committed list again; Restart only calls
            // Start, so on a running service it does nothing.
            _serviceStatus = ServiceStatus.Running;
        }

        public void Stop()
        {
            if (Status == ServiceStatus.Stopped)
            {
                return;
            }

            _serviceStatus = ServiceStatus.Stopped;
            PauseModifiedService(() => Reset(_elements));
        }

        public void Pause()
        {
            if (Status != ServiceStatus.Running)
            {
                return;
            }

            Reset(_elements);
            _serviceStatus = ServiceStatus.Paused;
        }

        public void Resume()
        {
            if (Status != ServiceStatus.Paused)
            {
                return;
            }

            Highlight(_elements);
            _serviceStatus = ServiceStatus.Running;
        }

        public void Restart()
        {
            Start();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ServiceStatus Status => _serviceStatus;
    }
}
