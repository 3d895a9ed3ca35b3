using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Sets the simulator's date and time by dragging the time panel of the status bar: from the point where the drag
    /// starts, each pixel to the right moves the time a minute on and each pixel to the left a minute back, and a tooltip
    /// beside the cursor shows it. Releasing the button keeps the time; Escape cancels the drag.
    /// </summary>
    internal sealed class PanelTimeSimulatorHelper
    {
        /// <summary>How far right of the cursor the tooltip stands.</summary>
        public readonly int X_OFFSET = 16;

        /// <summary>How far below the cursor the tooltip stands.</summary>
        public readonly int Y_OFFSET = 16;

        private readonly Control _panel;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly ToolTip _toolTip = new ToolTip();
        private Point _startPoint;
        private DateTime _startDateTime;

        public PanelTimeSimulatorHelper(Control panel, IDateTimeProvider dateTimeProvider)
        {
            _panel = panel;
            _dateTimeProvider = dateTimeProvider;
        }

        /// <summary>The date and time the drag has come to.</summary>
        public DateTime DateTime { get; private set; }

        public string ToolText => DateTime.ToString(CultureInfo.CurrentCulture);

        /// <summary>
        /// Starts from the simulator's current time where the mouse is. The drag is measured on the screen, where the
        /// mouse is followed, and not from <paramref name="point"/>, which the form turns to the screen from its own
        /// corner rather than the panel's.
        /// </summary>
        public void OnTimeSimulatorMouseMove(object? sender, Point point)
        {
            _startPoint = Control.MousePosition;
            _startPoint.Offset(X_OFFSET, Y_OFFSET);
            _startDateTime = DateTime = _dateTimeProvider.GetCurrentDateTime();
            ShowToolTip(_startPoint);
        }

        /// <summary>
        /// Follows the mouse until its button is released. <paramref name="point"/> is where it was released, or null when
        /// the drag was cancelled.
        /// </summary>
        public void StartDragDrop(out Point? point)
        {
            var cancelled = false;

            void OnQueryContinueDrag(object? sender, QueryContinueDragEventArgs e)
            {
                if (e.EscapePressed)
                {
                    e.Action = DragAction.Cancel;
                    cancelled = true;
                    return;
                }

                var position = Control.MousePosition;
                position.Offset(X_OFFSET, Y_OFFSET);
                DateTime = _startDateTime.AddMinutes(position.X - _startPoint.X);
                ShowToolTip(position);
            }

            _panel.QueryContinueDrag += OnQueryContinueDrag;
            try
            {
                _panel.DoDragDrop(ToolText, DragDropEffects.Move);
            }
            finally
            {
                _panel.QueryContinueDrag -= OnQueryContinueDrag;
                _toolTip.Hide(_panel);
            }

            point = cancelled ? null : Control.MousePosition;
        }

        private void ShowToolTip(Point screenPoint)
        {
            _toolTip.Show(ToolText, _panel, _panel.PointToClient(screenPoint));
        }
    }
}
