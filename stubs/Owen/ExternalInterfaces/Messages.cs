// Stand-in for the maker's message contracts (Owen.ExternalInterfaces): showing messages and writing them to a stream.
using System.Drawing;
using System.Windows.Forms;
using AQteck.MessageBox;
using Nevron.Diagram;

namespace Owen.ExternalInterfaces
{
    /// <summary>Shows messages to the user.</summary>
    public interface IShowingMessage
    {
        DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null);

        /// <summary>A short note that does not wait for an answer.</summary>
        void ShowNotification(string title, string message, Image image);

        void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null);
    }

    /// <summary>Follows the modifications of a diagram document.</summary>
    public interface IModifiedEventHandler
    {
        void AttachToModifiedEvent(NDrawingDocument document);

        void DetachFromModifiedEvent(NDrawingDocument document);

        void PerformModifiedHandler(NDrawingDocument document);
    }

    /// <summary>A device parameter: its name, type and index, and its value as text.</summary>
    public interface IParameter
    {
        event EventHandler ValueChanged;

        string Name { get; set; }

        string Description { get; }

        Type TypeParameter { get; }

        int Index { get; }

        bool HasIndex { get; set; }

        ushort HashCode { get; }

        string Value { get; set; }

        string DefaultValue { get; set; }

        string Error { get; set; }

        bool ReadOnly { get; }

        bool WriteOnly { get; set; }
    }

    /// <summary>Makes the parameters that models give the device.</summary>
    public interface IDeviceParameterFactory
    {
        IParameter Create(string name, Type type, int index, string description, bool readOnly);
    }
}

namespace Owen.ExternalInterfaces.Interfaces
{
    /// <summary>Where messages and errors are written: a dialog, a status bar, a pipe, ...</summary>
    public interface IMessageStreamOut
    {
        /// <summary>True when the messages wait for the user.</summary>
        bool IsPrompt { get; }

        void WriteMessage(string message);

        void WriteMessage(Exception exception, string message = null);

        void WriteInformationMessage(string message);
    }
}
