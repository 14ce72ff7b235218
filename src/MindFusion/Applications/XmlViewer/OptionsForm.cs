/*
 * Lets the user edit application settings on two pages, a general page and a fonts and colors
 * page, which a list box swaps in and out of one panel. SetOptions keeps a reference to the
 * caller's options object and copies its values into both page controls. The dialog must receive
 * that object before it closes with OK, because OnClosing then writes every page value back into
 * the same object. Closing any other way leaves the object untouched. ActivePage lets the caller
 * choose which page is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using MindFusion.Applications.XmlViewer.Controls;

namespace MindFusion.Applications.XmlViewer
{
	/// <summary>
	/// Summary description for OptionsForm.
	/// </summary>
	public class OptionsForm : Form
	{
        private ApplicationOptions options;	// i want to save the options automatically so i have links to them
        private OptionsGeneralTemplate generalTemplate;
        private OptionsFontsColorsTemplate fontsColorsTemplate;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.ListBox pageListBox;
        private System.Windows.Forms.Label separatorLabel;
        private System.Windows.Forms.Panel pagePanel;

		public OptionsForm()
		{
            InitializeComponent();
			
			// The order of these two entries matches the indexes in
			// pageListBox_SelectedIndexChanged: 0 is the general page and 1 is the fonts and
			// colors page.
			pageListBox.Items.Add(Descriptors.StringTable.ReadString(11468));
			pageListBox.Items.Add(Descriptors.StringTable.ReadString(11483));
			
            // create the general template
            generalTemplate = new OptionsGeneralTemplate();
            // Filling the panel makes each page take the whole area to the right of the list box.
            generalTemplate.Dock = DockStyle.Fill;
            
            // and the fonts and colors template
            fontsColorsTemplate = new OptionsFontsColorsTemplate();
            fontsColorsTemplate.Dock = DockStyle.Fill;

            // Setting the index raises SelectedIndexChanged, which adds the general page to the
            // panel. Both templates must already exist at this point, or the handler would add a
            // null control.
            pageListBox.SelectedIndex = 0;    // when we are here we always want to show something at first
		}

        public void SetOptions(ApplicationOptions options)
        {
            this.options = options;

            generalTemplate.WrapText = options.WrapText;
            generalTemplate.ColorText = options.ColorText;
            generalTemplate.ExpandOnLoad = options.ExpandOnLoad;
            generalTemplate.WarnOnSave = options.WarnOnSave;
            generalTemplate.AllowDrag = options.AllowDrag;
            generalTemplate.ShowLines = options.ShowLines;
            generalTemplate.ShowLineNumbers = options.ShowLineNumbers;
            generalTemplate.ShowAttributesInTree = options.ShowAttributesInTree;
            generalTemplate.ShowCommentsInTree = options.ShowCommentsInTree;

            fontsColorsTemplate.FontName = options.FontName;
            fontsColorsTemplate.FontSize = options.FontSize;
            fontsColorsTemplate.BackgroundColor = options.BackgroundColor;
            fontsColorsTemplate.SelectionColor = options.SelectionColor;
            fontsColorsTemplate.SelectionChildColor = options.SelectionChildColor;
            // The page receives a new ColorScheme built from the stored one, not the stored
            // instance itself. The options object gets a scheme back only in OnClosing after OK.
            fontsColorsTemplate.ColorScheme = new ColorScheme(options.ColorScheme);
        }

        private void pageListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the panel before adding keeps only one page visible. Clear does not dispose
            // the removed page, so each template keeps its edits when the user switches back to
            // it.
            pagePanel.Controls.Clear();
            // An index of -1, meaning no selection, matches no case and leaves the panel empty.
            switch (pageListBox.SelectedIndex)
            {
                case 0:
                    pagePanel.Controls.Add(generalTemplate);
                    break;
                case 1:
                    pagePanel.Controls.Add(fontsColorsTemplate);
                    break;
            }
        }

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
            // if the dialog is closed with OK back-propagate everything back to the application options object.
			if(DialogResult==DialogResult.OK)
			{
				options.WrapText=generalTemplate.WrapText;
				options.ColorText=generalTemplate.ColorText;
				options.ExpandOnLoad=generalTemplate.ExpandOnLoad;
				options.WarnOnSave=generalTemplate.WarnOnSave;
				options.AllowDrag=generalTemplate.AllowDrag;
				options.ShowLines=generalTemplate.ShowLines;
				options.ShowLineNumbers=generalTemplate.ShowLineNumbers;
				options.ShowAttributesInTree=generalTemplate.ShowAttributesInTree;
				options.ShowCommentsInTree=generalTemplate.ShowCommentsInTree;

				if(!string.IsNullOrEmpty(fontsColorsTemplate.FontName))	// combobox is empty when it can not find a given font
					options.FontName=fontsColorsTemplate.FontName;

				options.FontSize=fontsColorsTemplate.FontSize;
				options.BackgroundColor=fontsColorsTemplate.BackgroundColor;
				options.SelectionColor=fontsColorsTemplate.SelectionColor;
				options.SelectionChildColor=fontsColorsTemplate.SelectionChildColor;
				options.ColorScheme=fontsColorsTemplate.ColorScheme;
			}
			base.OnClosing (e);
		}

		/// <summary>
		/// Valid values are 0 and 1. Setting the value goes through the list box, so it also swaps
		/// the visible page through the SelectedIndexChanged handler.
		/// </summary>
		public int ActivePage
		{
			get
			{
				return pageListBox.SelectedIndex;
			}
			set
			{
				pageListBox.SelectedIndex=value;
			}
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.pageListBox = new System.Windows.Forms.ListBox();
            this.separatorLabel = new System.Windows.Forms.Label();
            this.pagePanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(670, 353);
            this.cancelButton.Name = Descriptors.StringTable.ReadString(2376);
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 0;
            this.cancelButton.Text = Descriptors.StringTable.ReadString(2401);
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(589, 353);
            this.okButton.Name = Descriptors.StringTable.ReadString(1402);
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = Descriptors.StringTable.ReadString(1419);
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // pageListBox
            // 
            this.pageListBox.FormattingEnabled = true;
            this.pageListBox.IntegralHeight = false;
            this.pageListBox.Location = new System.Drawing.Point(12, 12);
            this.pageListBox.Name = Descriptors.StringTable.ReadString(11409);
            this.pageListBox.Size = new System.Drawing.Size(199, 333);
            this.pageListBox.TabIndex = 1;
            this.pageListBox.SelectedIndexChanged += new System.EventHandler(this.pageListBox_SelectedIndexChanged);
            // 
            // separatorLabel
            // 
            this.separatorLabel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.separatorLabel.Location = new System.Drawing.Point(217, 344);
            this.separatorLabel.Name = Descriptors.StringTable.ReadString(1949);
            this.separatorLabel.Size = new System.Drawing.Size(528, 1);
            this.separatorLabel.TabIndex = 2;
            // 
            // pagePanel
            // 
            this.pagePanel.Location = new System.Drawing.Point(217, 12);
            this.pagePanel.Name = Descriptors.StringTable.ReadString(1074);
            this.pagePanel.Padding = new System.Windows.Forms.Padding(5);
            this.pagePanel.Size = new System.Drawing.Size(528, 329);
            this.pagePanel.TabIndex = 3;
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(757, 388);
            this.Controls.Add(this.pagePanel);
            this.Controls.Add(this.separatorLabel);
            this.Controls.Add(this.pageListBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = Descriptors.StringTable.ReadString(11430);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Descriptors.StringTable.ReadString(11453);
            this.ResumeLayout(false);

        }
		#endregion
	}
}
