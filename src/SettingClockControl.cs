/*
 * Loads a clock value into a date picker, a time picker and five check boxes, and rebuilds the
 * value from them in OnLeave. The constructor reads the mask into the boxes, and OnLoad fills the
 * pickers when the control loads. Value holds none of the edits until OnLeave runs. Then both the
 * date and the mask are overwritten from the controls. The date picker is limited to the year
 * already in the value, so only month, day and time can change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Edits a clock value's date, time and the mask of fields in use. Edits are written back when
    /// focus leaves the control and when its editor's drop-down closes.
    /// </summary>
    public class SettingClockControl : UserControl
    {
        /// <summary>
        /// Set once from the constructor argument; the cast throws if the argument is not a
        /// ValuePropertyClock.
        /// </summary>
        private ValuePropertyClock value;
        private System.ComponentModel.IContainer components;
        private NCheckBox checkUseSec;
        private Label label2;
        private Label label1;
        private NDateTimePicker timePicker;
        private NCheckBox checkUseMin;
        private NCheckBox checkUseHour;
        private NCheckBox checkUseDay;
        private NCheckBox checkUseMon;
        private DateTimePicker datePicker;

        internal ValuePropertyClock Value
        {
            get { return value; }
        }

        public SettingClockControl(object value)
        {
            InitializeComponent();
            // The check boxes take the palette of the main form's manager controller, so
            // Program.MainForm must exist before this control is created.
            checkUseSec.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkUseMin.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkUseHour.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkUseDay.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkUseMon.Palette = Program.MainForm.nuiManagerController1.Palette;
            
            this.value = (ValuePropertyClock)value;
            // A set bit means the field is used, so a box is checked (its field ignored) when its
            // bit is clear.
            checkUseSec.Checked = (Value.Mask & ValuePropertyClock.UseMask.second) == 0;
            checkUseMin.Checked = (Value.Mask & ValuePropertyClock.UseMask.minute) == 0;
            checkUseHour.Checked = (Value.Mask & ValuePropertyClock.UseMask.hour) == 0;
            checkUseDay.Checked = (Value.Mask & ValuePropertyClock.UseMask.day) == 0;
            checkUseMon.Checked = (Value.Mask & ValuePropertyClock.UseMask.month) == 0;
            // When the value uses no mask, the boxes stay visible but locked; OnLeave still
            // rebuilds Mask from their unchanged states.
            if(!Value.UsingMask)
            {
                checkUseSec.Enabled = false;
                checkUseMin.Enabled = false;
                checkUseHour.Enabled = false;
                checkUseDay.Enabled = false;
                checkUseMon.Enabled = false;
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            DateTime value = Value.Date;
            // The range is set before Value so the assigned date falls inside it; for a value in
            // year Y, the range runs from January 1 00:00:00 to December 31 23:59:59 of Y.
            datePicker.MinDate = new DateTime(value.Year, 1, 1, 0, 0, 0);
            datePicker.MaxDate = new DateTime(value.Year, 12, 31, 23, 59, 59);
            datePicker.Value = value;
            // Both pickers start from the same DateTime; timePicker shows only its time part
            // through its custom format.
            timePicker.Value = value;
        }

        internal void OnLeave(object sender, EventArgs e)
        {
            // Takes year, month and day from datePicker and hour, minute and second from
            // timePicker; milliseconds become zero.
            Value.Date = new DateTime(datePicker.Value.Year, datePicker.Value.Month, datePicker.Value.Day,
                                      timePicker.Value.Hour, timePicker.Value.Minute, timePicker.Value.Second);
            // The inverse of the constructor: a checked box adds no bit. With only the seconds box
            // checked, the mask becomes minute|hour|day|month, with the second bit clear.
            Value.Mask = (checkUseSec.Checked ? (ValuePropertyClock.UseMask)0 : ValuePropertyClock.UseMask.second) |
                         (checkUseMin.Checked ? (ValuePropertyClock.UseMask)0 : ValuePropertyClock.UseMask.minute) |
                         (checkUseHour.Checked ? (ValuePropertyClock.UseMask)0 : ValuePropertyClock.UseMask.hour) |
                         (checkUseDay.Checked ? (ValuePropertyClock.UseMask)0 : ValuePropertyClock.UseMask.day) |
                         (checkUseMon.Checked ? (ValuePropertyClock.UseMask)0 : ValuePropertyClock.UseMask.month);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingClockControl));
            this.checkUseSec = new NCheckBox();
            this.label2 = new Label();
            this.label1 = new Label();
            this.timePicker = new NDateTimePicker();
            this.checkUseMin = new NCheckBox();
            this.checkUseHour = new NCheckBox();
            this.checkUseDay = new NCheckBox();
            this.checkUseMon = new NCheckBox();
            this.datePicker = new DateTimePicker();
            this.SuspendLayout();
            // 
            // checkUseSec
            // 
            resources.ApplyResources(this.checkUseSec, "checkUseSec");
            this.checkUseSec.ButtonProperties.BorderOffset = 2;
            this.checkUseSec.Name = "checkUseSec";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // timePicker
            // 
            this.timePicker.BackColor = Color.FromArgb(245, 245, 245);
            this.timePicker.CalendarForeColor = Color.FromArgb(0, 0, 0);
            this.timePicker.CalendarMonthBackground = Color.FromArgb(235, 235, 235);
            this.timePicker.CalendarTitleBackColor = Color.FromArgb(76, 76, 76);
            this.timePicker.CalendarTitleForeColor = Color.FromArgb(242, 242, 242);
            this.timePicker.CalendarTrailingForeColor = Color.FromArgb(153, 153, 153);
            this.timePicker.Cursor = Cursors.Default;
            resources.ApplyResources(this.timePicker, "timePicker");
            this.timePicker.ForeColor = Color.FromArgb(0, 0, 0);
            this.timePicker.Format = DateTimePickerFormat.Custom;
            this.timePicker.Name = "timePicker";
            this.timePicker.ShowUpDown = true;
            // 
            // checkUseMin
            // 
            resources.ApplyResources(this.checkUseMin, "checkUseMin");
            this.checkUseMin.ButtonProperties.BorderOffset = 2;
            this.checkUseMin.Name = "checkUseMin";
            // 
            // checkUseHour
            // 
            resources.ApplyResources(this.checkUseHour, "checkUseHour");
            this.checkUseHour.ButtonProperties.BorderOffset = 2;
            this.checkUseHour.Name = "checkUseHour";
            // 
            // checkUseDay
            // 
            resources.ApplyResources(this.checkUseDay, "checkUseDay");
            this.checkUseDay.ButtonProperties.BorderOffset = 2;
            this.checkUseDay.Name = "checkUseDay";
            // 
            // checkUseMon
            // 
            resources.ApplyResources(this.checkUseMon, "checkUseMon");
            this.checkUseMon.ButtonProperties.BorderOffset = 2;
            this.checkUseMon.Name = "checkUseMon";
            // 
            // datePicker
            // 
            this.datePicker.Format = DateTimePickerFormat.Short;
            resources.ApplyResources(this.datePicker, "datePicker");
            this.datePicker.Name = "datePicker";
            // 
            // SettingClockControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.datePicker);
            this.Controls.Add(this.checkUseMon);
            this.Controls.Add(this.checkUseHour);
            this.Controls.Add(this.checkUseDay);
            this.Controls.Add(this.checkUseMin);
            this.Controls.Add(this.checkUseSec);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.timePicker);
            this.Name = "SettingClockControl";
            this.Load += new EventHandler(this.OnLoad);
            this.Leave += new EventHandler(this.OnLeave);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
