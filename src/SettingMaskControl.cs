/*
 * Edits a day-of-week set with seven check boxes, read from and written to an IValueProperty that
 * holds an ElementClockWeek.Week flags value. The constructor sets each box from its flag.
 * OnLeave, wired to the Leave event, combines the checked flags with OR and writes them back to
 * the property. When the argument is not an IValueProperty, the boxes start cleared and nothing is
 * written.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD
{
    public class SettingMaskControl : UserControl
    {
        /// <summary>
        /// Null when the constructor argument is not an IValueProperty; both the read in the
        /// constructor and the write in OnLeave check for that.
        /// </summary>
        private IValueProperty property;
        private System.ComponentModel.IContainer components;
        private NCheckBox checkWeek5;
        private NCheckBox checkWeek3;
        private NCheckBox checkWeek4;
        private NCheckBox checkWeek2;
        private NCheckBox checkWeek1;
        private NCheckBox checkWeek6;
        private NCheckBox checkWeek7;

        public SettingMaskControl(object value)
        {
            InitializeComponent();
            // The boxes share the main form's manager controller palette, so Program.MainForm must
            // exist before this control is created.
            checkWeek1.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek2.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek3.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek4.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek5.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek6.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek7.Palette = Program.MainForm.nuiManagerController1.Palette;

          property = value as IValueProperty;

            if (property != null)
            {
              // Each checkWeekN maps to one flag in order, checkWeek1 Monday through checkWeek7
              // Sunday, with checkWeek3 tied to Week.Environment.
              ElementClockWeek.Week week = (ElementClockWeek.Week)property.Value;
              checkWeek1.Checked = (week & ElementClockWeek.Week.Monday) != 0;
              checkWeek2.Checked = (week & ElementClockWeek.Week.Tuesday) != 0;
              checkWeek3.Checked = (week & ElementClockWeek.Week.Environment) != 0;
              checkWeek4.Checked = (week & ElementClockWeek.Week.Thursday) != 0;
              checkWeek5.Checked = (week & ElementClockWeek.Week.Friday) != 0;
              checkWeek6.Checked = (week & ElementClockWeek.Week.Saturday) != 0;
              checkWeek7.Checked = (week & ElementClockWeek.Week.Sunday) != 0;
            }
        }

        private void OnLeave(object sender, EventArgs e)
        {
          // Rebuilt from all seven boxes each time, so bits of the old value outside these seven
          // flags are not kept; boxes 1 and 5 checked give Monday|Friday, and no boxes checked
          // give 0.
          ElementClockWeek.Week value = (ElementClockWeek.Week)(
                                                   (checkWeek1.Checked ? ElementClockWeek.Week.Monday : 0) |
                                                   (checkWeek2.Checked ? ElementClockWeek.Week.Tuesday : 0) |
                                                   (checkWeek3.Checked ? ElementClockWeek.Week.Environment : 0) |
                                                   (checkWeek4.Checked ? ElementClockWeek.Week.Thursday : 0) |
                                                   (checkWeek5.Checked ? ElementClockWeek.Week.Friday : 0) |
                                                   (checkWeek6.Checked ? ElementClockWeek.Week.Saturday : 0) |
                                                   (checkWeek7.Checked ? ElementClockWeek.Week.Sunday : 0));
          // With no property, the computed value is discarded.
          if (property != null)
            property.Value = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Leave is the only event wired here, so the property changes only when focus leaves the
        /// control.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingMaskControl));
            this.checkWeek5 = new NCheckBox();
            this.checkWeek3 = new NCheckBox();
            this.checkWeek4 = new NCheckBox();
            this.checkWeek2 = new NCheckBox();
            this.checkWeek1 = new NCheckBox();
            this.checkWeek6 = new NCheckBox();
            this.checkWeek7 = new NCheckBox();
            this.SuspendLayout();
            // 
            // checkWeek5
            // 
            resources.ApplyResources(this.checkWeek5, "checkWeek5");
            this.checkWeek5.ButtonProperties.BorderOffset = 2;
            this.checkWeek5.Name = "checkWeek5";
            // 
            // checkWeek3
            // 
            resources.ApplyResources(this.checkWeek3, "checkWeek3");
            this.checkWeek3.ButtonProperties.BorderOffset = 2;
            this.checkWeek3.Name = "checkWeek3";
            // 
            // checkWeek4
            // 
            resources.ApplyResources(this.checkWeek4, "checkWeek4");
            this.checkWeek4.ButtonProperties.BorderOffset = 2;
            this.checkWeek4.Name = "checkWeek4";
            // 
            // checkWeek2
            // 
            resources.ApplyResources(this.checkWeek2, "checkWeek2");
            this.checkWeek2.ButtonProperties.BorderOffset = 2;
            this.checkWeek2.Name = "checkWeek2";
            // 
            // checkWeek1
            // 
            resources.ApplyResources(this.checkWeek1, "checkWeek1");
            this.checkWeek1.ButtonProperties.BorderOffset = 2;
            this.checkWeek1.Name = "checkWeek1";
            // 
            // checkWeek6
            // 
            resources.ApplyResources(this.checkWeek6, "checkWeek6");
            this.checkWeek6.ButtonProperties.BorderOffset = 2;
            this.checkWeek6.Name = "checkWeek6";
            // 
            // checkWeek7
            // 
            resources.ApplyResources(this.checkWeek7, "checkWeek7");
            this.checkWeek7.ButtonProperties.BorderOffset = 2;
            this.checkWeek7.Name = "checkWeek7";
            // 
            // SettingMaskControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.checkWeek7);
            this.Controls.Add(this.checkWeek6);
            this.Controls.Add(this.checkWeek5);
            this.Controls.Add(this.checkWeek3);
            this.Controls.Add(this.checkWeek4);
            this.Controls.Add(this.checkWeek2);
            this.Controls.Add(this.checkWeek1);
            this.Name = "SettingMaskControl";
            this.Leave += new EventHandler(this.OnLeave);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
