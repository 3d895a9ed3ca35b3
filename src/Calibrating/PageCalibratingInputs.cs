/*
 * Calibrates the analog inputs of a connected device. StepForward and Finish each start a
 * background task that writes calibration settings, reboots the device and waits for the
 * measurement to settle. StepForward then stores each channel's reading of the minimum signal.
 * Finish computes new gain and offset coefficients from that stored minimum (for current sensors)
 * and the reading of the maximum, writes them, and puts back the settings it recorded before. The
 * worker updates the UI only by posting through the captured SynchronizationContext, showing
 * progress in a task dialog whose cancel button sets a shared stop event that each long step
 * polls. Errors travel as InvalidOperationException messages to a continuation that shows them in
 * a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

using AQteck.MessageBox;

using Nevron.GraphicsCore;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;

using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Properties;

using WinForms = System.Windows.Forms;

namespace ProgramRelayFBD.Calibrating
{
	public partial class PageCalibratingInputs : PageBase
	{
		private readonly IParameterCollection hostParameters;
		private readonly IPageAnalogInput hostInputs;
		private readonly NTaskDialog dlg;
		/// <summary>
		/// Holds 0 or 1 and is changed through Interlocked.Exchange, so Finish can tell whether
		/// this instance has already entered calibration mode.
		/// </summary>
		private int isCalibrationMode;
		/// <summary>
		/// Passed to the reboot strategy factory in RebootDevice.
		/// </summary>
		private readonly DeviceDescription _connecteDeviceDescription;
		private readonly Device _device;
		/// <summary>
		/// Set by the dialog's cancel button; a manual-reset event stays set, so every later
		/// WaitOne(0) poll sees the cancel without blocking.
		/// </summary>
		private readonly ManualResetEvent signalStop = new ManualResetEvent(false);
		/// <summary>
		/// Captured on the thread that builds the page, so posts from the worker task run there and
		/// can touch the dialog and its controls.
		/// </summary>
		private readonly SynchronizationContext context = SynchronizationContext.Current;
		/// <summary>
		/// Filled by SetCalibrationMode with the parameters whose earlier device value is kept in
		/// DefaultValue; Finish resets them from this list.
		/// </summary>
		private readonly List<Parameter> changedParameters = new List<Parameter>();

		public PageCalibratingInputs()
		{
			// Designer-only path; the fields set by the other constructor stay null here.
			this.InitializeComponent();
		}

		internal PageCalibratingInputs(
			IParameterCollection hostParameters, IPageAnalogInput pageInputs, DeviceDescription connecteDeviceDescription, Device device)
			: this()
		{
			this.hostParameters = hostParameters;
			this.hostInputs = pageInputs;
			this._connecteDeviceDescription = connecteDeviceDescription;
			this._device = device;
			this.dlg = new NTaskDialog();
			this.dlg.PreferredWidth = 400;
			this.dlg.DisplayPosition = TaskDialogDisplayPosition.RelativeToWindowCenter;
			this.dlg.Title = Resources.String382;
			this.dlg.Content.Image = Resources.tunning.ToBitmap();
			this.dlg.Content.ImageSize = new NSize(32, 32);
			this.dlg.ProgressType = TaskDialogProgressType.Marquee;
			this.dlg.MarqueeProgress.RepeatInterval = 15;
			this.dlg.MarqueeProgress.Start();

			// Подпишемся на соответствующие события
			NTaskDialogCallBack handler = null;

			// The handler is declared as null first so the lambda can refer to itself and
			// unsubscribe when the dialog closes.
			handler = (sender, e) =>
				{
					switch (e.Notification)
					{
						case TaskDialogNotification.Closed:
							this.dlg.Notify -= handler;
							break;

						case TaskDialogNotification.ButtonClicked:
							{
								// Id 2 is the cancel button created below; only it raises the stop
								// signal.
								if (((NPushButtonElement)sender).Id == 2)
								{
									this.signalStop.Set();
								}
								break;
							}
					}
				};

			this.dlg.Notify += handler;

			NPushButtonElement cancelButton = new NPushButtonElement();
			cancelButton.Text = Resources.String383;
			cancelButton.Id = 2;

			this.dlg.UserButtons = new[] { cancelButton };

			// The stop event is closed when the page is disposed.
			DisposedComponent.Register(this, () => this.signalStop.Close());
		}

		internal DeviceDescription ConnecteDeviceDescription
		{
			get { return this._connecteDeviceDescription; }
		}

		public override string Title
		{
			get { return Resources.String381; }
		}

		public override bool IsSkip
		{
			// For voltage sensors the page reports itself as skipped; the voltage formula in
			// CalculationCoefficients takes zero as the minimum instead of a stored reading.
			get { return this.hostInputs.TypeSensor == EnumTypeSensor.Voltage; }
		}

		public override bool Finish()
		{
			// The UI culture is copied to the worker because float.TryParse and float.ToString
			// there use the current culture on device values.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CalibratingResult result = new CalibratingResult();
			Task.Run(() =>
				{
					// Установим культуру для потока вычислений, отличную от основного потока
					Thread.CurrentThread.CurrentCulture = culture;
					Thread.CurrentThread.CurrentUICulture = culture;

					// Включим режим калибровки
					if (Interlocked.Exchange(ref this.isCalibrationMode, 1) == 0)
					{
						this.context.Post(a => this.dlg.Content.Text = Resources.String387, null);
						this.SetCalibrationMode(this.changedParameters);
					}

					// Перезагружаем прибор
					this.RebootDevice();

					// Ждем окончания измерений
					this.WaitEndingMeasure();

					// A calculation failure is caught and only its message kept, so the restore in
					// finally runs before the error is rethrown with any restore failure appended.
					bool isError = false;
					string errorInfo = null;
					try
					{
						// Расчет и запись коэффициентов
						this.CalculationCoefficients(this._device, result);
					}
					catch (InvalidOperationException exc)
					{
						errorInfo = exc.Message;
					}
					finally
					{
						this.context.Post(a => this.dlg.Content.Text = Resources.String494, null);
						foreach (Parameter parameter in this.changedParameters)
						{
							Trace.WriteLine("Восстанавливаем значение " + parameter);
							if (!this._device.ResetParameter(parameter))
							{
								isError = true;
							}
						}

						if (isError)
						{
							if (!string.IsNullOrEmpty(errorInfo))
							{
								// The "<br/>" breaks are markup for the message text, which
								// already uses tags such as <b>.
								errorInfo += "<br/><br/>" + Resources.String496;
							}
							else
							{
								errorInfo = Resources.String496;
							}
						}
					}

					if (!string.IsNullOrEmpty(errorInfo))
					{
						throw new InvalidOperationException(errorInfo);
					}
				}).ContinueWith(t =>
					{
						string error = null;

						// t.Exception is an AggregateException, so the text thrown above is taken
						// from its inner exception.
						if (t.Exception != null)
						{
							error = t.Exception.InnerException.Message;
						}

						this.context.Post(a =>
							{
								// The cancel state is read before the button is clicked below, so
								// it reflects only a cancel made by the user during the run.
								bool isStoped = this.signalStop.WaitOne(0, false);
								if (!string.IsNullOrEmpty(error))
								{
									MessageBoxEx.Show(
														error,
														Brand.Current.AppTitle,
														WinForms.MessageBoxButtons.OK,
														OwenSystemImages.Exclamation,
														Wizard.Window);
								}

								// Presses the dialog's only user button from code once the work
								// has ended.
								this.dlg.UserButtons[0].PerformClick();

								if (!isStoped)
								{
									MessageBoxEx.Show(
														Resources.String309,
														Brand.Current.AppTitle,
														WinForms.MessageBoxButtons.OK,
														OwenSystemImages.Information,
														Wizard.Window);
								}
								else
								{
									MessageBoxEx.Show(
														Resources.String310,
														Brand.Current.AppTitle,
														WinForms.MessageBoxButtons.OK,
														OwenSystemImages.Information,
														Wizard.Window
									                 );
								}

								// Finishing happens here, after the messages, rather than through
								// the return value below.
								Wizard.Finish(null);
							},
						              null);
					});

			this.dlg.Show(Wizard.Window);

			// Returns at once; the task above completes the wizard later.
			return false;
		}

		public override void OnGoneToNext()
		{
			// The finish page asks for the maximum signal, the other page for the minimum.
			float value = Wizard.IsFinishPage ? this.hostInputs.MaxSignal : this.hostInputs.MinSignal;
			string signal = this.hostInputs.TypeSensor == EnumTypeSensor.Current
			                	? string.Format("{0} {1:F3} {2}", Resources.String372, value, Resources.String373)
			                	: string.Format("{0} {1:F3} {2}", Resources.String374, value, Resources.String375);

			// With one channel the text names it 1-based and bold, e.g. channel index 0 shows as
			// "№1".
			string y = string.Format(
				Resources.String384,
				this.hostInputs.Channels.Length > 1 ? Resources.String385 : Resources.String386 + " <b>№" + (this.hostInputs.Channels[0] + 1) + "</b>",
				signal);
			this.textMessage.Text = Wizard.IsFinishPage ? string.Format(Resources.String495, y) : string.Format(Resources.String307, y);
			// The Back button is hidden on the finish page.
			Wizard.SetVisiblePrevButton(!Wizard.IsFinishPage);
		}

		public override bool StepForward()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			Task.Run(() =>
				{
					// Установим культуру для потока вычислений, отличную от основного потока
					Thread.CurrentThread.CurrentCulture = culture;
					Thread.CurrentThread.CurrentUICulture = culture;

					this.context.Post(a => this.dlg.Content.Text = Resources.String387, null);
					// Включим режим калибровки
					this.SetCalibrationMode(this.changedParameters);
					// Marks calibration mode after the settings were written, so Finish on this
					// instance skips writing them again.
					Interlocked.Exchange(ref this.isCalibrationMode, 1);

					// Перезагружаем прибор
					this.RebootDevice();

					// Ждем окончания измерений
					this.WaitEndingMeasure();

					foreach (int index in this.hostInputs.Channels)
					{
						// A cancel leaves channels not yet read with their previous minimum
						// values.
						if (this.signalStop.WaitOne(0, false))
						{
							break;
						}

						Parameter aIn = new Parameter("A.inn", typeof(float), index);
						if (!this._device.ReadParameter(aIn))
						{
							throw new InvalidOperationException(Resources.String394);
						}

						// The minimum is parsed straight into the host's array at the channel
						// index; CalculationCoefficients later uses it for current sensors.
						if (!float.TryParse(aIn.Value, out this.hostInputs.MinRealValue[index]))
						{
							throw new InvalidOperationException(Resources.String395);
						}
					}
				}).ContinueWith(t =>
					{
						string error = null;

						// As in Finish, the inner exception of the AggregateException carries the
						// message thrown in the task.
						if (t.Exception != null)
						{
							error = t.Exception.InnerException.Message;
						}

						this.context.Post(a =>
							{
								if (!string.IsNullOrEmpty(error))
								{
									MessageBoxEx.Show(
														error,
														Brand.Current.AppTitle,
														WinForms.MessageBoxButtons.OK,
														OwenSystemImages.Exclamation,
														Wizard.Window);
								}
								
								this.dlg.UserButtons[0].PerformClick();
							},
						              null);
					});

			this.dlg.Show(Wizard.Window);
			// Returns true immediately while the task keeps running behind the dialog.
			return true;
		}

		private void SetCalibrationMode(IList<Parameter> changedParameters)
		{
			string[] namesParameters = new[] { "in-t", "in.m", "f.tau", "a.res" };
			// Clearing drops entries from an earlier run; DefaultValue already saved on the
			// parameter objects stays.
			changedParameters.Clear();
			try
			{
				// Сохранить прежние значения, для восстановления их после выхода из мастера калибровки.
				foreach (int index in this.hostInputs.Channels)
				{
					foreach (string nameParameter in namesParameters)
					{
						// A cancel returns without error, leaving the settings written so far in
						// place.
						if (this.signalStop.WaitOne(0, false))
						{
							return;
						}

						// Array.Find gives null when the host has no parameter of this name for
						// the channel, and that name is then skipped.
						Parameter parameter = Array.Find(this.hostParameters.Parameters[nameParameter], item => item.Index == index);
						if (parameter != null)
						{
							// Only f.tau and a.res are recorded for restoring; in-t and in.m are
							// written without being added to the list.
							if (string.Equals(parameter.Name, "f.tau", StringComparison.OrdinalIgnoreCase)
								|| string.Equals(parameter.Name, "a.res", StringComparison.OrdinalIgnoreCase))
							{
								string curValue = parameter.Value;

								// Прочтем реальное настройку и сохраним её как настройка ПО умполчанию.
								if (!this._device.ReadParameter(parameter))
								{
									throw new InvalidOperationException(string.Format(Resources.String497, parameter.Description, Resources.String498));
								}

								// The value read from the device becomes DefaultValue, which is
								// what ResetParameter later restores; Value is then put back so
								// that the calibration setting is what gets written. The page of
								// the maximum comes here again after the page of the minimum has
								// written its setting, so a value saved before is kept.
								parameter.DefaultValue ??= parameter.Value;
								parameter.Value = curValue;
								// Listed before the write below, so a failed write still gets a
								// reset attempt in the catch.
								changedParameters.Add(parameter);
							}

							// Запишем в устройство новое значение настроек
							if (!this._device.WriteParameter(parameter))
							{
								throw new InvalidOperationException(
									string.Format(
										"{2} <b>\"{0}\"</b>.<br/><br/><font color='red'><b>{1}</b></font><br/><br/>{3}",
										parameter.Description,
										parameter.Error,
										Resources.String388,
										Resources.String498));
							}
						}
					}
				}
			}
			catch (InvalidOperationException exc)
			{
				// Undoes what has been changed so far, then rethrows the same message, adding
				// String496 if any reset failed.
				bool isError = false;
				foreach (Parameter parameter in changedParameters)
				{
					if (!this._device.ResetParameter(parameter))
					{
						isError = true;
					}
				}
				throw new InvalidOperationException(exc.Message + (isError ? "<br/><br/>" + Resources.String496 : string.Empty));
			}
		}

		private void RebootDevice()
		{
			this.context.Post(a => this.dlg.Content.Text = Resources.String389, null);
			// Отошлем команду перезагрузки и будем ждать окончания перезагрузки.
			IRebootDeviceStrategy strategy = this._device.RebootDeviceStrategyFactory.Create(this._connecteDeviceDescription);

			// The load command is sent before waiting; the strategy waits for the device to come
			// back and gives up on a cancel through the stop event.
			this._device.SendLoadCmd(true);
			if (!strategy.WaitingReboot(this._device, 7, this.signalStop))
			{
				throw new InvalidOperationException(Resources.String390);
			}
		}

		private void WaitEndingMeasure()
		{
			this.context.Post(a => this.dlg.Content.Text = Resources.String392, null);
			// Подождать окончания сканирования. Время задержки равняется = 10 * f.tau + 2 секунды
			float maxTau = 0;
			Array.ForEach(
				this.hostParameters.Parameters["f.tau"],
				item =>
					{
						float tau;
						if (float.TryParse(item.Value, out tau))
						{
							maxTau = Math.Max(maxTau, tau);
						}
					});

			// For example, a largest f.tau of 0.5 gives 7000 ms; the loop shows 7 down to 0 and
			// sleeps eight times, about 8 s.
			float waitTime = 10000 * maxTau + 2000;
			while (waitTime >= 0)
			{
				this.context.Post(
					a => this.dlg.Content.Text = string.Format("{1} {0} {2}.", (int)(waitTime / 1000f), Resources.String392, Resources.String129),
					null);
				Thread.Sleep(1000);
				if (this.signalStop.WaitOne(0, false))
				{
					// On cancel the wait ends early with no error, and the caller goes on.
					return;
				}

				waitTime -= 1000;
			}
		}

		private void CalculationCoefficients(Device device, CalibratingResult result)
		{
			this.context.Post(a => this.dlg.Content.Text = Resources.String393, null);

			foreach (int index in this.hostInputs.Channels)
			{
				// After a cancel, channels already handled keep their newly written coefficients.
				if (this.signalStop.WaitOne(0, false))
				{
					break;
				}

				Parameter aIn = new Parameter("A.inn", typeof(float), index);
				Parameter adcA = new Parameter("Adc.a", typeof(float), index);
				Parameter adcB = new Parameter("Adc.b", typeof(float), index);
				Parameter aInL = new Parameter("Ain.L", typeof(float), index);
				Parameter aInH = new Parameter("Ain.H", typeof(float), index);
				Parameter aRes = new Parameter("A.res", typeof(float), index);

				if (!device.ReadParameter(aIn))
				{
					throw new InvalidOperationException(Resources.String394);
				}

				if (!device.ReadParameter(adcA))
				{
					throw new InvalidOperationException(Resources.String411 + " A.");
				}

				if (!device.ReadParameter(adcB))
				{
					throw new InvalidOperationException(Resources.String411 + " B.");
				}

				if (!device.ReadParameter(aInL))
				{
					throw new InvalidOperationException(Resources.String412);
				}

				if (!device.ReadParameter(aInH))
				{
					throw new InvalidOperationException(Resources.String413);
				}

				if (!device.ReadParameter(aRes))
				{
					throw new InvalidOperationException(Resources.String410);
				}

				float realAIn;
				if (!float.TryParse(aIn.Value, out realAIn))
				{
					throw new InvalidOperationException(Resources.String395);
				}

				float a, b;
				if (!float.TryParse(adcA.Value, out a) || !float.TryParse(adcB.Value, out b))
				{
					throw new InvalidOperationException(Resources.String376);
				}

				float la, ha;
				if (!float.TryParse(aInL.Value, out la) || !float.TryParse(aInH.Value, out ha))
				{
					throw new InvalidOperationException(Resources.String396);
				}

				float res;
				if (!float.TryParse(aRes.Value, out res))
				{
					throw new InvalidOperationException(Resources.String397);
				}

				float xk, xn, ak, bk;

				if (this.hostInputs.TypeSensor == EnumTypeSensor.Voltage)
				{
					// Для напряжения:
					xn = ((0 - la) / (ha - la) - b) / a; // Minimum code
					xk = ((realAIn - la) / (ha - la) - b) / a; // Maximum code
					ak = (this.hostInputs.MinSignal / 10 - this.hostInputs.MaxSignal / 10) / (xn - xk);
					bk = this.hostInputs.MinSignal / 10 - ak * xn;
				}
				else
				{
					// Для тока:
					xn = ((0.8f * (this.hostInputs.MinRealValue[index] - la) / (ha - la) + 0.2f) * (this.hostInputs.Resistor / 500f) - b) / a;
					xk = ((0.8f * (realAIn - la) / (ha - la) + 0.2f) * (this.hostInputs.Resistor / 500f) - b) / a;
					ak = (this.hostInputs.MinSignal / 20 - this.hostInputs.MaxSignal / 20) / (xn - xk) * this.hostInputs.Resistor / 500;
					bk = this.hostInputs.MinSignal / 20 * this.hostInputs.Resistor / 500 - ak * xn;
				}

				// Percentage deviation of the new gain from 1; ak=1.0204 gives about 2.04.
				float delta = Math.Abs(ak * 100) - 100;

				// A gain outside 0.9..1.1 stops the run before anything is written for this
				// channel; the message shows the 1-based channel and the deviation.
				if (ak < 0.9f || ak > 1.1f)
				{
					throw new InvalidOperationException(string.Format(Resources.String398, index + 1, delta));
				}

				result.A = delta;

				// Запись новых коэффициентов
				adcA.Value = ak.ToString();
				adcB.Value = bk.ToString();

				if (!device.WriteParameter(adcA))
				{
					throw new InvalidOperationException(Resources.String380 + " A.");
				}

				// If this write fails, the new A has already been written for this channel.
				if (!device.WriteParameter(adcB))
				{
					throw new InvalidOperationException(Resources.String380 + " B.");
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private sealed class CalibratingResult
		{
			/// <summary>
			/// Set to the last computed deviation; stays null if no channel reaches that point.
			/// </summary>
			public float? A { get; set; }
		}
	}
}
