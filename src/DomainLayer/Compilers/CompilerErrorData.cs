/*
 * Holds one compiler message: its text, a severity that picks the background color, and optional
 * diagram nodes, an image and hyperlink commands. Nodes and Image can each be set once after
 * construction. Hyperlink commands are keyed by their hash codes, so a link's text can be parsed
 * back into a key and that command run. Equality compares message, node sequence and status, while
 * the hash uses only message and nodes.
 */
using Nevron.Dom;
using Owen.ExternalInterfaces;
using Simulator;
using System.Collections.Generic;
using System.Drawing;

namespace ProgramRelayFBD.DomainLayer.Compilers;

/// <summary>
///     Данные ошибки компиляции
/// </summary>
public sealed class CompilerErrorData
{
    private readonly string _message;
    private readonly ProgramErrorSeverityStatus _status;
    private ICollection<INNode>? _nodes;
    private Icon? _icon;
    private Image? _image;
    /// <summary>
    /// Keyed by each command's GetHashCode; ExecuteHyperLinkCommand parses the link text back into
    /// this key.
    /// </summary>
    private readonly Dictionary<int, ICommand> _hyperLinkCommands;

    /// <summary>
    ///     Изображение сообщение
    /// </summary>
    public Image Image
    {
        get { return _image!; }
        set
        {
            // Set-once rule: a second assignment throws InvalidOperationException, and a null
            // value throws ArgumentNullException.
            if (_image != null)
            {
                throw new InvalidOperationException();
            }

            _image = value ?? throw new ArgumentNullException(nameof(value));
        }
    }

    /// <summary>
    ///     Цвет фона сообщения
    /// </summary>
    public Color BackColor
    {
        get
        {
            // Normal and any status not listed give Color.Empty; Error gives light coral and
            // Warning gives khaki.
            switch (_status)
            {
                case ProgramErrorSeverityStatus.Normal:
                    return Color.Empty;
                case ProgramErrorSeverityStatus.Error:
                    return Color.LightCoral;
                case ProgramErrorSeverityStatus.Warning:
                    return Color.Khaki;
                default:
                    return Color.Empty;
            }
        }
    }

    /// <summary>
    ///     Текст сообщения
    /// </summary>
    public string Message
    {
        get { return _message; }
    }

    /// <summary>
    ///     Ноды, с которыми связаны это сообщение (ошибка компилирующая в этих нодах)
    /// </summary>
    public ICollection<INNode> Nodes
    {
        // Until the setter runs, this returns a fresh empty array, but Equals and GetHashCode read
        // the raw field. So an instance whose nodes were never set does not equal one whose nodes
        // were set to an empty collection.
        get { return _nodes ?? new INNode[0]; }
        set
        {
            if (_nodes != null)
            {
                throw new InvalidOperationException();
            }

            _nodes = value ?? throw new ArgumentNullException(nameof(value));
        }
    }

    public ProgramErrorSeverityStatus Status
    {
        get { return _status; }
    }

    public CompilerErrorData(string? message, ProgramErrorSeverityStatus status, IEnumerable<ICommand> hyperLinkCommands) : this(message, status)
    {
        _message = message!;
        _status = status;
        // Two commands with the same hash code make Dictionary.Add throw ArgumentException.
        foreach (var hyperLinkCommand in hyperLinkCommands)
        {
            _hyperLinkCommands.Add(hyperLinkCommand.GetHashCode(), hyperLinkCommand);
        }
    }

    public CompilerErrorData(string? message, ProgramErrorSeverityStatus status)
    {
        _message = message!;
        _status = status;

        _hyperLinkCommands = new Dictionary<int, ICommand>();
    }

    /// <summary>
    /// Shared instance with a null message and Normal status, so BackColor is empty and ToString
    /// returns null.
    /// </summary>
    public static CompilerErrorData Empty { get; } = new(null, ProgramErrorSeverityStatus.Normal);

    public void ExecuteHyperLinkCommand(string url)
    {
        // The url must be decimal integer text: int.Parse throws on anything else, and an unknown
        // key throws InvalidOperationException. For example, a command whose hash is 42 is run by
        // the url "42".
        if (!_hyperLinkCommands.TryGetValue(int.Parse(url), out var cmd))
        {
            throw new InvalidOperationException();
        }

        cmd.Execute();
    }

    public override string ToString()
    {
        return _message;
    }

    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (this == obj)
        {
            return true;
        }

        return obj is CompilerErrorData data && Equals(data);
    }

    private bool Equals(CompilerErrorData other)
    {
        // These two checks make nodes count only when both sides have them: one set and one unset
        // are unequal, while two unset instances compare only message and status.
        if (other._nodes == null && _nodes != null)
        {
            return false;
        }

        if (other._nodes != null && _nodes == null)
        {
            return false;
        }

        return string.Equals(_message, other._message, StringComparison.CurrentCulture) &&
                (_nodes == null || other._nodes == null || _nodes.SequenceEqual(other._nodes)) &&
               _status == other._status;
    }

    public override int GetHashCode()
    {
        var hash = _message != null ? _message.GetHashCode() : 0;
        // The status is left out of the hash, and the nodes add their own hashes in order.
        if (_nodes != null)
        {
            foreach (var node in _nodes)
            {
                // Example: a message hash of 5 and one node with hash 3 give (5*397)^3 = 1985^3 =
                // 1986.
                hash = (hash * 397) ^ (node != null ? node.GetHashCode() : 0);
            }
        }

        return hash;
    }
}
