// Stand-in for the maker's wizard contracts (Owen.ExternalInterfaces): the host that steps through pages and the pages it shows.
using System.Windows.Forms;

namespace Owen.ExternalInterfaces
{
    /// <summary>The window that shows a wizard's pages one after another, with its navigation buttons.</summary>
    public interface IWizard
    {
        /// <summary>The wizard's window, the owner of the messages its pages show.</summary>
        IWin32Window Window { get; }

        /// <summary>The pages, in the order they are shown.</summary>
        List<IWizardPage> Pages { get; }

        /// <summary>True while the last page is shown.</summary>
        bool IsFinishPage { get; }

        /// <summary>Goes to the next page, asking the current page first unless <paramref name="checkPage"/> is false.</summary>
        void FireWizardNext(bool checkPage = true);

        /// <summary>Ends the wizard with the given result.</summary>
        void Finish(object result = null);

        void Close();

        void SetFinish(bool isFinish);

        void ShowFinishOnly(bool finishOnly);

        void ShowCancelOnly(bool cancelOnly);

        void SetVisiblePrevButton(bool visible);

        void SetVisibleNextButton(bool visible);

        void SetVisibleCancelButton(bool visible);

        void SetVisibleRepeatButton(bool visible);
    }

    /// <summary>A wizard whose pages can change while it runs.</summary>
    public interface IWizardDynamic
    {
        void AddPages(IEnumerable<IWizardPage> pages);

        void RemovePages(IEnumerable<IWizardPage> pages);

        /// <summary>Removes every page that follows the given one.</summary>
        void RemoveAllPagesAfter(IWizardPage page);
    }

    /// <summary>One page of a wizard.</summary>
    public interface IWizardPage : IDisposable
    {
        IWizard Wizard { get; set; }

        string Title { get; }

        /// <summary>True when the wizard passes this page by.</summary>
        bool IsSkip { get; }

        object Tag { get; set; }

        /// <summary>Called when the page is shown.</summary>
        void Activate();

        /// <summary>Whether the wizard may go on to the next page.</summary>
        bool StepForward();

        /// <summary>Whether the wizard may finish on this page.</summary>
        bool Finish();

        void OnGoingToNext();

        void OnGoneToNext();

        void OnGoingToPrevious();

        void OnCancel();
    }
}
