/*
 * Wizard view: load and initializing events, a page list, a tag, and setting the shown page.
 */
using Owen.ExternalInterfaces;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD
{
    interface IWizardView
    {
        event EventHandler Load;
        event EventHandler Initializing;

        List<IWizardPage> Pages { get; }
        object Tag { get; set; }

        void SetContent(IWizardPage page);
    }
}
