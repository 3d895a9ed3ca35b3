/*
 * Shows popup notifications stacked upward from the bottom right of a working area and skips a
 * message equal to one already open. Each popup is sized by measuring its rich text, tracked with
 * its message until it closes, and routes hyperlink clicks back to that message's commands. The
 * Once variants also skip a message equal to the last one shown, even after that popup has closed.
 * Dispose releases only the timer; popups dispose themselves when closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using Nevron.GraphicsCore;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Managers;
using Trace = System.Diagnostics.Trace;
using System.Windows.Forms;
using Owen.DeviceContainersVer2;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer
{
	/// <summary>
	///     Сервис отображения оповещений о ходе выполнения.
	/// </summary>
	public sealed class PopupNotifyService : IDisposable
	{
		/// <summary>
		/// Open popups paired with their messages, oldest first; the last entry is the highest in
		/// the stack and positions the next one.
		/// </summary>
		private readonly List<(NPopupNotify, MessageItem)> _notifies = new List<(NPopupNotify, MessageItem)>();

		private readonly Rectangle _workingArea;

		// Минимальная ширина всплывающего окна.
		internal const int PopupWindowWidth = 350;

		/// <summary>
		/// Milliseconds, used both as the timer interval and as the visible span of auto-hiding
		/// popups.
		/// </summary>
		private const int _timeAutoclose = 5000;

		private readonly System.Windows.Forms.Timer _timerAutoClose;

		private bool _disposed;

		private MessageItem _lastMessage;

		/// <summary>
		///     Инициализирует новый экземпляр класса.
		/// </summary>
		/// <param name="workingArea">Размер области (размер экрана).</param>
		public PopupNotifyService(Rectangle workingArea)
		{
			_workingArea = workingArea;
			// Starts as an empty message so that ShowMessageOnce always has a last message to
			// compare against.
			_lastMessage = new MessageItem(string.Empty, string.Empty, null);

			_timerAutoClose = new System.Windows.Forms.Timer { Interval = _timeAutoclose };
			_timerAutoClose.Tick += timerAutoClose_Tick;
		}

		internal void ShowMessageOnce(MessageItem messageItem, Image image) => ShowMessageOnce(messageItem, true, image);

		internal void ShowWarningMessageOnce(MessageItem messageItem) => ShowMessageOnce(messageItem, true, OwenSystemImages.Exclamation);

		internal void ShowMessageOnce(MessageItem messageItem, bool isAutoHide, Image image)
		{
			// Only the last shown message is compared; an equal message is suppressed even after
			// its popup has closed, until a different one is shown.
			if (Equals(_lastMessage, messageItem))
			{
				return;
			}

			ShowMessage(messageItem, isAutoHide, image);
		}

		internal NPopupNotify ShowMessage(MessageItem messageItem, bool isAutoHide, Image image)
		{
			// Returns null without showing anything when an equal message is already open.
			if (CheckNotify(messageItem))
			{
				return null;
			}

			var notify = new NPopupNotify
			{
				EnableSkinning = true,
				PredefinedStyle = PredefinedPopupStyle.QuasiModal,
				TopMost = true
			};

			// The registered action unsubscribes both handlers that are attached to this popup
			// below.
			DisposedComponent.Register(notify, () =>
			{
				notify.Closed -= Notify_Closed;
				notify.Content.HyperLinkClick -= OnContentHyperLinkClick;
			});
			notify.Closed += Notify_Closed;

			notify.Palette.Copy(NUIManager.Palette);
			notify.AutoHide = isAutoHide;
			// Fading, movement and mouse-over settings apply only to auto-hiding popups; others
			// stay until closed.
			if (isAutoHide)
			{
				notify.Opacity = 230;
				notify.VisibleSpan = _timeAutoclose;
				notify.AnimationInterval = 16;
				notify.FullOpacityOnMouseOver = true;
				notify.VisibleOnMouseOver = true;
				notify.Animation = PopupAnimation.Move;
			}

			NCaptionElement caption = notify.Caption;
			NImageAndTextItem content = notify.Content;

			caption.Content.Text = messageItem.Title;
			caption.Content.Style.TextRenderMode = TextRenderMode.GdiClearType;

			content.AutoSizeMask |= AutoSizeMask.Width | AutoSizeMask.Height;
			content.Style.TextRenderMode = TextRenderMode.GdiClearType;
			content.Style.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			content.Image = image;
			content.ImageSize = new NSize(32, 32);
			var richTextFormat = new NRichTextFormat(LineTrimStyle.None, ParagraphAlignment.Near, 0, 4, 4, 4, 4, 0, 0);
			content.Style.RichTextFormat = richTextFormat;
			content.TextMargins = new NPadding(2);
			content.Text = messageItem.Message;
			content.ClipText = false;
			content.HyperLinkClick += OnContentHyperLinkClick;

			var handle = ((Control)notify.Content.Host).Handle;
			using (Graphics graphics = Graphics.FromHwnd(handle))
			using (var device = new N2DDeviceGDI(graphics, NResolution.FromWindowHandle(handle)))
			{
				NSize textSize = NTextRenderer.MeasureRichText(new NPaintContext(graphics) { Device = device },
					new NRectangle(0, 0, PopupWindowWidth - (content.ImageSize.Width + richTextFormat.LeftIndent + richTextFormat.RightIndent + content.TextMargins.Width), int.MaxValue),
					messageItem.Message, content.Style);

				// Вычисляем ширину окна.
				int width = Math.Max(PopupWindowWidth, textSize.Width);
				// Height is the caption plus the taller of the image and the measured text, plus
				// the text spacing and margins.
				int height = notify.Caption.Height + Math.Max(content.ImageSize.Height, textSize.Height) + richTextFormat.BottomSpacing + richTextFormat.TopSpacing + content.TextMargins.Height;

				// Последний (нижний) Notify
				NPopupNotify lastNotify = _notifies.LastOrDefault().Item1;
				// Each popup sits directly above the last one; for example, with a working height
				// of 1000 and popups 120 high, the first gets y 880 and the second 760.
				int y = (lastNotify?.PreferredBounds.Top ?? _workingArea.Height) - height;
				// When the stack reaches the top edge, the new popup starts again at the bottom
				// and overlaps earlier ones.
				if (y <= 0)
				{
					y = _workingArea.Height - height;
				}
				// Итоговое расположение и размер Notify. Находится в нижнем правом углу экрана. Может перекрыть любое другое окно
				notify.PreferredBounds = new Rectangle(_workingArea.Width - width, y, width, height);
			}

			ShowNotify(notify);
			// A message counts as the last shown only after its popup has actually been shown.
			_lastMessage = messageItem;
			_notifies.Add((notify, messageItem));
			return notify;
		}

		private void OnContentHyperLinkClick(object sender, NHyperLinkEventArgs e)
		{
			// The clicked item's text identifies its message; with two open popups of equal text,
			// the earlier one receives the click.
			string? text = ((NImageAndTextItem) sender).Text;
			var message = _notifies.FirstOrDefault(item => string.Equals(item.Item2.Message, text, StringComparison.CurrentCulture)).Item2;
			message.ExecuteHyperLinkCommand(e.Url);
		}

		private void timerAutoClose_Tick(object sender, EventArgs e)
		{
			// The timer fires once per start and hides the popup stored in Tag only if it is still
			// displayed.
			_timerAutoClose.Stop();
			var notify = (NPopupNotify) _timerAutoClose.Tag;
			if (notify != null && notify.IsDisplayed)
			{
				notify.Hide();
			}

			_timerAutoClose.Tag = null;
		}

		private bool CheckNotify(MessageItem messageItem) => _notifies.Select(item => item.Item2).Any(item => Equals(item, messageItem));

		private void Notify_Closed(object sender, EventArgs e)
		{
			var notify = (NPopupNotify)sender;
			// Removal is by reference, so other popups with equal messages stay tracked; the popup
			// is disposed after removal.
			_notifies.RemoveAll(item => ReferenceEquals(item.Item1, notify));
			notify.Dispose();
		}

		private void ShowNotify(NPopupNotify notify)
		{
			// The autoclose timer is disabled before each new popup is shown.
			_timerAutoClose.Enabled = false;
			notify.Show();
		}

		/// <summary>
		/// The projection is lazy over the live list, so it reflects the popups open at the time it
		/// is enumerated.
		/// </summary>
		internal IEnumerable<NPopupNotify> GetNotifies() => _notifies.Select(item => item.Item1);

		/// <summary>
		/// The flag makes repeated calls no-ops; open popups are not disposed here.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					_timerAutoClose.Tick -= timerAutoClose_Tick;
					_timerAutoClose.Dispose();
				}

				_disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
