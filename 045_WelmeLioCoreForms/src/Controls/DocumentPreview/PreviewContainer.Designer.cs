using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WelmeLio.Core.Forms.Controls.DocumentPreview.Factory;
using WelmeLio.Core.Forms.Controls.DocumentPreview.Helper;
using WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces;
using WelmeLio.Core.WEB.Common;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview
{
    public class PreviewContainer : UserControl
    {
        private readonly List<HostMap> _previewHostsMapping;
        private bool _bUseSystemPreview = true;
        private string _strMessage = "No preview available.";
        private string _sourceDoc;

        private System.ComponentModel.IContainer components = null;

        public PreviewContainer()
        {
            InitializeComponent();

            _previewHostsMapping = PreviewHandlerHostFactory.CreatePreviewHostsMapping();
            this.Disposed += PreviewContainer_Disposed;
        }

        private void PreviewContainer_Disposed(object sender, EventArgs e)
        {
            this.Disposed -= PreviewContainer_Disposed;

            PreviewHandlerHostFactory.DestroyPreviewHostsMapping(_previewHostsMapping);
        }

        public bool UseSystemPreview
        {
            get { return _bUseSystemPreview; }
            set { _bUseSystemPreview = value; }
        }

        public void OpenLink(string sourceDoc)
        {
            CloseCurrent();

            if (File.Exists(sourceDoc) || URLHelper.IsValidURL(sourceDoc))
            {
                _sourceDoc = sourceDoc;

                IPreviewHandlerHost host = PreviewHandlerHostFactory.Create(sourceDoc, _previewHostsMapping, _bUseSystemPreview);
                _strMessage = "No preview available.";
                if (host != null)
                {
                    Control hostControl = host as Control;
                    try
                    {
                        host.OpenLink(sourceDoc);

                        hostControl.Visible = false;
                        hostControl.Name = "previewHandlerHost";
                        hostControl.Dock = DockStyle.Fill;
                        this.Controls.Add(hostControl);

                        hostControl.Visible = true;
                    }
                    catch (Exception ex)
                    {
                        _bUseSystemPreview = false;

                        host.ClosePreview();
                        CloseCurrent();
                        _strMessage = ex.Message;
                    }
                }

                else
                {
                    CloseCurrent();
                }
            }
        }

        public void ShowContent(string strContent, ContentDisplayType displayType)
        {
            Type typeHost;
            switch (displayType)
            {
                case ContentDisplayType.Text:
                    typeHost = typeof(TextPreviewHandlerHost);
                    break;
                case ContentDisplayType.XML:
                case ContentDisplayType.HTML:
                    typeHost = typeof(BrowserPreviewHandlerHost);
                    break;
                default:
                    typeHost = typeof(TextPreviewHandlerHost);
                    break;
            }

            CloseCurrent();
            
            _sourceDoc = string.Empty;

            IPreviewHandlerHost host = PreviewHandlerHostFactory.Create(typeHost, _previewHostsMapping, _bUseSystemPreview);

            Control hostControl = host as Control;
            try
            {
                host.ShowContent(strContent);

                hostControl.Visible = false;
                hostControl.Name = "previewHandlerHost";
                hostControl.Dock = DockStyle.Fill;
                this.Controls.Add(hostControl);
                hostControl.Visible = true;
            }
            catch (Exception ex)
            {
                host.ClosePreview();
                CloseCurrent();
                _strMessage = ex.Message;
            }
        }

        public void ShowEmpty()
        {
            CloseCurrent();
        }

        public void DoVerb(VerbActions action)
        {
            if (action == VerbActions.Open)
            {
                Process p = new Process();
                p.StartInfo = new ProcessStartInfo(_sourceDoc);
                p.Start();

                return;
            }

            MessageBox.Show(string.Format("Sorry! OLE Action {0} not implemented yet!", action));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            TextRenderer.DrawText(e.Graphics, _strMessage, this.Font, this.ClientRectangle, this.ForeColor,
                                    TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
        }

        private void CloseCurrent()
        {
            Control removeControl = this.Controls["previewHandlerHost"];
            if (removeControl != null)
            {
                this.Controls.Remove(removeControl);
                if (removeControl is IPreviewHandlerHost)
                {
                    IPreviewHandlerHost host = removeControl as IPreviewHandlerHost;
                    host.ClosePreview();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // OLEContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "OLEContainer";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
