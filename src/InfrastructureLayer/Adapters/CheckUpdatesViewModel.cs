/*
 * Checks the update service for a newer release and for critical updates to the running version.
 * It reports progress and errors through the bindable CheckUpdateAction property, and raises
 * RowCreated with a table row for each update it finds. CheckUpdates starts two version queries in
 * parallel. Their continuations run on the captured UI scheduler, where they compare versions and
 * build rows. A final continuation, also on that scheduler, sets the status text from the outcome.
 * InstallUpdate depends on the row layout built by CreateTreeNode. It records whether the
 * application has to close.
 */
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Reflection;
using System.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.General;
using ProgramRelayFBD.MVP;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

internal sealed class CheckUpdatesViewModel : BaseViewModel
{
    private readonly FormPresenter _mainPresenter;
    public event Action<object, DataGridViewRow> RowCreated;
    private string _checkUpdatesError;

    /// <summary>
    /// Set only by InstallUpdate, from the result of the presenter's RunUpdate.
    /// </summary>
    private bool _isNeedCloseApplication;
    public bool IsNeedCloseApplication
    {
        get { return _isNeedCloseApplication; }
    }

	public CheckUpdatesViewModel(FormPresenter mainPresenter)
	{
        _mainPresenter = mainPresenter;
	}

	/// <summary>
	/// Holds the status text shown while checking: a searching message, an empty string on success,
	/// or an error message.
	/// </summary>
	public string CheckUpdateAction
	{
		get { return _checkUpdatesError; }
		set
		{
			_checkUpdatesError = value;
			OnPropertyChanged(() => CheckUpdateAction);
		}
	}

    internal void CheckUpdates()
    {
		string updateServiceAddress = Brand.Current.GetAddressOfUpdates(
          (_mainPresenter.IsTestUpdate));

		// Captures the synchronization context of the calling thread, so this method must be
		// called on the UI thread. All continuations below run there, which lets them raise
		// RowCreated and change bound properties.
		var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
        CheckUpdateAction = Properties.Resources.SearchUpdates;
        Version assembleVersion = Assembly.GetExecutingAssembly().GetName().Version;
        string newReleaseAddress = 
          Path.Combine(updateServiceAddress, "NewRelease/"); 
        // The critical update folder is named after the running major.minor version. Only build
        // and revision can differ there, which is why the second check compares by build and
        // revision, while the new release check compares by major and minor.
        string criticalUpdateAddress = Path.Combine(updateServiceAddress, 
          $"{_mainPresenter.GetMajorMinorVersion()}/"); 
        Task[] tasks = new Task[]
        { 
            _mainPresenter.CheckApplicationNewVersionAsync(newReleaseAddress).ContinueWith(task =>
            {
                // If the query task faulted, reading Result throws, and this continuation faults
                // too. ContinueWhenAll detects that through IsFaulted.
                string version = task.Result;
				if (assembleVersion.IsLessByMajorMinor(version))
                    FireTreeNodeCreated(CreateTreeNode(Properties.Resources.NewRelease,
                      version, newReleaseAddress));
            }, scheduler), 
            _mainPresenter.CheckApplicationNewVersionAsync(criticalUpdateAddress).ContinueWith(task =>
            {
                string version = task.Result;
				if (assembleVersion.IsLessByBuildRevision(version))
                    FireTreeNodeCreated(CreateTreeNode(Properties.Resources.CriticalUpdates, 
                      version, criticalUpdateAddress));
            }, scheduler)
        };

        // Runs after both checks have finished. With no faults the status is cleared. Otherwise
        // the first exception that is not a WebException is reported by its base message. If every
        // failure was a WebException, a not-connected message is shown instead.
        Task.Factory.ContinueWhenAll(tasks, (tasks1) =>
        {
            List<Task> faultTasks = tasks1.Where(item => item.IsFaulted).ToList();
            if (faultTasks.Count == 0)
            {
                CheckUpdateAction = string.Empty;
                return;
            }

			Exception ex = HandleExceptions(faultTasks)
                .SelectMany(item => item.InnerExceptions)
                .FirstOrDefault(item => (!(item is WebException)));

            CheckUpdateAction = ex is null ? 
              Properties.Resources.NotConnectedWithServerCriticalReleases : 
              ex.GetBaseException().Message;
        }, default, TaskContinuationOptions.None, scheduler);
    }

    /// <summary>
    /// Yields each faulted task's exception flattened into one level. Handle is given a predicate
    /// that accepts every inner exception, so it does not rethrow any of them.
    /// </summary>
    private static IEnumerable<AggregateException> HandleExceptions(
        IEnumerable<Task> tasks)
    {
        foreach (AggregateException ex in tasks.Select(task => task.Exception)
            .Where(item => item != null))
        {
            ex.Handle((ex) =>
            {
                return true;
            });
                yield return ex.Flatten();
        }
    }
    private void FireTreeNodeCreated(DataGridViewRow row)
    {
        RowCreated?.Invoke(this, row);
    }

    /// <summary>
    /// Builds three cells: the update name, the version with the download address in its Tag, and a
    /// change history link with the version in its Tag. InstallUpdate reads the address back from
    /// cell 1.
    /// </summary>
    private static DataGridViewRow CreateTreeNode(string name, string version, 
        string address)
    {
        DataGridViewRow row = new();
        row.Cells.Add(new DataGridViewTextBoxCell()
        {
            Value = name
        });
        row.Cells.Add(new DataGridViewTextBoxCell()
        {
            Tag = address,
            Value = version
        });
        row.Cells.Add(new DataGridViewLinkCell()
        {
            Tag = version,
            Value = Properties.Resources.ChangeHistory
        });

        return row;
    }

    internal void ShowPageInBrowser(string version)
    {
        var url = Brand.Current.GetVersionHistoryPath(version);
        // UseShellExecute lets the URL open in the system's default handler rather than being
        // started as an executable.
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }

    internal void InstallUpdate(DataGridViewRow selectedRow)
    {
        if (selectedRow == null) 
            throw new ArgumentNullException(nameof(selectedRow));

        // The selected row must come from CreateTreeNode; otherwise cell 1 has no address Tag.
        string path = selectedRow.Cells[1].Tag.ToString();
        _isNeedCloseApplication = _mainPresenter.RunUpdate(path);
    }
}
