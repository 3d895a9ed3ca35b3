/*
 * Provides the base behaviour for wizard pages. PageBase calls the virtual Initialize when the
 * control's Load event fires, so subclasses build their content then rather than in the
 * constructor. Its IWizardPage members default to no-ops, to allowing every step, and to not
 * skipping the page, while Title throws unless a subclass overrides it. PageBaseDynamic takes a
 * copy of the wizard's page list after it moves forward and puts that copy back when it goes back.
 * It adds or removes pages through IWizardDynamic and throws NotSupportedException when the wizard
 * does not implement it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Calibrating
{
    public class PageBase : UserControl, IWizardPage
    {
        protected IWizard _wizard;

        private Container components = null;

        public PageBase()
        {
            InitializeComponent();
            // The handler is detached again through the callback registered with
            // DisposedComponent.
            Load += PageBase_Load;
            DisposedComponent.Register(this, () => Load -= PageBase_Load);
        }

        private void PageBase_Load(object sender, EventArgs e)
        {
            Initialize();
        }

        public virtual string Title
        {
            // Any page that does not override Title fails with NotSupportedException as soon as
            // its title is read.
            get { throw new NotSupportedException(Resources.PageTitleNotDefined); }
        }

        public IWizard Wizard {
            get { return _wizard; }
            set { _wizard = value; }
        }

        public virtual bool IsSkip
        {
            get { return false; }
        }

        /// <summary>
        /// The defaults allow leaving and finishing the page; subclasses return false to stop the
        /// step.
        /// </summary>
        public virtual bool StepForward()
        {
            return true;
        }

        public virtual void OnGoingToPrevious()
        {
        }

        public virtual void OnCancel()
        {
        }

        public virtual void OnGoneToNext()
        {
        }

        public virtual void Activate()
        {
        }

        public virtual bool Finish ()
        {
            return true;
        }

        public virtual void OnGoingToNext()
        {
        }

        protected virtual void Initialize()
        {
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // PageBase
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "PageBase";
            ResumeLayout(false);

        }
        #endregion

        #region IWizardPage
        /// <summary>
        /// Implemented explicitly so that IWizardPage.Tag reads and writes the control's own Tag.
        /// </summary>
        object IWizardPage.Tag
        {
            get { return Tag; }
            set { Tag = value; }
        }
        #endregion
    }

    public class PageBaseDynamic : PageBase
    {
        private List<IWizardPage> _pagesPrevious;
        private Container components = null;

        public PageBaseDynamic()
        {
            InitializeComponent();
        }

        #region Method overrides
        /// <summary>
        /// Clears the list returned by _wizard.Pages and refills it from the copy taken in
        /// OnGoneToNext. If no forward step has happened yet, _pagesPrevious is null and AddRange
        /// throws ArgumentNullException.
        /// </summary>
        public override void OnGoingToPrevious()
        {
            List<IWizardPage> pages = _wizard.Pages;
            pages.Clear();
            pages.AddRange(_pagesPrevious);
        }

        public override void OnGoneToNext()
        {
            // Copies the list, so later additions or removals in the wizard do not change this
            // snapshot.
            _pagesPrevious = new List<IWizardPage>(_wizard.Pages);
        }
        #endregion

        #region Added methods
        /// <summary>
        /// Both page helpers need Wizard to implement IWizardDynamic; otherwise they throw before
        /// any page is added or removed.
        /// </summary>
        internal void AddPagesToWizard(IEnumerable<IWizardPage> pages)
        {
            IWizardDynamic wizardDynamic = Wizard as IWizardDynamic;
            if (wizardDynamic == null)
            {
                throw new NotSupportedException(String.Format(Owen.ExternalInterfaces.Properties.Resources.InterfaceNotImplement, "Wizard", "IWizardDynamic."));
            }
            wizardDynamic.AddPages(pages);
        }

        internal void RemovePagesFromWizard(IList<IWizardPage> pages)
        {
            IWizardDynamic wizardDynamic = Wizard as IWizardDynamic;
            if (wizardDynamic == null)
            {
                throw new NotSupportedException(String.Format(Owen.ExternalInterfaces.Properties.Resources.InterfaceNotImplement, "Wizard", "IWizardDynamic."));
            }
            wizardDynamic.RemovePages(pages);
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
