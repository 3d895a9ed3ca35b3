using Ninject;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Diagram;
using Owen.Compiling;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    ///     Класс является представителем алгоритма сборки программы по умолчанию.
    ///     В ходе сборки просматривается связность всех связей всех элементов.
    /// </summary>
    sealed class DefaultSchemeAnalyzer : BaseSchemeAnalyzer
    {
        #region Fields

        /// <summary>
        ///     Лист макросов.
        /// </summary>
        private readonly List<Macro> _macroes;

        /// <summary>
        ///     Репозиторий документов.
        /// </summary>
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        /// <summary>
        ///     Механизм отмены анализа.
        /// </summary>
        private readonly CancellationToken _cancellationToken;
        #endregion

        #region Ctor

        /// <summary>
        ///     Возвращает новый объект класса.
        ///     Класс является представителем алгоритма сборки программы по умолчанию.
        /// </summary>
        /// <param name="projectDocument">Текущий документ.</param>
        /// <param name="generator">Компилятор.</param>
        /// <param name="drawingDocumentRepo">Репозиторий документов.</param>
        /// <param name="cancellationToken">Механизм отмены анализа.</param>
        /// <param name="analysisRule">Правило анализа.</param>
        internal DefaultSchemeAnalyzer(DrawingDocument projectDocument, Generator generator,
            IDrawingDocumentRepository drawingDocumentRepo, CancellationToken cancellationToken,
            BaseRule analysisRule = null)
            : base(projectDocument, generator, analysisRule)
        {
            _macroes = new List<Macro>();
            _drawingDocumentRepo = drawingDocumentRepo;
            _cancellationToken = cancellationToken;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Возвращает следующий элемент для переданного порта связи элемента.
        /// </summary>
        /// <param name="portNext">Порт связи элемента.</param>
        /// <returns></returns>
        protected override Element GetNextElement(PortConnection portNext)
        {
            // Only ports whose owner's parent is an Element lead anywhere; any other owner, such
            // as a bare shape, ends this branch with null.
            var nextElement = portNext.ParentNode.ParentNode as Element;
            if (nextElement == null)
                return null;
            if (nextElement is ElementMacro elementMacro)
            {
                // A macro is validated before it is registered, so a recursive, obsolete or
                // missing macro document never enters the macro list.
                ValidateMacroDocument(elementMacro);
                // The cast assumes every document that passes validation is a Macro; any other
                // type would throw InvalidCastException here.
                AddMacro((Macro)elementMacro.MacroDocument);
            }
            // The element itself decides which element stands behind the port; for a macro this
            // can be an inner element from the repository.
            return nextElement.GetElementFromPort(portNext, _drawingDocumentRepo);
        }

        /// <summary>
        ///     Проверяет документ макроса на корректность.
        /// </summary>
        /// <param name="elementMacro">Макрос удерживающий документ для проверки.</param>
        private static void ValidateMacroDocument(ElementMacro elementMacro)
        {
            switch (elementMacro.MacroDocument)
            {
                // A macro that contains itself cannot be expanded, so the build stops at the first
                // recursive one.
                case RecursiveMacro _:
                    throw new CompilerException(
                            string.Format(Resources.CompilerRecursionMessage, elementMacro.ToString()),
                            new[] { elementMacro });

                case ObsoleteMacro _:
                    // The command is passed with the exception, and its hash code is written into
                    // the message text, so that the message refers to this very command.
                    var changeMacroVersionCommand = new ScrollToElementCommand(elementMacro);
                    throw new CompilerException(
                            string.Format(
                                elementMacro.GetRootElement() != null
                                    ? Resources.EditMacroToResolveConflict
                                    : Resources.String146, changeMacroVersionCommand.GetHashCode()),
                            new[] { elementMacro }, 0, changeMacroVersionCommand);

                case MissingMacro _:
                    var loadMissingMacroCommand = new ScrollToElementCommand(elementMacro);
                    throw new CompilerException(
                            string.Format(
                                elementMacro.GetRootElement() != null
                                    ? Resources.EditMacroToResolveMissingTemplate
                                    : Resources.LoadMissingMacroTemplate, loadMissingMacroCommand.GetHashCode()),
                            new[] { elementMacro }, 0, loadMissingMacroCommand);
                default:
                    return;
            }
        }


        /// <summary>
        ///     Добавляет макрос в список макросов.
        /// </summary>
        /// <param name="macro">Макрос.</param>
        private void AddMacro(Macro macro)
        {
            // Each macro document is registered once, so its variable indexes are reset only on
            // its first appearance during a build.
            if (_macroes.IndexOf(macro) >= 0)
                return;
            ResetMacroVariables(macro);
            _macroes.Add(macro);
        }

        /// <summary>
        ///     Сбрасывает индексы переменных макроса.
        /// </summary>
        /// <param name="macro">Макрос.</param>
        private static void ResetMacroVariables(DrawingDocument macro)
        {
            ResetVariableIndexes(macro);
        }

        /// <summary>
        ///     Запускает процесс сборки программы.
        /// </summary>
        /// <param name="analizeVariableService">Анализатор переменных.</param>
        /// <param name="callback">
        ///     Действие, которое выполняется для каждого созданного элемента FBD программы в ходе ее
        ///     синтеза.
        /// </param>
        /// <returns>Программа.</returns>
        public async override Task<ProgramItem> CreateProgramAsync(IAnalizeVariableService analizeVariableService, Action<Element> callback = null)
        {
            ProgramCode program = _generator.CreateProgram();
            try
            {
                // The build runs on a thread-pool thread, so the UI thread stays responsive; UI
                // updates from inside are posted through the synchronization context.
                var buildingElements = await Task.Factory.StartNew(() =>
                {
                    // The lock is static, so two analyzers, even on different documents, never
                    // build at the same time; variable index counters are reset in shared
                    // descriptor state.
                    lock (_analyzeLock)
                    {
                        //Сброс счетчиков переменных в каждый компонент.
                        ResetVariableIndexes(_projectDocument);
                        // Components must be created before variables are analyzed, because the
                        // analysis reads the compiler data filled in here.
                        var compilerData = new DataCompiler(program);
                        CreateListComponent(program, compilerData, _cancellationToken, callback);
                        foreach (var element in
                            (from item in _projectDocument.ManagerInfoVariables.GetVariables()
                            from element in analizeVariableService.Analize(item, program, compilerData, _cancellationToken)
                            select element).OfType<Element>())
                        {
                            callback?.Invoke(element);
                        }
                        return compilerData.GetAnalysisResult().ToList();
                    }
                }, _cancellationToken, TaskCreationOptions.None, TaskScheduler.Default).WithAggregatedExceptions();
                return new ProgramItem(program, buildingElements, _projectDocument.UniqueId);
            }
            finally
            {
                // Runs on success, on failure and on cancellation, so connector changes made
                // during the walk are always committed; posted, so that it follows the highlights
                // the walk posted even when the walk ended before it was awaited.
                _syncContext.Post(a => _projectDocument.CommitConnectorsFlash(), null);
            }
        }

        /// <summary>
        /// This analyzer does its work through CreateProgramAsync, so the builder pass does
        /// nothing.
        /// </summary>
        internal override void Analyze(IBuilderFacade buildingFacade)
        {
        }
        #endregion

        #region Static Fields

        /// <summary>
        /// Shared by all instances; see the lock in CreateProgramAsync.
        /// </summary>
        private static readonly object _analyzeLock = new object();

        #endregion
    }
}
