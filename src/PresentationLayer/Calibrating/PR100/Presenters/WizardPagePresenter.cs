/*
 * Base class for presenters bound to one wizard page; the constructor rejects a null page so
 * derived classes can use _page without checking.
 */
using System;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    internal abstract class WizardPagePresenter
    {
        protected readonly IWizardPage _page;

        protected WizardPagePresenter(IWizardPage page)
        {
            _page = page ?? throw new ArgumentNullException(nameof(page));
        }
    }
}
