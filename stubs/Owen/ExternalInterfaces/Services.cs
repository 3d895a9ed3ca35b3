// Stand-in for the maker's document services and diagram helpers (Owen.ExternalInterfaces): the modification watcher, pausing services, node lists and port checks.
using System.Drawing;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;

namespace Owen.ExternalInterfaces
{
    /// <summary>
    /// Keeps the handlers told of a document's modifications while it runs: started, it attaches them to the document;
    /// paused or stopped, it detaches them, so changes made meanwhile do not mark the project as modified.
    /// </summary>
    public class ModifiedService : INService
    {
        private readonly NDocument _document;
        private readonly IModifiedEventHandler[] _handlers;

        public ModifiedService(NDocument document, IEnumerable<IModifiedEventHandler> handlers)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
            _handlers = handlers.ToArray();
        }

        public string Name { get; set; } = nameof(ModifiedService);

        public ServiceStatus Status { get; private set; } = ServiceStatus.Stopped;

        public void Start()
        {
            if (Status == ServiceStatus.Stopped)
            {
                Attach();
            }
            Status = ServiceStatus.Started;
        }

        public void Stop()
        {
            if (Status == ServiceStatus.Started)
            {
                Detach();
            }
            Status = ServiceStatus.Stopped;
        }

        public void Pause()
        {
            if (Status == ServiceStatus.Started)
            {
                Detach();
                Status = ServiceStatus.Paused;
            }
        }

        public void Resume()
        {
            if (Status == ServiceStatus.Paused)
            {
                Attach();
                Status = ServiceStatus.Started;
            }
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        /// <summary>Runs the action with the service paused, and resumes it afterwards if it ran before.</summary>
        public void Pause(Action action)
        {
            var status = this.PauseEx();
            try
            {
                action();
            }
            finally
            {
                this.ResumeEx(status);
            }
        }

        public object ProvideReference(Type referenceType) => referenceType.IsInstanceOfType(this) ? this : null;

        /// <summary>Tells the handlers that the document was modified, unless the service is paused or stopped.</summary>
        public void Signal()
        {
            if (Status == ServiceStatus.Started && _document is NDrawingDocument drawing)
            {
                foreach (var handler in _handlers)
                {
                    handler.PerformModifiedHandler(drawing);
                }
            }
        }

        private void Attach()
        {
            if (_document is NDrawingDocument drawing)
            {
                foreach (var handler in _handlers)
                {
                    handler.AttachToModifiedEvent(drawing);
                }
            }
        }

        private void Detach()
        {
            if (_document is NDrawingDocument drawing)
            {
                foreach (var handler in _handlers)
                {
                    handler.DetachFromModifiedEvent(drawing);
                }
            }
        }
    }

    /// <summary>Helpers over the diagram library.</summary>
    public static class ExtensionNevronMethods
    {
        /// <summary>Pauses a running service and returns the status it had, for <see cref="ResumeEx"/>.</summary>
        public static ServiceStatus PauseEx(this INDocumentService service)
        {
            var status = service.Status;
            if (status != ServiceStatus.Paused && status != ServiceStatus.Stopped)
            {
                service.Pause();
            }
            return status;
        }

        /// <summary>Resumes a service that <see cref="PauseEx"/> paused, unless it was not running then.</summary>
        public static void ResumeEx(this INDocumentService service, ServiceStatus previousStatus)
        {
            if (previousStatus != ServiceStatus.Paused && previousStatus != ServiceStatus.Stopped)
            {
                service.Resume();
            }
        }

        /// <summary>Pauses the services and returns the status each had before, for <see cref="ResumeServices(IEnumerable{INService}, IList{ServiceStatus})"/>.</summary>
        public static List<ServiceStatus> PauseServices(this IEnumerable<INService> services)
        {
            var statuses = new List<ServiceStatus>();
            foreach (var service in services)
            {
                statuses.Add(service.Status);
                service.Pause();
            }
            return statuses;
        }

        public static void ResumeServices(this IEnumerable<INService> services)
        {
            foreach (var service in services)
            {
                service.Resume();
            }
        }

