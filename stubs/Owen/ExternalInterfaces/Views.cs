// Stand-in for the maker's document and view contracts (Owen.ExternalInterfaces): documents, their views and panels, selectable objects, commands and lists.
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces.Interfaces;

namespace Owen.ExternalInterfaces
{
    /// <summary>A group of components of a view's library.</summary>
    public interface ILibraryGroupDescriptor
    {
    }

    /// <summary>What a document says about itself: its author, its group in the library and its description.</summary>
    public interface IDocumentInfo
    {
        string Author { get; }

        string GroupName { get; }

        string Descriptor { get; }
    }

    /// <summary>A component of the library that groups other components and opens on a double click.</summary>
    public interface ILibraryMaster
    {
        IEnumerable<Nevron.Diagram.NMaster> GetChildElements();

        void AddChildElement(Nevron.Diagram.NMaster master);

        /// <summary>The cursor shown over the component.</summary>
        Cursor Cursor { get; }

        /// <summary>Raises <see cref="DoubleClick"/>.</summary>
        void ProcessDoubleClick();

        event EventHandler DoubleClick;
    }

    /// <summary>A panel of views of one document: the main view and others.</summary>
    public interface IViewPanel
    {
        IDocumentContainer GetMainView();

        IDocumentContainer GetFocusedView();

        IEnumerable<IDocumentContainer> GetAllViews();

        /// <summary>Called when the panel's tab is about to close; setting Cancel keeps it open.</summary>
        void OnClosing(NCancelEventArgs args);
    }

    /// <summary>Finds the tab of an open document.</summary>
    public static class ViewPanelExtensions
    {
        /// <summary>The tab whose panel's main view shows the document with the id, or null.</summary>
        public static NUIDocument FindAmongOpenedDocuments(this IEnumerable<NUIDocument> documents, Guid documentId) =>
            documents.FirstOrDefault(document => (document.Client as IViewPanel)?.GetMainView()?.Document?.UniqueId == documentId);
    }

    /// <summary>A view told when it becomes the active one and when it stops being it.</summary>
    public interface IActivatedView
    {
        void OnActivatedView();

        void OnDeactivatedView();
    }

    /// <summary>The object selected when nothing is: no title and no properties.</summary>
    public sealed class EmptySelectableElement : ISelectableElement
    {
        public static EmptySelectableElement Instance { get; } = new EmptySelectableElement();

        private EmptySelectableElement()
        {
        }

        public string Title => string.Empty;

        public object GetSelectableElementProperty() => null;
    }

    /// <summary>A command that runs asynchronously.</summary>
    public interface IAsyncCommand
    {
        Task ExecuteAsync(CancellationToken token);
    }

    /// <summary>A command that runs the action it is given.</summary>
    public sealed class ActionCommand : ICommand
    {
        private readonly Action _action;

        /// <summary>A command that does nothing.</summary>
        public static ActionCommand Empty { get; } = new ActionCommand(() => { });

        public ActionCommand(Action action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public void Execute() => _action();
    }

    /// <summary>A command that runs the action it is given with the argument.</summary>
    public sealed class ActionCommand<T> : ICommand<T>
    {
        private readonly Action<T> _action;

        /// <summary>A command that does nothing.</summary>
        public static ActionCommand<T> Empty { get; } = new ActionCommand<T>(_ => { });

        public ActionCommand(Action<T> action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public void Execute(T parameter) => _action(parameter);
    }

    /// <summary>An asynchronous command that runs the function it is given.</summary>
    public sealed class AsyncActionCommand : IAsyncCommand
    {
        private readonly Func<CancellationToken, Task> _action;

        /// <summary>A command that does nothing.</summary>
        public static AsyncActionCommand Empty { get; } = new AsyncActionCommand(_ => Task.CompletedTask);

        public AsyncActionCommand(Func<CancellationToken, Task> action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public Task ExecuteAsync(CancellationToken token) => _action(token);
    }

    /// <summary>A collection that can show only the items that pass a filter.</summary>
    public interface IFilterable<out T>
    {
        /// <summary>Shows the items that pass the filter; null shows them all.</summary>
        void Filter(Func<T, bool> filter);
    }

    /// <summary>
    /// A bindable list that can show only the items that pass a filter; the others are kept for the next filter. Its items'
    /// properties are those of <typeparamref name="T"/>, whatever type its first item has.
    /// </summary>
    public class SourceList<T> : BindingList<T>, IFilterable<T>, ITypedList
    {
        private readonly List<T> _all;

