/*
 * Hosts a multi-step wizard with three parts: a header showing the step title and description, a
 * content panel that shows one page at a time, and Previous, Next/Finish and Cancel buttons. Pages
 * are requested by type from a WizardPageCache, which creates each one on first use. The cache's
 * CollectionChanged events add every new page to the lower split panel hidden and take it out
 * again when it is purged. The current page is simply the first visible control in that panel, so
 * SetCurrent hides the old page, shows the new one and purges other cached pages that are not
 * persistent. Each page's GetPreviousPage and GetNextPage results drive navigation and button
 * state, and a derived form supplies the starting page by overriding GetFirstPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Dialogs.Wizard
{
    public class WizardDialogBase : Form
    {
        #region Constructor

        public WizardDialogBase()
        {
            InitializeComponent();

            Windows.TabOrderManager tom = new Windows.TabOrderManager(this);
            tom.AddControlAction(Extensions.ControlExtensions.EnableDoubleBuffering);
            tom.AddControlAction(Extensions.ControlExtensions.ReplaceDefaultFont);
            tom.SetTabOrder(Windows.TabOrderManager.TabScheme.AcrossFirst);

            this.Disposed += WizardDialogBase_Disposed;
            // Subscribed before any page is requested, so every page the cache creates is placed
            // into Panel2 and initialised.
            _pageCache.CollectionChanged += PageCache_CollectionChanged;
        }

        void WizardDialogBase_Disposed(object sender, EventArgs e)
        {
            // PurgeAll runs while the CollectionChanged handler is still attached, so each page
            // gets OnDestroy and leaves Panel2 before it is disposed; only then is the handler
            // detached.
            this.Disposed -= WizardDialogBase_Disposed;

            _pageCache.PurgeAll();

            _pageCache.CollectionChanged -= PageCache_CollectionChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The default null shows no page. IsFirst and IsFinal are then both false, so Previous
        /// stays enabled, Next/Finish reads "Next &gt;", and it is disabled because no page can
        /// proceed.
        /// </summary>
        protected virtual Type GetFirstPage()
        {
            return null;
        }

        #endregion

        #region Properties

        protected WizardPageCache PageCache
        {
            get { return _pageCache; }
        }

        #endregion

        protected void UpdateButtons()
        {
            UpdateGUI();
        }

        #region Event Handlers

        #region WizardDialogBase Events

        private void WizardDialogBase_Load(object sender, EventArgs e)
        {
            //Use the parent's icon if it has one
            if (Owner != null)
            {
                Icon = Owner.Icon;
            }
            else
            {
                ShowIcon = false;
            }

            // The first page must be shown before UpdateGUI reads the visible page, and focusing
            // comes last so it targets that page.
            SetCurrent(GetFirstPage());

            UpdateGUI();

            FocusCurrent();
        }

        private void WizardDialogBase_FormClosing(object sender, FormClosingEventArgs e)
        {
            // With a null type SetCurrent only hides the current page and calls its OnHide. The
            // purge then uses that hidden page, so it and any persistent pages stay cached until
            // the form is disposed.
            SetCurrent(null);
        }

        private void WizardDialogBase_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        #endregion

        #region Button Events

        private void btnPrevious_Click(object sender, EventArgs e)
        {
            IWizardPage pageCurrent = GetCurrentWizard();

            // When no page is showing, IsFirst is false and GetPreviousPage returns null, so this
            // calls SetCurrent(null), which shows nothing new.
            if (!IsFirst(pageCurrent))
            {
                SetCurrent(GetPreviousPage(pageCurrent));

                UpdateGUI();
            }
        }

        private void btnNextFinish_Click(object sender, EventArgs e)
        {
            IWizardPage pageCurrent = GetCurrentWizard();

            if (IsFinal(pageCurrent))
            {
                // This is the only path here that sets DialogResult to OK; btnCancel carries
                // Cancel from the designer.
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                SetCurrent(GetNextPage(pageCurrent));

                UpdateGUI();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #endregion

        #region Implementation

        private void UpdateGUI()
        {
            IWizardPage pageCurrent = GetCurrentWizard();

            // CanProceed governs only Next/Finish, while Previous depends solely on whether the
            // page has a previous type.
            bool bCanProceed = false;
            if (pageCurrent != null)
            {
                bCanProceed = pageCurrent.CanProceed();
            }

            btnNextFinish.Text = IsFinal(pageCurrent) ? "Finish" : "Next >";

            btnPrevious.Enabled = !IsFirst(pageCurrent);
            btnNextFinish.Enabled = bCanProceed;
        }

        private void FocusCurrent()
        {
            Control currentControl = GetCurrentControl();
            if (currentControl != null)
            {
                currentControl.Focus();
            }
        }

        /// <summary>
        /// Panel2 layout is suspended so that hiding one page and showing another costs a single
        /// relayout. Reading _pageCache[typePage] creates the page on first request, and through
        /// PageCache_CollectionChanged it is added to Panel2 hidden and gets OnInitialise before
        /// OnShow runs here. The header text is filled in before the page becomes visible, and
        /// AutoSizeTopPanel runs once the new description is in place.
        /// </summary>
        private void SetCurrent(Type typePage)
        {
            Control controlCurrent = GetCurrentControl();
            IWizardPage pageCurrent = controlCurrent as IWizardPage;

            splitContainer.Panel2.SuspendLayout();

            //Hide the current one
            if (controlCurrent != null)
            {
                controlCurrent.Visible = false;

                if (pageCurrent != null)
                {
                    pageCurrent.OnHide(this);
                }
            }

            if (typePage != null)
            {
                pageCurrent = _pageCache[typePage];
                if (pageCurrent != null)
                {
                    Control renderControl = pageCurrent as Control;

                    pageCurrent.OnShow(this);

                    lblStepTitle.Text = pageCurrent.GetTitle();
                    lblDescription.Text = pageCurrent.MakeProse();

                    if (renderControl != null)
                    {
                        renderControl.Visible = true;
                    }
                }
            }

            AutoSizeTopPanel();

            // Only the page of the new type and pages marked Persist survive, so a non-persistent
            // page that was left behind is destroyed and returning to it creates a fresh instance.
            _pageCache.PurgeInactive(pageCurrent);

            splitContainer.Panel2.ResumeLayout(true);
        }

        private void PageCache_CollectionChanged(Core.Collections.Interfaces.IObservableCollection<IWizardPage> sender, Core.Collections.Events.CollectionChangeEventEventArgs<IWizardPage> args)
        {
            // Removed falls through: by then the page is already out of Panel2, and the cache
            // disposes it between Removing and Removed.
            switch (args.ChangeAction)
            {
                case Core.Collections.Constant.CollectionChangeAction.Added:
                    Control controlAdded = args.Item as Control;
                    if (controlAdded != null)
                    {
                        // Pages arrive hidden so they cannot be taken for the current page by the
                        // first-visible lookup until SetCurrent shows one.
                        controlAdded.Dock = DockStyle.Fill;
                        controlAdded.Visible = false;

                        splitContainer.Panel2.Controls.Add(controlAdded);
                    }

                    args.Item.OnInitialise(this);
                    break;
                case Core.Collections.Constant.CollectionChangeAction.Removing:
                    args.Item.OnDestroy(this);

                    splitContainer.Panel2.Controls.Remove(args.Item as Control);
                    break;
            }
        }

        private IWizardPage GetCurrentWizard()
        {
            // Assumes at most one page in Panel2 is visible at a time. Returns null when none is
            // visible or when the visible control is not a wizard page.
            return splitContainer.Panel2.Controls.Cast<Control>().FirstOrDefault(control => control.Visible) as IWizardPage;
        }

        private Control GetCurrentControl()
        {
            return splitContainer.Panel2.Controls.Cast<Control>().FirstOrDefault(control => control.Visible);
        }

        private Type GetPreviousPage(IWizardPage pageCurrent)
        {
            if (pageCurrent != null)
            {
                return pageCurrent.GetPreviousPage();
            }
            else
            {
                return null;
            }
        }

        private Type GetNextPage(IWizardPage pageCurrent)
        {
            if (pageCurrent != null)
            {
                return pageCurrent.GetNextPage();
            }
            else
            {
                return null;
            }
        }

        private bool IsFirst(IWizardPage pageCurrent)
        {
            // A null page counts as neither first nor final.
            return pageCurrent != null && pageCurrent.GetPreviousPage() == null;
        }

        private bool IsFinal(IWizardPage pageCurrent)
        {
            return pageCurrent != null && pageCurrent.GetNextPage() == null;
        }

        /// <summary>
        /// Grows the header to clear any extra header controls that reach past the description's
        /// left edge, and narrows the description to end where the leftmost such control starts.
        /// Because it starts from the current splitter position, the header never shrinks. Example:
        /// header 621 wide with top padding 12, splitter 130, description Left 12, and an added
        /// control from Left 500 to Right 600 with Bottom 150. iMaxBottom = max(150, 118) = 150, so
        /// the splitter becomes 162 and the width 621 - 12 - (621 - 500) = 488. With no added
        /// controls the splitter stays put and the width is 609.
        /// </summary>
        private void AutoSizeTopPanel()
        {
            int iMinWidth = panelHeader.Width;
            int iMaxBottom = splitContainer.SplitterDistance - panelHeader.Padding.Top;

            foreach (Control control in panelHeader.Controls)
            {
                if (control != lblStepTitle && control != lblDescription)
                {
                    if (control.Right > lblDescription.Left)
                    {
                        iMaxBottom = Math.Max(control.Bottom, iMaxBottom);
                        iMinWidth = Math.Min(control.Left, iMinWidth);
                    }
                }
            }

            splitContainer.SplitterDistance = iMaxBottom + panelHeader.Padding.Top;
            lblDescription.Width = panelHeader.Width - lblDescription.Left - (panelHeader.Width - iMinWidth);
        }

        #endregion

        #region Variables

        /// <summary>
        /// Readonly, so the subscription made in the constructor stays attached to the same cache
        /// for the form's lifetime.
        /// </summary>
        private readonly WizardPageCache _pageCache = new WizardPageCache();

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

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
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.panelHeader = new WelmeLio.Core.Forms.Dialogs.Wizard.PanelShaded();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblStepTitle = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnNextFinish = new System.Windows.Forms.Button();
            this.btnPrevious = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.panelHeader);
            this.splitContainer.Panel1MinSize = 50;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.AutoScroll = true;
            this.splitContainer.Panel2.Padding = new System.Windows.Forms.Padding(12, 6, 12, 0);
            this.splitContainer.Panel2MinSize = 50;
            this.splitContainer.Size = new System.Drawing.Size(621, 357);
            this.splitContainer.SplitterDistance = 130;
            this.splitContainer.TabIndex = 0;
            // 
            // panelHeader
            // 
            this.panelHeader.Controls.Add(this.lblDescription);
            this.panelHeader.Controls.Add(this.lblStepTitle);
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Padding = new System.Windows.Forms.Padding(12, 12, 12, 0);
            this.panelHeader.Size = new System.Drawing.Size(621, 130);
            this.panelHeader.TabIndex = 0;
            // 
            // lblDescription
            // 
            this.lblDescription.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.lblDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblDescription.Location = new System.Drawing.Point(12, 34);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(597, 83);
            this.lblDescription.TabIndex = 1;
            this.lblDescription.Text = "Description";
            // 
            // lblStepTitle
            // 
            this.lblStepTitle.AutoSize = true;
            this.lblStepTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblStepTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lblStepTitle.Location = new System.Drawing.Point(12, 12);
            this.lblStepTitle.Name = "lblStepTitle";
            this.lblStepTitle.Size = new System.Drawing.Size(40, 17);
            this.lblStepTitle.TabIndex = 0;
            this.lblStepTitle.Text = "Title";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(534, 363);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 30);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnNextFinish
            // 
            this.btnNextFinish.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnNextFinish.Location = new System.Drawing.Point(442, 363);
            this.btnNextFinish.Name = "btnNextFinish";
            this.btnNextFinish.Size = new System.Drawing.Size(75, 30);
            this.btnNextFinish.TabIndex = 2;
            this.btnNextFinish.Text = "Next >";
            this.btnNextFinish.UseVisualStyleBackColor = true;
            this.btnNextFinish.Click += new System.EventHandler(this.btnNextFinish_Click);
            // 
            // btnPrevious
            // 
            this.btnPrevious.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnPrevious.Location = new System.Drawing.Point(361, 363);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(75, 30);
            this.btnPrevious.TabIndex = 3;
            this.btnPrevious.Text = "< Previous";
            this.btnPrevious.UseVisualStyleBackColor = true;
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // WizardDialogBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(621, 405);
            this.Controls.Add(this.btnPrevious);
            this.Controls.Add(this.btnNextFinish);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.splitContainer);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(500, 350);
            this.Name = "WizardDialogBase";
            this.Text = "WizardDialogBase";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WizardDialogBase_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WizardDialogBase_FormClosed);
            this.Load += new System.EventHandler(this.WizardDialogBase_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnNextFinish;
        private System.Windows.Forms.Button btnPrevious;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Label lblStepTitle;
        /// <summary>
        /// Protected so derived forms can add controls to the header, and AutoSizeTopPanel makes
        /// room for them.
        /// </summary>
        protected PanelShaded panelHeader;
    }
}
