using Owen.ExternalInterfaces;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;

public partial class ElementSelectionPage : UserControl, IWizardPage
{
	/// <summary>
	/// The _device
	/// </summary>
	private readonly Owen.ProgrammableRelay.DeviceDescription _deviceDescription;
	/// <summary>
	/// Kept only so the output branch can read and write the POU parameters of this device; the
	/// parameterless constructor leaves it null.
	/// </summary>
	private readonly Device _device;

	/// <summary>
	/// The _dynamic wizard
	/// </summary>
	private readonly IWizardDynamic _dynamicWizard;

	/// <summary>
	/// ссылка на презентер
	/// </summary>
	private readonly IElementSelectionPresenter _presenter;

	/// <summary>
	/// element selection page
	/// </summary>
	public ElementSelectionPage () => InitializeComponent ();

	/// <summary>
	/// Initializes a new instance of the <see cref="ElementSelectionPage" /> class.
	/// </summary>
	/// <param name="device">The device.</param>
	/// <param name="presenter">The presenter.</param>
	public ElementSelectionPage ( Device device, IElementSelectionPresenter presenter ) : this () { _presenter = presenter; _device = device; }

	/// <summary>
	/// Gets the title.
	/// </summary>
	/// <value>The title.</value>
	public string Title => Resources.String363;

	/// <summary>
	/// Gets or sets the wizard.
	/// </summary>
	/// <value>The wizard.</value>
	public IWizard Wizard { get; set; }

	/// <summary>
	/// Gets a value indicating whether this instance is skip.
	/// </summary>
	/// <value><c>true</c> if this instance is skip; otherwise, <c>false</c>.</value>
	public bool IsSkip => false;

	/// <summary>
	/// Activates this instance.
	/// </summary>
	public void Activate () => Wizard.ShowCancelOnly ( false );

	/// <summary>
	/// Finishes this instance.
	/// </summary>
	/// <returns><c>true</c> if XXXX, <c>false</c> otherwise.</returns>
	public bool Finish () => false;

	/// <summary>
	/// Called when [cancel].
	/// </summary>
	public void OnCancel () { }

	/// <summary>
	/// Called when [going to previous].
	/// </summary>
	/// <exception cref="System.NotSupportedException">IWizardDynamic</exception>
	public void OnGoingToPrevious ()
	{
		// The wait cursor covers only the presenter call; it is disposed before the wizard check,
		// so a thrown NotSupportedException is not raised under a busy cursor.
		using ( new WaitCursor ( this ) )
		{
			_presenter.EnableLogic ();
		}
		if ( Wizard is not IWizardDynamic dynamicWizard )
			throw new NotSupportedException ( nameof ( IWizardDynamic ) );

		// Going back drops every page this page added, so choosing the other branch next time does
		// not stack input and output pages together.
		dynamicWizard.RemoveAllPagesAfter ( this );
	}

	/// <summary>
	/// Called when [going to next].
	/// </summary>
	public void OnGoingToNext () { }
	/// <summary>
	/// Called when [gone to next].
	/// </summary>
	public void OnGoneToNext () { }

	/// <summary>
	/// Steps the forward.
	/// </summary>
	/// <returns><c>true</c> if XXXX, <c>false</c> otherwise.</returns>
	public bool StepForward () => true;
	/// <summary>
	/// Handles the Click event of the OnAnaloqueInputsClick control.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
	private void OnAnaloqueInputsClick ( object sender, System.EventArgs e )
	{
		// Logic is disabled before any input pages are added; OnGoingToPrevious turns it back on,
		// so the two calls must stay paired.
		using ( new WaitCursor ( this ) )
		{
			_presenter.DisableLogic ();
		}
		if ( Wizard is not IWizardDynamic dynamicWizard )
			throw new NotSupportedException ( nameof ( IWizardDynamic ) );

		var inputsTypeSelectionPage = _presenter.CreateInputCalibrationTypeSelection ();
		dynamicWizard.AddPages ( new List<IWizardPage> { inputsTypeSelectionPage } );

		// Advances only after the type selection page is in the wizard; firing first would move to
		// whatever page followed before.
		Wizard.FireWizardNext ( false );
	}

	/// <summary>
	/// Handles the Click event of the OnAnaloqueOutputsClick control.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
	private void OnAnaloqueOutputsClick ( object sender, System.EventArgs e )
	{
		// Parameters are read before asking for output pages, since the page list may depend on
		// what was read.
		_presenter.ReadPouParameters ( _device );
		var outputPages = _presenter.GetOutputPages ().ToList ();
		// No output pages means nothing to calibrate; the user is told and no page is added and
		// the logic is left untouched.
		if ( outputPages.Count == 0 )
		{
			MessageBoxEx.Show ( Resources.String368, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Information, this, null );
			return;
		}
		try
		{
			// The extended pages get a callback that writes the POU parameters later, when the
			// wizard runs it, not now.
			AddPagesToWizard ( _presenter.GetExtendedPages ( () =>
			{
				// The cursor is set on the wizard window because the callback runs after this page
				// may no longer be shown.
				using var waitCursor = new WaitCursor ( (Control) Wizard.Window );
				try
				{
					_presenter.WritePouParameters ( _device );
				}
				catch ( InvalidOperationException exception )
				{
					MessageBoxEx.Show ( exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Error, this, null );
					// Rethrown after the message so the wizard step that called the callback also
					// sees the failure and does not carry on.
					throw;
				}
			} ) );
		}
		catch ( InvalidOperationException exception )
		{
			// A failure building the extended pages is only reported; the plain output pages are
			// still added below.
			MessageBoxEx.Show ( exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Information, this, null );
		}
		catch ( FileNotFoundException )
		{ }
		// Extended pages, if any, are added first, so they come before the output pages in the
		// wizard order.
		AddPagesToWizard ( outputPages );

		Cursor.Current = Cursors.WaitCursor;
		try
		{
			// If preparation fails the method returns after the message, removing the added pages
			// and not advancing.
			_presenter.PrepareAnalogOutputsCalibrating ( _device );
		}
		catch ( InvalidOperationException exception )
		{
			MessageBoxEx.Show ( exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this, null );
			( (IWizardDynamic) Wizard ).RemoveAllPagesAfter ( this );
			return;
		}
		finally
		{
			Cursor.Current = Cursors.Default;
		}
		// The parameters are kept in Tag as a list snapshot so later pages can read them from this
		// page.
		Tag = _presenter.GetPouParameters ().OfType<IParameter> ().ToList ();
		Wizard.FireWizardNext ( false );
	}

	/// <summary>
	/// Adds the pages to wizard.
	/// </summary>
	/// <param name="pages">The pages.</param>
	/// <exception cref="System.NotSupportedException"></exception>
	internal void AddPagesToWizard ( IEnumerable<IWizardPage> pages )
	{
		if ( Wizard is not IWizardDynamic dynamicWizard )
			throw new NotSupportedException ( string.Format ( Owen.ExternalInterfaces.Properties.Resources.InterfaceNotImplement, "Wizard", "IWizardDynamic." ) );

		dynamicWizard.AddPages ( pages );
	}
}
