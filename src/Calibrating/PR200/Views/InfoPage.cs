/*
 * Shows a message and an image supplied by the presenter as one wizard page. The title is read
 * from the presenter once, when the page is constructed. On entering the page, the presenter's
 * finish message or its ordinary message is chosen depending on whether the wizard reports this as
 * the finish page. Finish returns that same flag.
 */
namespace ProgramRelayFBD.Calibrating.PR200.Views
{
    using Nevron.UI;
    using Nevron.UI.WinForm.Controls;
    using Owen.ExternalInterfaces;
    using ProgramRelayFBD.Calibrating.PR200.Presenters;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class InfoPage : PageBase, IWizardPage, IDisposable
    {
        private readonly IInfoPresenter _presenter;
        private readonly string _title;
        private System.ComponentModel.IContainer components;
        private NRichTextLabel textMessage;

        public override string Title => _title;
        
        private InfoPage()
        {
            InitializeComponent();
        }

        public InfoPage(IInfoPresenter presenter):this()
        {
            _presenter = presenter;
            // The title is cached here, so a later change in what the presenter returns will not
            // show in the page title.
            _title = _presenter.GetTitle();
        }

        public override void OnGoneToNext()
        {
            ((NImageAndTextItem)textMessage.Item).Image = _presenter.GetImage();
            // On the finish page, the Finish-only button layout is switched off and the Repeat
            // button is made visible. The finish text then replaces the ordinary message.
            if (Wizard.IsFinishPage)
            {
                Wizard.ShowFinishOnly(false);
                Wizard.SetVisibleRepeatButton(true);
                textMessage.Text = _presenter.GetFinishMessage();
            }
            else
            {
                textMessage.Text = _presenter.GetMessage();
            }
        }

        public override bool Finish()
        {
            // The wizard's finish request succeeds only when this is the finish page.
            return Wizard.IsFinishPage;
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
            ((NImageAndTextItem)textMessage.Item).ContentAlign = ContentAlignment.MiddleCenter;
            ((NImageAndTextItem)textMessage.Item).ImageAlign = ContentAlignment.MiddleRight;
            ((NImageAndTextItem)textMessage.Item).ImageSize = new Nevron.GraphicsCore.NSize(96, 124);
            ((NImageAndTextItem)textMessage.Item).ImageTextRelation = (ImageTextRelation)4;
            ((NImageAndTextItem)textMessage.Item).ImageTextSpacing = 8;
            ((NUIElement)textMessage.Item).Padding = new NPadding(5);
            textMessage.Location = new System.Drawing.Point(8, 8);
            textMessage.Name = "textMessage";
            ((NRenderInfo)((NShadowDecorator)textMessage).ShadowInfo).Draw = false;
            textMessage.Size = new System.Drawing.Size(427, 159);
            ((NDecorator)textMessage).StrokeInfo.Rounding = 5;
            textMessage.TabIndex = 0;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(textMessage);
            Name = "InfoPage";
            Padding = new Padding(5);
            Size = new System.Drawing.Size(440, 175);
            ((ISupportInitialize)textMessage).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// The explicit interface Tag forwards to the control's own Tag, so both refer to one
        /// value.
        /// </summary>
        object IWizardPage.Tag { get => base.Tag; set => base.Tag = value; }
    }
}
