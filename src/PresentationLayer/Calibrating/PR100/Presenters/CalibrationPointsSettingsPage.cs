/*
 * Builds a wizard page for editing calibration points supplied by the presenter. Points are
 * grouped by GroupName into group boxes, with one row per point: a label, a value box and an info
 * icon. Each edit is parsed and checked with the point's IsValid. A valid value is written back to
 * the point; otherwise an error is set on the error provider, and StepForward in the designer part
 * refuses to advance while any error text remains.
 */
using System;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ProgramRelayFBD.Properties;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    /// <summary>
    /// Выбор точек для калибровки PR100
    /// </summary>
    public partial class CalibrationPointsSettingsPage : UserControl, IWizardPage
    {
        private readonly ICalibrationPointsSettingsPresenter _presenter;

        /// <summary>
        /// Builds only the designer controls, so no point rows exist and _presenter stays null.
        /// </summary>
        public CalibrationPointsSettingsPage()
        {
            InitializeComponent();
        }

        public CalibrationPointsSettingsPage(ICalibrationPointsSettingsPresenter presenter)
            : this()
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            // Set here rather than in the designer part, because the provider only exists after
            // InitializeComponent.
            _pointsErrorProvider.Icon = Owen.ExternalInterfaces.Properties.Resources.warning_2099;

            // Must run after _presenter is assigned, since the layout is read from its
            // CalibrationPoints.
            InitializeLayout();

            // Sizes the page to the summed heights of the controls GetAllChildren returns, plus
            // 10.
            Height = _tableLayoutPanel.Controls.GetAllChildren().Select(c => c.Height).Sum() + 10;
        }

        private void InitializeLayout()
        {
            var list = _presenter.CalibrationPoints.ToList();
            // Distinct keeps first-seen order, so groups appear in the order their first point
            // occurs.
            var groups = list.Select(p => p.GroupName).Distinct().ToList();

            // Replaces the designer's two-by-two grid with a single column holding one row per
            // group.
            _tableLayoutPanel.RowCount = groups.Count();
            _tableLayoutPanel.ColumnCount = 1;

            for (var i = 0; i < groups.Count(); i++)
            {
                _tableLayoutPanel.Controls.Add(CreateGroup(groups[i]), 0, i);
            }
        }

        private Control CreateGroup(string groupName)
        {
            var groupBox = new NGroupBox
            {
                Dock = DockStyle.Fill,
                Text = groupName,
                Style = GroupBoxStyle.Normal,
            };
            var pointsList = _presenter.CalibrationPoints.Where(p => p.GroupName == groupName).ToList();
            var tableLayout = new TableLayoutPanel {Dock = DockStyle.Fill};
            tableLayout.RowCount = pointsList.Count;
            tableLayout.ColumnCount = 1;
            tableLayout.AutoSize = true;
            tableLayout.ColumnStyles.Clear();
            // The column width is the margin panel's inner width, 450 - 5 - 5 = 440 with the
            // designer sizes.
            tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, _marginPanel.Width - _marginPanel.Padding.Left - _marginPanel.Padding.Right));
            tableLayout.RowStyles.Clear();

            for (var i = 0; i < pointsList.Count; i++)
            {
                // This is integer division: three points give 33 percent each, and a single point
                // gets 100. Every group comes from at least one point, so the count is never zero
                // here.
                var style = new RowStyle(SizeType.Percent, 100 / pointsList.Count);
                tableLayout.RowStyles.Add(style);
                var point = pointsList[i];
                tableLayout.Controls.Add(CreatePointControl(point), 0, i);
            }

            groupBox.Controls.Add(tableLayout);
            return groupBox;
        }

        private Control CreatePointControl(CalibrationPoint point)
        {
            var label = new Label
            {
                Text = point.Description,
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.None,
                Anchor = AnchorStyles.None,
                AutoSize = true,
            };

            var pointValueBox = new TextBox
            {
                Text = point.Value.ToString(),
                TextAlign = HorizontalAlignment.Center,
                Dock = DockStyle.None,
            };

            // A negative padding draws the warning icon over the box's right edge instead of
            // beside it.
            _pointsErrorProvider.SetIconPadding(pointValueBox, -20);
            pointValueBox.TextChanged += (s, e) =>
            {
                // TryParse uses the current culture's number format.
                if (float.TryParse(pointValueBox.Text, out var value))
                {
                    var (isValid, errorMessage) = point.IsValid(value);
                    if (isValid)
                    {
                        // Only accepted values reach the point; rejected text leaves its previous
                        // Value unchanged.
                        point.Value = value;
                        // An empty string clears the error, which StepForward treats as valid.
                        _pointsErrorProvider.SetError(pointValueBox, string.Empty);   
                    }
                    else
                    {
						_pointsErrorProvider.SetError(pointValueBox, errorMessage);
                    }
                }
                else
                {
                    _pointsErrorProvider.SetError(pointValueBox, Resources.ValueContainsInvalidCharacters);
                }
            };

            var infoPanel = new NUIPanel
            {
                BackgroundImage = Resources.Information_16,
                Dock = DockStyle.None,
				Anchor = AnchorStyles.None,
                Size = new Size(22, 22),
                Border = { Style = Nevron.UI.BorderStyle3D.Lowered },
                FillInfo = { Draw = false },
                BackgroundImageLayout = ImageLayout.None
            };

            var tooltip = infoPanel.TooltipInfo;
            tooltip.ContentText = point.Tooltip;
            tooltip.ContentImage = Resources.Information_16;
            tooltip.VisibleDuration = -1;
            tooltip.InitialDelay = 100;
            tooltip.FooterText = " ";

            // With right-to-left flow, the first control added sits rightmost, so the row reads
            // label, value box, info icon from the left.
            var panel = new FlowLayoutPanel
            {
                Width = _marginPanel.Width - _marginPanel.Padding.Left - _marginPanel.Padding.Right,
                FlowDirection = FlowDirection.RightToLeft,
            };
            panel.Controls.AddRange(new Control[] {infoPanel, pointValueBox, label});

            return panel;
        }
    }
}
