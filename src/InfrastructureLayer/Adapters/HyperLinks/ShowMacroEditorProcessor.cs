/*
 * Handles hyperlinks of the form "show document <guid>", ignoring any other text. For a match, the
 * Guid after the prefix goes to the presenter, which opens that document's editor. Messages the
 * presenter passes to the callback appear as exclamation boxes. An AggregateException from the
 * awaited call is flattened, and its innermost message is shown as an error.
 */
using ProgramRelayFBD.PresentationLayer;
using Owen.ExternalInterfaces;
using System;
using System.Windows.Forms;
using AQteck.MessageBox;
using Owen.General;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.HyperLinks
{
    public sealed class ShowMacroEditorProcessor : IHyperLinkProcessor
    {
        private readonly FormPresenter _mainPresenter;
        private readonly IWin32Window _owner;

        public ShowMacroEditorProcessor(FormPresenter mainPresenter, IWin32Window owner)
        {
            _mainPresenter = mainPresenter;
            _owner = owner;
        }

        public async void Handle(string uri)
        {
            if (!uri.StartsWith("show document")) return;
            
            try
            {
                // Replace strips every occurrence of the prefix and Trim drops the separating
                // space, so "show document <guid>" leaves only "<guid>" for Guid.Parse.
                await _mainPresenter.ShowDocumentEditor(Guid.Parse(uri.Replace("show document", string.Empty)
                    .Trim()), message => { MessageBoxEx.Show(message, Brand.Current.AppTitle, owner: _owner, icon: OwenSystemImages.Exclamation); });
            }
            catch (AggregateException @base)
            {
                MessageBoxEx.Show(
                    @base.Flatten().GetBaseInnerException().Message, 
                    Brand.Current.AppTitle, 
                    owner: _owner, 
                    icon: OwenSystemImages.Error);
            }
        }
    }
}