        public SourceList() : this(Enumerable.Empty<T>())
        {
        }

        public SourceList(IEnumerable<T> items) : base(items.ToList())
        {
            _all = this.ToList();
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>Every item the list holds, shown or not.</summary>
        public IReadOnlyList<T> GetOriginalItems() => _all.ToList();

        /// <summary>Shows the items, of all given, that pass the filter; null shows them all.</summary>
        public void Filter(Func<T, bool> filter)
        {
            RaiseListChangedEvents = false;
            try
            {
                ClearItems();
                foreach (var item in _all.Where(item => filter == null || filter(item)))
                {
                    base.InsertItem(Count, item);
                }
            }
            finally
            {
                RaiseListChangedEvents = true;
                ResetBindings();
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _all.Add(item);
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) =>
            TypeDescriptor.GetProperties(typeof(T), new Attribute[] { BrowsableAttribute.Yes });

        public string GetListName(PropertyDescriptor[] listAccessors) => typeof(T).Name;

        protected override void RemoveItem(int index)
        {
            _all.Remove(this[index]);
            base.RemoveItem(index);
        }
    }

    /// <summary>Writes parameters to a device and checks them.</summary>
    public interface IDeviceCommunication
    {
        void OpenPort();

        bool TryClosePort();

        void SendLoadCmd(bool isChecking);

        bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte);

        void CheckLoaderDeviceVersions(ushort loaderDeviceVersion, ushort loaderVersion);

        void WriteParameter(IParameter parameter, string failureMessage);

        void CheckParameterValue(IParameter parameter, IEnumerable<string> values, string failureMessage);
    }

    /// <summary>Writes a configuration to a device.</summary>
    public interface IDeviceLoader
    {
        IEnumerable<IParameter> GetConfigurationParameters();

        int GetConfigurationParametersCount();

        void SetProgressMaxValue(int value);

        /// <summary>Writes the program's frames to the device.</summary>
        void WriteStreamToDevice(Stream framesStream, IDeviceCommunication deviceCommunication);

        void WriteConfiguration(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken);

        void WriteConfigurationWithoutProtectionParameter(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken);
    }
}

namespace Owen.ExternalInterfaces.Interfaces
{
    /// <summary>A document that the program shows in a tab.</summary>
    public interface IDocument
    {
        Guid UniqueId { get; }

        string Title { get; }

        bool IsModified { get; set; }

        string GetTooltipDocument();

        IHistoryService GetHistoryService();
    }

    /// <summary>The library panel: it shows the components that fit the documents of the given views.</summary>
    public interface ILibraryController
    {
        void InitializeLibrary(IDocumentContainer documentContainer);

        void InitializeLibrary(IEnumerable<IDocumentContainer> documentContainers);
    }

    /// <summary>A view of a document.</summary>
    public interface IDocumentContainer
    {
        IDocument Document { get; }

        /// <summary>Whether the view takes the user's input.</summary>
        bool Enabled { get; set; }

        /// <summary>Shows the library of components that fit documents of the given type.</summary>
        void InitializeLibrary(Type typeLibraryDocument);
    }

    /// <summary>An object whose properties the property grid shows.</summary>
    public interface ISelectableElement
    {
        string Title { get; }

        object GetSelectableElementProperty();
    }

    /// <summary>The window that shows the progress of writing to a device.</summary>
    public interface IProgrammingView : IDisposable
    {
        Form Window { get; }

        /// <summary>Cancelled when the user cancels the writing.</summary>
        CancellationToken CancellationToken { get; }

        void SubscribeToLoadEvent(EventHandler loadEventHandler);

        DialogResult ShowDialog(IWin32Window owner);

        void Close(DialogResult result);

        void SetMaximumProgress(int value);

        void SetProgressValue(int value, string message = null);

        void StartMarqueeProgress();
    }

    /// <summary>Writes a program and its configuration to a device.</summary>
    public interface IProgrammingController
    {
        Task<bool> Programming(Stream framesStream, IDeviceLoader configurationLoader, IMessageStreamOut errorStreamOut);
    }
}

namespace Owen.General.Interfaces
{
    /// <summary>Progress of a long task, shown to the user: reset with a text and a maximum, then reported.</summary>
    public interface IProgressHost<T> : IProgress<T>
    {
        T Value { get; }

        void Reset(string text, T maxValue);
    }
}
