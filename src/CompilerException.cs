/*
 * Carries a compile-stage error from the relay program compiler: a message, the diagram nodes that
 * caused it, a severity and optional hyperlink commands. Every constructor fills the node list and
 * the command array, so Nodes and CreateErrorData can be read without null checks in the usual
 * case. Constructors that take elements chain through the (message, elements) overload, which
 * rejects a null list before the severity and commands are set. CreateErrorData turns the stored
 * state into a CompilerErrorData and maps the severity to a ProgramErrorSeverityStatus.
 */
using System;
using System.Collections.Generic;
using Nevron.Dom;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Исключение для этапа компиляции
    /// </summary>
    public class CompilerException : ProgrammableRelayException
    {
        /// <summary>
        /// Создает экземпляр <see cref="CompilerException"/>
        /// </summary>
        public CompilerException()
            : base(Properties.Resources.String37)
        {
            // Empty collections are used rather than null, so Nodes and CreateErrorData always
            // hand out a usable object when no offending elements are known.
            _hyperLinkCommands = new ICommand[0];
            _nodes = new List<INNode>();
        }

        /// <summary>
        /// Создает экземпляр <see cref="CompilerException"/>
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        public CompilerException(string message)
            : base(message)
        {
            _hyperLinkCommands = new ICommand[0];
            _nodes = new List<INNode>();
        }


        /// <summary>
        /// Создает экземпляр <see cref="CompilerException"/>
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        /// <param name="elements">Список содержащий элементы, которые привели к ошибке</param>
        public CompilerException(string message, IList<INNode> elements)
            : base(message)
        {
            // The caller's list is kept by reference, not copied, so later changes to it show
            // through Nodes. A null list throws before anything else is stored.
            _nodes = elements ?? throw new ArgumentNullException("elements");
            _hyperLinkCommands = new ICommand[0];
        }

        /// <summary>
        /// Severity defaults to Error for every constructor that does not take a ClassError
        /// argument.
        /// </summary>
        private readonly ClassError _classError = ClassError.Error;

        /// <summary>
        /// Создает экземпляр <see cref="CompilerException"/>
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        /// <param name="classError">Статус важности при ошибке</param>
        /// <param name="innerException">Ошибка, приведшая к этой ошибке</param>
        public CompilerException(string message, ClassError classError, Exception innerException)
            : base(message, innerException)
        {
            // The severity comes from the caller, while the node list stays empty because this
            // overload only wraps an inner exception.
            _classError = classError;

            _nodes = new List<INNode>();
            _hyperLinkCommands = new ICommand[0];
        }


        /// <summary>
        /// Создает экземпляр <see cref="CompilerException"/>
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        /// <param name="elements">Список содержащий элементы, которые привели к ошибке</param>
        /// <param name="classError">Статус важности при ошибке</param>
        public CompilerException(string message, IList<INNode> elements, ClassError classError) : this(message, elements)
        {
            // The chained constructor has already checked elements, so this body only overrides
            // the default severity.
            _classError = classError;
            _hyperLinkCommands = new ICommand[0];
        }

        /// <summary>
        /// Создает экземпляр <see cref="CompilerException"/>
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        /// <param name="classError">Статус важности при ошибке</param>
        public CompilerException(string message, ClassError classError) : this(message)
        {
            _classError = classError;
            _hyperLinkCommands = new ICommand[0];
        }

        /// <summary>
        /// Создает экземпляр <see cref="CompilerException"/>
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        /// <param name="elements">Список содержащий элементы, которые привели к ошибке</param>
        /// <param name="classError">Статус важности при ошибке</param>
        /// <param name="hyperLinkCommands">Список ссылок к более детальной информации</param>
        public CompilerException(string message, IList<INNode> elements, ClassError classError,
            params ICommand[] hyperLinkCommands) : this(message, elements)
        {
            _classError = classError;
            // The params array is stored as given, so a call with no extra arguments yields an
            // empty array, which CreateErrorData passes on unchanged.
            _hyperLinkCommands = hyperLinkCommands;
        }

        /// <summary>
        /// Содержит список элементов, вызвавших исключение
        /// </summary>
        public IList<INNode> Nodes
        {
            get { return _nodes; }
        }

        /// <summary>
        /// Статус важности ошибки
        /// </summary>
        public ClassError ErrorClass
        {
            get { return _classError; }
        }

        /// <summary>
        /// Создает экземпляр <see cref="ProgramRelayFBD.DomainLayer.Compilers.CompilerErrorData"/>
        /// </summary>
        public CompilerErrorData CreateErrorData()
        {
            // Only ClassError.Warning becomes a warning; any other value, including the default
            // Error, is reported as ProgramErrorSeverityStatus.Error. The same node list instance
            // is attached through the initializer.
            return new CompilerErrorData(
                Message,
                _classError == ClassError.Warning ? ProgramErrorSeverityStatus.Warning : ProgramErrorSeverityStatus.Error,
                _hyperLinkCommands
            )
            { Nodes = _nodes };
        }

        #region Fields

        private readonly ICommand[] _hyperLinkCommands;
        private readonly IList<INNode> _nodes;

        #endregion Fields
    }
}
