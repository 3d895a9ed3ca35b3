/*
 * A WinForms panel that hosts WPF content and presents one ST function document as its own single
 * view, so the focused, main and only view all return this adapter. Activating the view clears the
 * property grid by selecting the empty element. Closing, deactivation and library initialization
 * do nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.Integration;
using Nevron.UI;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    public sealed class FunctionEditorAdapter : ElementHost, IViewPanel, IDocumentContainer, IActivatedView
    {
        private readonly Document _document;
        private readonly IObjectPropertyView _propertyView;

        /// <summary>
        /// document is stored without a null check; only propertyView is required and throws when
        /// null.
        /// </summary>
        public FunctionEditorAdapter(Document document, IObjectPropertyView propertyView)
        {
            _document = document;
            _propertyView = propertyView ?? throw new ArgumentNullException(nameof(propertyView));
        }

        #region IViewContainer
        public IDocumentContainer GetFocusedView() => this;

        public IEnumerable<IDocumentContainer> GetAllViews()
        {
            yield return this;
        }

        public IDocumentContainer GetMainView() => this;

        public void OnClosing(NCancelEventArgs args)
        { 
        }
        #endregion

        #region IViewPanel
        /// <summary>
        /// The function's document, so callers read its FunctionId without a cast.
        /// </summary>
        public Document Document => _document;

        /// <summary>
        /// The explicit interface member returns the same instance as the public Document property,
        /// typed as IDocument.
        /// </summary>
        IDocument IDocumentContainer.Document => _document;

        public void InitializeLibrary(Type typeLibraryDocument)
        {
        }
        #endregion
        public void OnActivatedView()
        {
            _propertyView.SelectElement(EmptySelectableElement.Instance);
        }

        public void OnDeactivatedView()
        {
        }
    }
}
