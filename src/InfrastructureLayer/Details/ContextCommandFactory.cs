/*
 * Builds the Nevron commands for the diagram editor's context menus and toolbars. Some are built
 * from the main form's existing menu items with a new caption, and the rest are created new with
 * text, image and shortcut. Each method captures its arguments and the injected main view in a
 * Click or Executed handler, so the work runs when the user picks the item, not when the menu is
 * built. Macro replacement runs asynchronously on a drawing document, and any failure is shown as
 * a message through the main view's presenter. Other handlers pass the work to the presenter, a
 * document's search service or a callback from the caller.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AQteck.MessageBox;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.PresentationLayer.Views;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using NText = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    /// <summary>
    /// Holds only the main view as state; every other input comes from Program.MainForm or from the
    /// arguments of each method.
    /// </summary>
    public sealed class ContextCommandFactory : IContextMenuCommandFactory
    {
        private readonly IFormView _mainView;

        public ContextCommandFactory(IFormView mainView)
        {
            // Rejected at construction so later handlers can use _mainView without null checks.
            _mainView = mainView ?? throw new ArgumentNullException(nameof(mainView));
        }

        public NCommand CreateCopyCommand()
        {
            // Built from the main form's existing Copy menu item through CreateCommand; this
            // method sets only the caption and the group start.
            var result = Program.MainForm.menuCopy.CreateCommand();

            result.Properties.Text = NText.CopyString;
            // BeginGroup starts a new group in the menu, shown as a separator before this item.
            result.Properties.BeginGroup = true;
            return result;
        }

        public NCommand CreatePasteCommand()
        {
            var result = Program.MainForm.menuPaste.CreateCommand();

            result.Properties.Text = NText.PasteString;
            return result;
        }

        public NCommand CreateDeleteCommand()
        {
            var result = Program.MainForm.menuDeleteElement.CreateCommand();

            result.Properties.Text = NText.RemoveElementString;
            result.Properties.BeginGroup = true;
            return result;
        }

        public NCommand CreateEditMacroCommand(Func<System.Collections.Generic.IEnumerable<ElementMacro>> getMacroes)
        {
            // Checked when the menu is built, because the delegate is only invoked later, on
            // click.
            if (getMacroes == null)
                throw new ArgumentNullException(nameof(getMacroes));

            var mainForm = Program.MainForm;

            var result = mainForm.menuEditMacro.CreateCommand();

            result.Properties.Text = NText.EditMacroString;

            // The macro list is fetched on each click, not when the menu is built, so it reflects
            // the state at that moment.
            result.Click += (o, a) =>
            {
                mainForm.OnEditMacro(getMacroes.Invoke());
            };

            return result;
        }

        public NCommand CreatePropertiesCommand()
        {
            var result = Program.MainForm.menuProperties.CreateCommand();

            result.Properties.Text = NText.PropertiesString;
            return result;
        }

        /// <summary>
        /// Execute errors are caught inside the Click handler and shown in a message box owned by
        /// the given window, instead of propagating out of the event.
        /// </summary>
        internal static NCommand GetCommandFromDescription(ICommandDescription commandDescription, IWin32Window owner)
        {
            var result = new NCommand(new NCommandProperties
            {
                Text = commandDescription.Title,
                TooltipText = commandDescription.Description
            });

            result.Click += (o, a) =>
                {
                    try
                    {
                        commandDescription.Command.Execute();
                    }
                    catch (Exception ex)
                    {
                        // Cancellation is not sent to analytics, but its message is still shown to
                        // the user.
                        if (!(ex is OperationCanceledException))
                        {
                            AnalyticsFacade.Instance.SendExceptionInfo(ex);
                        }
                        // GetBaseException shows the innermost cause; for example, a wrapper
                        // exception around an IOException shows the IOException's message.
                        Owen.ExternalInterfaces.MessageBoxEx.Show(
                            ex.GetBaseException().Message,
                            Brand.Current.AppTitle,
                            MessageBoxButtons.OK,
                            OwenSystemImages.Exclamation,
                            owner,
                            null);
                    }
                };

            return result;
        }

        public NCommand CreateAddToWatchCommand()
        {
            return new NCommand(new NCommandProperties()
            {
                Text = NText.AddToWatchListString,
                ImageInfo = { Image = NText.Watch_24 },
            });
        }

        public NCommand CreateReplaceMacroCommand(
            ElementMacro elementMacro,
            DrawingDocument drawingDocument,
            IWin32Window owner)
        {
            var result = new NCommand(new NCommandProperties()
            {
                Text = NText.ReplaceMacroElement,
                ImageInfo =
                {
                    Image = NText.ReplaceImage_32,
                    DrawMode = ImageDrawMode.Centered
                }
            });

            // The library presenter is read once, when the command is built, and the click handler
            // uses this captured instance.
            var libraryPresenter = _mainView.LibraryPresenter;

            result.Click += async (sender, args) =>
            {
                try
                {
                    // A new presenter and dialog are made on each click; the using block disposes
                    // the form even if the replacement throws.
                    var presenter = new MacroSelectionPresenter(new MacroLibraryGroupFactory(libraryPresenter), drawingDocument);
                    using (var dialog = new MacroSelectionForm(presenter))
                    {
                        if (dialog.ShowDialog(owner) == DialogResult.OK)
                        {
                            // First throws if the chosen component holds no ElementMacro node;
                            // that exception is caught by the general catch below and shown.
                            var newMacro = presenter.SelectedComponent.Nodes.OfType<ElementMacro>().First();

                            // Awaited inside the try, so a failed replacement is caught below and
                            // shown rather than escaping the async void handler.
                            await drawingDocument.ReplaceMacroElement(elementMacro, newMacro, _mainView.InitializeElementService).WithAggregatedExceptions();
                        }
                    }
                }
                catch (AggregateException exception)
                {
                    // Flatten removes nested AggregateException layers and GetBaseException picks
                    // the innermost cause, so the root error is shown rather than the wrapper.
                    var exc = exception.Flatten().GetBaseException();

                    // The localized heading, a blank line and the exception's full ToString text
                    // are joined, then passed through ToHtml before display.
                    var message = string.Format("{0}\r\n\r\n{1}", NText.ReplaceMacroError, exc).ToHtml();

                    _mainView.Presenter.ShowMessage(message, MessageBoxButtons.OK, OwenSystemImages.Error, _mainView.Window);
                }
                catch (Exception exception)
                {
                    var message = string.Format("{0}\r\n\r\n{1}", NText.ReplaceMacroError, exception).ToHtml();

                    _mainView.Presenter.ShowMessage(message, MessageBoxButtons.OK, OwenSystemImages.Error, _mainView.Window);
                }
            };

            return result;
        }

        public NCommand CreateUpdateMacroCommand(
            ElementMacro elementMacro,
            Guid macroId,
            string commandName = null
        )
        {
            // The active document is captured when the menu is built, so the click acts on that
            // document even if another view is active by then; the cast throws if it is not a
            // DrawingDocument.
            var activeDoc = (DrawingDocument) _mainView.GetActiveView().Document;

            // A null commandName falls back to the default caption.
            var result = new NCommand(new NCommandProperties
            {
                Text = commandName ?? NText.UpdateMacroElement,
                ImageInfo =
                {
                    Image = NText.ReplaceImage_32,
                    DrawMode = ImageDrawMode.Centered
                }
            });

            // AggregateException and any other exception, including one from CreateElementMacro,
            // are caught and shown, so nothing escapes this async void handler.
            result.Click += async (sender, args) =>
            {
                try
                {
                    // A new macro instance is made from the library by id on each click, and it
                    // replaces the given element.
                    var newMacro = _mainView.LibraryPresenter.CreateElementMacro(macroId);

                    await activeDoc.ReplaceMacroElement(elementMacro, newMacro, _mainView.InitializeElementService).WithAggregatedExceptions();
                }
                catch (AggregateException exception)
                {
                    var exc = exception.Flatten().GetBaseException();

                    var message = string.Format("{0}\r\n\r\n{1}", NText.ReplaceMacroError, exc).ToHtml();

                    // Unlike the replace command, no owner window is passed to ShowMessage here.
                    _mainView.Presenter.ShowMessage(message, MessageBoxButtons.OK, OwenSystemImages.Error);
                }
                catch (Exception exception)
                {
                    var message = string.Format("{0}\r\n\r\n{1}", NText.ReplaceMacroError, exception).ToHtml();

                    _mainView.Presenter.ShowMessage(message, MessageBoxButtons.OK, OwenSystemImages.Error);
                }
            };

            return result;
        }

        public NCommand CreateMacroFromSelectionCommand(System.Collections.Generic.IEnumerable<INNode> nodes, NDrawingView view, IFormView form)
        {
            // Finds the type names allowed in a macro for the current macro target's device
            // description and this document.
            var typeNames = new GetAllowedTypeNamesForMacroCreatingService(form.Presenter.GetMacroTarget().GetDeviceDescription()).GetByDocument(view.Document, "FunctionBlock", "ProgramRelayFBD.");

            var insertableNodesService = new GetInsertableNodesService();
            // Keeps only the selected nodes whose types are in that list; the count decides
            // whether the command is enabled.
            var insertableNodes = insertableNodesService.GetByTypes(typeNames, nodes, view.Document);

            var result = new NCommand(new NCommandProperties()
            {
                Text = NText.MacroFromSelectionText,
                ImageInfo = { Image = NText.Macro_16, DrawMode = ImageDrawMode.Centered },
                Shortcut = new NShortcut(Keys.M, Keys.Control),
                BeginGroup = true
            }){
                // Disabled when no selected node qualifies; an empty selection gives a count of 0.
                Enabled = insertableNodes.Count > 0,
            };

            // The click casts the view to ICreateMacro, so a view that does not implement it
            // throws InvalidCastException.
            result.Click += async (sender, args) =>
            {
                ((ICreateMacro) view).CreateMacroFromSelection();
            };
            return result;
        }

        public NCommand CreateScrollToVariableReferencesCommand(
            NDrawingDocument drawingDocument,
            System.Collections.Generic.IEnumerable<VariableReferenceFromDocument> references
        )
        {
            // Materialized once, so Any and Select do not enumerate the source twice.
            var refs = references.ToList();

            if (!refs.Any())
            {
                // An empty list is rejected, because the parent item would otherwise hold a
                // submenu with no entries.
                throw new InvalidOperationException(nameof(references));
            }

            // One child item per reference, captioned with its path; its click searches for that
            // reference's element.
            var commands = refs.Select(r =>
            {
                var command =  new NCommand(new NCommandProperties()
                {
                    Text = r.GetPath(),
                });

                command.Click += (s, a) =>
                {
                    // The search service is looked up from the document on each click; clearing
                    // old results first leaves only this element's search in the results.
                    var searchService = (SearchService)drawingDocument.GetServiceOfType(typeof(SearchService));
                    searchService.ClearResults();
                    searchService.FindElementById(r.Element.UniqueId);
                };

                return command;
            }).ToArray();

            var result = new NCommand(new NCommandProperties()
            {
                BeginGroup = true,
                Text = NText.ShowReferences,
            });
            // The parent has no Click handler; it only holds the children as a submenu.
            result.Commands.AddRange(commands);
            return result;
        }

        public NCommandContext ForStFunctionCreation()
        {
            // Returns a command context, whose Executed event fires on Ctrl+Shift+F or when it is
            // invoked from the UI.
            var result = new NCommandContext
            {
                Properties = new NCommandProperties()
                {
                    ImageInfo =
                    {
                        Image = NText.FxStCreate_24,
                    },
                    Shortcut = new NShortcut(Keys.F, Keys.Shift | Keys.Control),
                    Text = NText.CreateStFunctionText,
                }
            };

            result.Executed += (object _, CommandContextEventArgs _) => _mainView.Presenter.CreateStFunction();

            return result;
        }

        public NCommand CreateEditStFunctionCommand(Func<Guid> getFunctionUId)
        {
            var result = new NCommand(new NCommandProperties()
            {
                Text = NText.EditStFunction,
            });
            result.Properties.ImageInfo.Image = Owen.ExternalInterfaces.Properties.Resources.replace;

            // The function id is read through the delegate on each click, so it matches the item
            // that is current at that moment.
            result.Click += (object _, CommandEventArgs _) => _mainView.Presenter.ShowDocumentByFunctionId(getFunctionUId());

            return result;
        }

        public NCommand CreateShowStFunctionUsagesCommand(Func<Guid> getFunctionId)
        {
            var result = new NCommand(new NCommandProperties
            {
                Text = NText.LibraryContextMenu_ShowUsages
            });

            result.Properties.ImageInfo.Image = NText.FindUsages_16;

            // A new usages panel is made on each click and passed to the presenter with the
            // function id.
            result.Click += (object _, CommandEventArgs _) => _mainView.Presenter.ShowStFunctionUsages(getFunctionId(), new ShowUsagesPanel());
            return result;
        }

        public NCommand CreateRefreshUsagesPanelCommand(IUsagesPanelPresenter usagePanelPresenter)
        {
            var result = new NCommand(new NCommandProperties()
            {
                Text = NText.RefreshUsagesPanel,
                ImageInfo =
                {
                    Image = NText.RefreshUsages_16,
                }
            });
            // F5 with no modifier keys triggers the refresh.
            result.Properties.Shortcut = new NShortcut(Keys.F5, Keys.None);

            result.Click += (object _, CommandEventArgs _) => usagePanelPresenter.RefreshUsagesPanel();

            return result;
        }

        public NCommand CreateGoToUsageCommand(Action<NLightUIItem> executeCommandAction, NLightUIItem node)
        {
            var result = new NCommand(new NCommandProperties()
            {
                Text = NText.GoToUsage,
                ImageInfo =
                {
                    Image = NText.GoToUsages_16,
                }
            });

            result.Click += (object _, CommandEventArgs _) =>
            {
                // A null action makes the click do nothing.
                executeCommandAction?.Invoke(node);
            };
            return result;
        }
    }
}