        /// <summary>Resumes the services that were running before <see cref="PauseServices"/>, by position.</summary>
        public static void ResumeServices(this IEnumerable<INService> services, IList<ServiceStatus> previousStatuses)
        {
            var index = 0;
            foreach (var service in services)
            {
                var previous = index < previousStatuses.Count ? previousStatuses[index] : ServiceStatus.Started;
                index++;
                if (previous != ServiceStatus.Paused && previous != ServiceStatus.Stopped)
                {
                    service.Resume();
                }
            }
        }

        /// <summary>The line alignment of a string format for a vertical text alignment.</summary>
        public static StringAlignment ConvertVerticalAlignment(this Nevron.VertAlign alignment) =>
            alignment == Nevron.VertAlign.Top ? StringAlignment.Near : alignment == Nevron.VertAlign.Bottom ? StringAlignment.Far : StringAlignment.Center;

        /// <summary>The alignment of a string format for a horizontal text alignment.</summary>
        public static StringAlignment ConvertHorizonalAlignment(this Nevron.HorzAlign alignment) =>
            alignment == Nevron.HorzAlign.Left ? StringAlignment.Near : alignment == Nevron.HorzAlign.Right ? StringAlignment.Far : StringAlignment.Center;

        public static NNodeList ToNNodeList<T>(this IEnumerable<T> nodes) where T : INNode
        {
            var list = new NNodeList();
            list.AddRange(nodes.Cast<INNode>());
            return list;
        }

        /// <summary>Puts the node last among its siblings, so it is drawn over them; it stays in its container, so a connector keeps its ports, and the document's events are not raised.</summary>
        public static void BringToFront(this INNode node)
        {
            (node.ParentNode as NDiagramElementContainer)?.MoveChild(node, int.MaxValue);
        }

        public static void BringToFront<T>(this IEnumerable<T> nodes) where T : INNode
        {
            foreach (var node in nodes.ToList())
            {
                node.BringToFront();
            }
        }

        /// <summary>Every node of the collection and, depth first, every node below each.</summary>
        public static IEnumerable<NTreeNode> GetAllTreeNodes(this IEnumerable<NTreeNode> nodes)
        {
            foreach (var node in nodes)
            {
                yield return node;
                foreach (var child in node.Nodes.GetAllTreeNodes())
                {
                    yield return child;
                }
            }
        }

        /// <summary>Every node below the node, depth first; the node itself is left out.</summary>
        public static IEnumerable<NTreeNode> GetAllChildTreeNodes(this NTreeNode node) => node.Nodes.GetAllTreeNodes();

        /// <summary>Disposes every node (a node's view goes with it); the list is taken first, so disposing cannot change it.</summary>
        public static void DisposeTreeNodes(this IEnumerable<NTreeNode> nodes)
        {
            foreach (var node in nodes.ToList())
            {
                node.Dispose();
            }
        }

        /// <summary>True when nothing is connected to the port.</summary>
        public static bool IsAvailable(this NPort port) => port.Plugs == null || port.Plugs.Count == 0;

        /// <summary>True when nothing is connected to any of the ports.</summary>
        public static bool IsAvailable<T>(this IEnumerable<T> ports) where T : NPort => ports.All(item => item.IsAvailable());

        /// <summary>
        /// One font size for all the texts: <paramref name="maxSize"/>.Height points, made smaller as needed (to 6 points at
        /// least) so that the widest text is no wider than eight times <paramref name="maxSize"/>.Width points.
        /// </summary>
        public static float CalculateCommonFontSize(this IEnumerable<string> texts, string fontName, SizeF maxSize)
        {
            const float minimum = 6f;
            var size = maxSize.Height;
            using var font = new Font(fontName, size, GraphicsUnit.Point);
            var widest = texts.Where(item => !string.IsNullOrEmpty(item))
                .Select(item => (float)TextRenderer.MeasureText(item, font).Width * 72f / 96f)
                .DefaultIfEmpty(0f)
                .Max();
            var limit = maxSize.Width * 8f;
            return widest <= limit ? size : Math.Max(minimum, size * limit / widest);
        }
    }
}
