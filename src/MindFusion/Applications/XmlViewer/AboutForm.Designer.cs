using Descriptors;

namespace MindFusion.Applications.XmlViewer
{
    partial class AboutForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this._panel = new System.Windows.Forms.Panel();
            this._buttonClose = new MindFusion.WinForms.Controls.Button();
            this._labelTitle = new MindFusion.Applications.XmlViewer.Controls.TransparentLabel();
            this._pictureIcon = new System.Windows.Forms.PictureBox();
            this._buttonOK = new System.Windows.Forms.Button();
            this._labelVersion = new System.Windows.Forms.Label();
            this._labelCopyright = new System.Windows.Forms.Label();
            this._linkTrialStatus = new System.Windows.Forms.LinkLabel();
            this._linkLicense = new System.Windows.Forms.LinkLabel();
            this._labelSeparator = new System.Windows.Forms.Label();
            this._labelActivateThisComputer = new System.Windows.Forms.Label();
            this._linkActivateOnline = new System.Windows.Forms.LinkLabel();
            this._panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pictureIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // _panel
            // 
            this._panel.BackColor = System.Drawing.SystemColors.Window;
            this._panel.Controls.Add(this._buttonClose);
            this._panel.Controls.Add(this._labelTitle);
            this._panel.Controls.Add(this._pictureIcon);
            this._panel.Dock = System.Windows.Forms.DockStyle.Top;
            this._panel.Location = new System.Drawing.Point(1, 1);
            this._panel.Name = StringTable.ReadString(1074);
            this._panel.Size = new System.Drawing.Size(478, 80);
            this._panel.TabIndex = 0;
            this._panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this._panel_MouseDown);
            // 
            // _buttonClose
            // 
            this._buttonClose.BorderColor = System.Drawing.Color.White;
            this._buttonClose.BorderColorDown = System.Drawing.Color.FromArgb(229, 195, 101);
            this._buttonClose.BorderColorOver = System.Drawing.Color.FromArgb(229, 195, 101);
            this._buttonClose.FillBrush = new MindFusion.Drawing.LinearGradientBrush(StringTable.ReadString(1085));
            this._buttonClose.FillBrushDisabled = new MindFusion.Drawing.SolidBrush(StringTable.ReadString(1148));
            this._buttonClose.FillBrushDown = new MindFusion.Drawing.LinearGradientBrush(StringTable.ReadString(1167));
            this._buttonClose.FillBrushOver = new MindFusion.Drawing.LinearGradientBrush(StringTable.ReadString(1230));
            this._buttonClose.Image = Resources2.Close;
            this._buttonClose.Location = new System.Drawing.Point(447, 12);
            this._buttonClose.Name = StringTable.ReadString(1293);
            this._buttonClose.Size = new System.Drawing.Size(19, 18);
            this._buttonClose.TabIndex = 1;
            this._buttonClose.TabStop = false;
            this._buttonClose.Click += new System.EventHandler(this._buttonClose_Click);
            // 
            // _labelTitle
            // 
            this._labelTitle.AutoSize = true;
            this._labelTitle.Font = new System.Drawing.Font(StringTable.ReadString(1316), 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._labelTitle.ForeColor = System.Drawing.Color.FromArgb(83, 98, 54);
            this._labelTitle.Location = new System.Drawing.Point(58, 23);
            this._labelTitle.Name = StringTable.ReadString(1351);
            this._labelTitle.Size = new System.Drawing.Size(125, 30);
            this._labelTitle.TabIndex = 0;
            this._labelTitle.Text = StringTable.ReadString(1372);
            // 
            // _pictureIcon
            // 
            this._pictureIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this._pictureIcon.Image = Resources2.XmlViewer;
            this._pictureIcon.Location = new System.Drawing.Point(20, 22);
            this._pictureIcon.Name = StringTable.ReadString(1393);
            this._pictureIcon.Size = new System.Drawing.Size(32, 32);
            this._pictureIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._pictureIcon.TabIndex = 0;
            this._pictureIcon.TabStop = false;
            // 
            // _buttonOK
            // 
            this._buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._buttonOK.Location = new System.Drawing.Point(392, 284);
            this._buttonOK.Name = StringTable.ReadString(1402);
            this._buttonOK.Size = new System.Drawing.Size(75, 23);
            this._buttonOK.TabIndex = 7;
            this._buttonOK.Text = StringTable.ReadString(1419);
            this._buttonOK.UseVisualStyleBackColor = true;
            // 
            // _labelVersion
            // 
            this._labelVersion.AutoSize = true;
            this._labelVersion.Location = new System.Drawing.Point(13, 95);
            this._labelVersion.Margin = new System.Windows.Forms.Padding(3);
            this._labelVersion.Name = StringTable.ReadString(1424);
            this._labelVersion.Size = new System.Drawing.Size(162, 15);
            this._labelVersion.TabIndex = 1;
            this._labelVersion.Text = StringTable.ReadString(1445);
            // 
            // _labelCopyright
            // 
            this._labelCopyright.AutoSize = true;
            this._labelCopyright.Location = new System.Drawing.Point(13, 116);
            this._labelCopyright.Margin = new System.Windows.Forms.Padding(3);
            this._labelCopyright.Name = StringTable.ReadString(1500);
            this._labelCopyright.Size = new System.Drawing.Size(137, 15);
            this._labelCopyright.TabIndex = 2;
            this._labelCopyright.Text = StringTable.ReadString(1521);
            // 
            // _linkTrialStatus
            // 
            this._linkTrialStatus.AutoSize = true;
            this._linkTrialStatus.LinkArea = new System.Windows.Forms.LinkArea(55, 4);
            this._linkTrialStatus.Location = new System.Drawing.Point(14, 143);
            this._linkTrialStatus.Name = StringTable.ReadString(1566);
            this._linkTrialStatus.Size = new System.Drawing.Size(334, 21);
            this._linkTrialStatus.TabIndex = 4;
            this._linkTrialStatus.TabStop = true;
            this._linkTrialStatus.Text = StringTable.ReadString(1587);
            this._linkTrialStatus.UseCompatibleTextRendering = true;
            this._linkTrialStatus.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._linkWebsite_LinkClicked);
            // 
            // _linkLicense
            // 
            this._linkLicense.LinkArea = new System.Windows.Forms.LinkArea(86, 22);
            this._linkLicense.Location = new System.Drawing.Point(14, 189);
            this._linkLicense.Name = StringTable.ReadString(1708);
            this._linkLicense.Size = new System.Drawing.Size(453, 34);
            this._linkLicense.TabIndex = 6;
            this._linkLicense.TabStop = true;
            this._linkLicense.Text = StringTable.ReadString(1729);
            this._linkLicense.UseCompatibleTextRendering = true;
            this._linkLicense.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._linkLicense_LinkClicked);
            // 
            // _labelSeparator
            // 
            this._labelSeparator.BackColor = System.Drawing.Color.FromArgb(188, 188, 188);
            this._labelSeparator.Location = new System.Drawing.Point(13, 138);
            this._labelSeparator.Name = StringTable.ReadString(1949);
            this._labelSeparator.Size = new System.Drawing.Size(454, 1);
            this._labelSeparator.TabIndex = 3;
            // 
            // _labelActivateThisComputer
            // 
            this._labelActivateThisComputer.Location = new System.Drawing.Point(13, 144);
            this._labelActivateThisComputer.Name = StringTable.ReadString(1958);
            this._labelActivateThisComputer.Size = new System.Drawing.Size(454, 45);
            this._labelActivateThisComputer.TabIndex = 8;
            this._labelActivateThisComputer.Text = StringTable.ReadString(1979);
            this._labelActivateThisComputer.Visible = false;
            // 
            // _linkActivateOnline
            // 
            this._linkActivateOnline.AutoSize = true;
            this._linkActivateOnline.LinkArea = new System.Windows.Forms.LinkArea(53, 4);
            this._linkActivateOnline.Location = new System.Drawing.Point(14, 166);
            this._linkActivateOnline.Name = StringTable.ReadString(1996);
            this._linkActivateOnline.Size = new System.Drawing.Size(310, 21);
            this._linkActivateOnline.TabIndex = 4;
            this._linkActivateOnline.TabStop = true;
            this._linkActivateOnline.Text = StringTable.ReadString(2017);
            this._linkActivateOnline.UseCompatibleTextRendering = true;
            this._linkActivateOnline.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._linkActivateOnline_LinkClicked);
            // 
            // AboutForm
            // 
            this.AcceptButton = this._buttonOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._buttonOK;
            this.ClientSize = new System.Drawing.Size(480, 320);
            this.Controls.Add(this._labelActivateThisComputer);
            this.Controls.Add(this._labelSeparator);
            this.Controls.Add(this._linkLicense);
            this.Controls.Add(this._linkActivateOnline);
            this.Controls.Add(this._linkTrialStatus);
            this.Controls.Add(this._labelCopyright);
            this.Controls.Add(this._labelVersion);
            this.Controls.Add(this._buttonOK);
            this.Controls.Add(this._panel);
            this.Font = new System.Drawing.Font(StringTable.ReadString(2134), 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.ReadString(2151))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringTable.ReadString(2172);
            this.Padding = new System.Windows.Forms.Padding(1);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = StringTable.ReadString(2191);
            this._panel.ResumeLayout(false);
            this._panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pictureIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel _panel;
        private System.Windows.Forms.PictureBox _pictureIcon;
        private MindFusion.Applications.XmlViewer.Controls.TransparentLabel _labelTitle;
        private System.Windows.Forms.Button _buttonOK;
        private System.Windows.Forms.Label _labelVersion;
        private System.Windows.Forms.Label _labelCopyright;
        private System.Windows.Forms.LinkLabel _linkTrialStatus;
        private System.Windows.Forms.LinkLabel _linkLicense;
        private System.Windows.Forms.Label _labelSeparator;
        private MindFusion.WinForms.Controls.Button _buttonClose;
        private System.Windows.Forms.Label _labelActivateThisComputer;
        private System.Windows.Forms.LinkLabel _linkActivateOnline;
    }
}
