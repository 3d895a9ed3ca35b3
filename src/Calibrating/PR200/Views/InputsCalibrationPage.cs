/*
 * Drives the input-calibration step of the wizard. On entering the page, Back is hidden, the
 * presenter's text is shown, and a marquee task dialog with a stop button is built. The
 * presenter's cancel event and time filter are then reset. StepForward passes that dialog to the
 * presenter's measurement and blocks until it finishes. If setup or measurement fails, the user is
 * told, the device parameters are restored and the wizard is finished. OnCancel also restores the
 * parameters, and the presenter is disposed together with the page.
 */
namespace ProgramRelayFBD.Calibrating.PR200.Views
{
    using Nevron.GraphicsCore;
    using Nevron.UI;
    using Nevron.UI.WinForm.Controls;
    using Owen.ExternalInterfaces;
    using ProgramRelayFBD.Calibrating.PR200.Presenters;
    using ProgramRelayFBD.Properties;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class InputsCalibrationPage : PageBase
    {
        private readonly IInputsCalibrationPresenter _presenter;
        private readonly Device _device;
        private NTaskDialog _dlg;
        private System.ComponentModel.IContainer components;
        private NRichTextLabel textMessage;

        public override string Title => Resources.String381;
     
        private InputsCalibrationPage()
        {
            InitializeComponent();
        }

        public InputsCalibrationPage(IInputsCalibrationPresenter presenter, Device device) : this()
        {
            _presenter = presenter;
            _device = device;
            // The presenter is disposed only if it implements IDisposable, because the as-cast
            // yields null otherwise.
            Disposed += ((sender,args)=>
            {
                (_presenter as IDisposable)?.Dispose();
            });
        }

        public override void OnGoneToNext()
        {
            // Back is hidden so the user cannot return once calibration has started.
            Wizard.SetVisiblePrevButton(false);
            textMessage.Text = _presenter.GetDisplayedText();
            Image image = Resources.tunning.ToBitmap();
            // A new dialog is built on every entry and kept in _dlg, because StepForward hands it
            // to PerformMeasurement. It is only configured here, not shown.
            _dlg = new NTaskDialog()
                       {
                           PreferredWidth= 400,
                           DisplayPosition = TaskDialogDisplayPosition.OwnerCenter,
                           Title = Resources.String382
                       };
            ((NImageAndTextItem)_dlg.Content).Image = image;
            ((NImageAndTextItem)_dlg.Content).ImageSize = new NSize(32, 32);
            _dlg.ProgressType = TaskDialogProgressType.Marquee;
            _dlg.MarqueeProgress.RepeatInterval = 15;
            // The marquee animation is started before the dialog is shown, so it is already
            // running when the measurement displays it.
            _dlg.MarqueeProgress.Start();
            // The delegate is first set to null so the lambda can refer to itself and unsubscribe.
            NTaskDialogCallBack handler = null;
            handler=(sender,e) =>
                        {
                            switch (e.Notification)
                            {
                                // On destruction the handler detaches itself and raises the stop
                                // signal. Closing the dialog by any means therefore signals a
                                // stop.
                                case TaskDialogNotification.Destroyed:
                                    _dlg.Notify -= handler;
                                    _presenter.SetStopSignal();
                                    break;
                                case TaskDialogNotification.ButtonClicked:
                                    // Only the user button built below, which is given Id 2,
                                    // raises the stop signal. Clicks on any other button are
                                    // ignored.
                                    if (((NUIFrameworkElement) ((NPushButtonElement) sender)).Id == 2)
                                        _presenter.SetStopSignal();
                                    break;
                            }
                        };
            _dlg.Notify += handler;
            var button = new NPushButtonElement();
            ((NImageAndTextItem)button).Text = Resources.String383;
            ((NUIFrameworkElement)button).Id = 2;
            NPushButtonElement btn = button;
            _dlg.UserButtons = new NPushButtonElement[] { btn };
            // The cancel event is reset before the time filter. A stop signal left over from an
            // earlier pass therefore cannot cancel this one.
            _presenter.ResetCancelEvent();
            try
            {
                _presenter.ResetTimeFilter();
            }
            catch (InvalidOperationException exception)
            {
                // If the time-filter reset fails with InvalidOperationException, the message is
                // shown and a restore is attempted. The wizard then finishes in finally whether or
                // not the restore succeeds. Other exception types are not caught here.
                MessageBoxEx.Show(exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                                  OwenSystemImages.Exclamation, this);
                try
                {
                    _presenter.RestoreDeviceParameters(_device, true);
                }
                catch (InvalidOperationException ex)
                {
                    MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                                      OwenSystemImages.Exclamation, this);
                }
                finally
                {
                    Wizard.Finish();
                }
                
            }
        }

     
        public override void OnCancel()
        {
            // Unlike the other restore calls, this one catches no exception.
            _presenter.RestoreDeviceParameters(_device, true);
        }

        public override bool StepForward()
        {
            try
            {
                // Wait blocks the UI thread until the measurement task completes. Any failure
                // arrives wrapped in an AggregateException.
                _presenter.PerformMeasurement(Wizard, _dlg, _device).Wait();
               return true;
            }
            catch (AggregateException exception)
            {
               
                // Cancellation shows an information message and InvalidOperationException shows
                // its own text. Any other inner exception returns false, so Handle rethrows it in
                // a new AggregateException, and the restore and Finish below are skipped.
                exception.Handle(e =>
                                     {
                                         if (e is OperationCanceledException)
                                         {
                                             MessageBoxEx.Show(Resources.String310, Brand.Current.AppTitle,
                                                               MessageBoxButtons.OK,
                                                               OwenSystemImages.Information, this);
                                         }
                                         else if (e is InvalidOperationException)
                                         {
                                             MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                                                               OwenSystemImages.Exclamation, this);
                                         }
                                         else 
                                         { return false;}
                                         return true;
                                     });
                // This runs only when every inner exception was handled above. The wizard is
                // finished even if the restore throws.
                try
                {
                    _presenter.RestoreDeviceParameters(_device, true);
                }
                catch (InvalidOperationException ex)
                {
                    MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                                      OwenSystemImages.Exclamation, this);
                }
                finally
                {
                    Wizard.Finish();
                }
                
            }
            // Returning false keeps the wizard from advancing after a failure.
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            textMessage = new NRichTextLabel();
            ((ISupportInitialize)textMessage).BeginInit();
            SuspendLayout();
            ((NDecorator)textMessage).FillInfo.FillStyle = (FillStyle)1;
            ((NImageAndTextItem)textMessage.Item).ContentAlign = ContentAlignment.TopLeft;
            ((NUIElement)textMessage.Item).Padding = new NPadding(5);
            textMessage.Location = new System.Drawing.Point(9, 8);
            textMessage.Name = "textMessage";
            ((NRenderInfo)((NShadowDecorator)textMessage).ShadowInfo).Draw = false;
            textMessage.Size = new System.Drawing.Size(427, 159);
            ((NDecorator)textMessage).StrokeInfo.Rounding = 5;
            textMessage.TabIndex = 0;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(textMessage);
            Name = "InputsCalibrationPage";
            Padding = new Padding(5);
            Size = new System.Drawing.Size(440, 175);
            ((ISupportInitialize)textMessage).EndInit();
            ResumeLayout(false);

        }
    }
}
