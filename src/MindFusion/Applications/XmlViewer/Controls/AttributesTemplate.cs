/*
 * Shows an element's attributes in a property grid and lets the user add, remove and sort them
 * from a tool strip. SetElement binds the grid to the element's attribute collection and stores
 * the element for the button handlers; add and remove are enabled only for elements of type
 * Element. Adding and removing change that collection directly, mark the owning document as
 * modified when there is one, refresh the grid and raise AttributeChanged. Edits made in the grid
 * itself raise the same event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace MindFusion.Applications.XmlViewer.Controls
{
	/// <summary>
	/// Provides an interface for editing documents' elements' attributes.
	/// </summary>
	public class AttributesTemplate : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the AttributesTemplate class.
		/// </summary>
		public AttributesTemplate()
		{
			// InitializeComponent creates the buttons, so it must run before the next lines
			// disable them.
			InitializeComponent();

			// Initialize to the 'no selection' state
			this.addButton.Enabled = false;
			this.removeButton.Enabled = false;
		}

		/// <summary>
		/// Occurs when the attributes of the element are changed.
		/// </summary>
		public event EventHandler AttributeChanged;

		/// <summary>
		/// Sets the current element.
		/// </summary>
		public void SetElement(Element element)
		{
			// Only ordinary elements get an editable grid. Null or any other element type clears
			// the grid and disables both buttons, yet the element is still stored below.
			if (element != null && element.Type == ElementType.Element)
			{
				this.propertyGrid.SelectedObject = element.Attributes;
				this.addButton.Enabled = true;
				this.removeButton.Enabled = true;
			}
			else
			{
				this.propertyGrid.SelectedObject = null;
				this.addButton.Enabled = false;
				this.removeButton.Enabled = false;
			}
			// The element is stored even when it is null or not an Element, so the null checks in
			// the click handlers are what guard them.
			currentElement = element;
		}

		#region Event Handlers
		private void addButton_Click(object sender, EventArgs e)
		{
			if (currentElement == null)
				return;

			AddAttributeForm dialog = new AddAttributeForm();
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				// Check the attribute's name
				bool validName = true;
				string errors = String.Empty;
				string attributeName = dialog.AttributeName;

				// Validate the attribute name
				try
				{
					// Any exception from the check counts as an invalid name, and its message is
					// shown after two line breaks.
					Utilities.CheckAttributeName(attributeName);
				}
				catch (Exception ex)
				{
					validName = false;
					errors = String.Format("Specified attribute name is invalid.{0}{0}{1}", Environment.NewLine, ex.Message);
				}

				// Check if an attribute with the same name already exists
				bool uniqueName = true;
				// If the name is both invalid and a duplicate, the duplicate message overwrites
				// the invalid-name message, so only one reason is shown.
				if (currentElement.AttributeCount > 0)
				{
					foreach (Attribute attr in currentElement.Attributes)
					{
						// The full typed name, including any prefix, is compared with each
						// attribute's full name.
						if (attr.FullName == attributeName)
						{
							uniqueName = false;
							errors = "An attribute with the specified name already exists.";
							break;
						}
					}
				}

				if (validName && uniqueName)
				{
					string prefix = String.Empty;
					// The name is split at its first colon: "xml:lang" gives prefix "xml" and name
					// "lang". A name without a colon keeps an empty prefix.
					int index = attributeName.IndexOf(':');
					if (index != -1)
					{
						prefix = attributeName.Substring(0, index);
						attributeName = attributeName.Substring(index + 1);
					}
					// The new attribute starts with an empty value, which the user then edits in
					// the grid.
					currentElement.Attributes.Add(new Attribute
					{
						NamespacePrefix = prefix,
						Name = attributeName,
						Value = String.Empty
					});
					if (currentElement.Document != null)
						currentElement.Document.IsModified = true;
					// Refreshing makes the grid show the attribute that was just added to its
					// selected collection.
					this.propertyGrid.Refresh();

					// Notify listeners
					this.OnAttributeChanged(EventArgs.Empty);
				}
				else
				{
					MessageBox.Show(this, errors, "Xml Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			// The dialog is disposed whether the user confirmed or cancelled.
			dialog.Dispose();
		}

		private void removeButton_Click(object sender, EventArgs e)
		{
			if (currentElement == null)
				return;
			if (this.propertyGrid.SelectedGridItem == null)
				return;

			// The grid item's label is the text compared with each attribute's FullName below.
			string name = this.propertyGrid.SelectedGridItem.Label;
			if (currentElement.Type == ElementType.XmlDeclaration)
			{
				// On an XML declaration, the "version" attribute is refused before any
				// confirmation is asked.
				if (name == "version")
				{
					MessageBox.Show(this, "<?xml?> declaration should always have version attribute.",
						"Infomation", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
			}
			if (MessageBox.Show(this, String.Format("Are you sure you want to remove attribute '{0}' ?", name),
				"Xml Viewer", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				return;

			if (currentElement.AttributeCount > 0)
			{
				foreach (Attribute attr in currentElement.Attributes)
				{
					if (attr.FullName == name)
					{
						// The loop stops right after this removal, so enumeration does not go on
						// over the changed collection and only the first matching attribute is
						// removed.
						currentElement.Attributes.Remove(attr);
						if (currentElement.Document != null)
							currentElement.Document.IsModified = true;
						this.propertyGrid.Refresh();

						// Notify listeners
						this.OnAttributeChanged(EventArgs.Empty);

						break;
					}
				}
			}
		}

		private void sortButton_Click(object sender, EventArgs e)
		{
			// Toggles between alphabetical and unsorted order. The button's checked state tracks
			// alphabetical order, as in its initial designer state.
			if (this.propertyGrid.PropertySort != PropertySort.Alphabetical)
			{
				this.propertyGrid.PropertySort = PropertySort.Alphabetical;
				this.sortButton.Checked = true;
			}
			else
			{
				this.propertyGrid.PropertySort = PropertySort.NoSort;
				this.sortButton.Checked = false;
			}
		}

		/// <summary>
		/// Edits made in the grid go out through the same event as add and remove, but this handler
		/// does not set IsModified.
		/// </summary>
		private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			// Notify listeners
			this.OnAttributeChanged(EventArgs.Empty);
		}

		private void propertyGrid_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
		{
			// Remove is enabled whenever any grid item is selected.
			this.removeButton.Enabled = (this.propertyGrid.SelectedGridItem != null);
		}

		#endregion

		#region Operations
		/// <summary>
		/// Raises the <see cref="AttributesTemplate.AttributeChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains event data.</param>
		protected virtual void OnAttributeChanged(EventArgs e)
		{
			// The event field is null when no handler is attached.
			if (this.AttributeChanged != null)
				this.AttributeChanged(this, e);
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The designer components are disposed only on explicit disposal, not on finalization.
			if (disposing)
			{
				if (components != null)
				{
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
			this.toolBar = new System.Windows.Forms.ToolStrip();
			this.addButton = new System.Windows.Forms.ToolStripButton();
			this.removeButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.sortButton = new System.Windows.Forms.ToolStripButton();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.panel6 = new System.Windows.Forms.Panel();
			this.toolBar.SuspendLayout();
			this.panel6.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.toolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addButton,
            this.removeButton,
            this.toolStripSeparator2,
            this.sortButton});
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.Size = new System.Drawing.Size(299, 25);
			this.toolBar.TabIndex = 0;
			// 
			// addButton
			// 
			this.addButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.addButton.Image = Descriptors.Resources2.AddAttribute;
			this.addButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(23, 22);
			this.addButton.ToolTipText = "Add new attribute";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// removeButton
			// 
			this.removeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.removeButton.Image = Descriptors.Resources2.DeleteAttribute;
			this.removeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.removeButton.Name = "removeButton";
			this.removeButton.Size = new System.Drawing.Size(23, 22);
			this.removeButton.ToolTipText = "Remove selected attribute";
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// sortButton
			// 
			this.sortButton.Checked = true;
			this.sortButton.CheckState = System.Windows.Forms.CheckState.Checked;
			this.sortButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.sortButton.Image = Descriptors.Resources2.Sort;
			this.sortButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.sortButton.Name = "sortButton";
			this.sortButton.Size = new System.Drawing.Size(23, 22);
			this.sortButton.ToolTipText = "Unsort attributes";
			this.sortButton.Click += new System.EventHandler(this.sortButton_Click);
			// 
			// propertyGrid
			// 
			this.propertyGrid.CommandsVisibleIfAvailable = false;
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.HelpVisible = false;
			this.propertyGrid.Location = new System.Drawing.Point(0, 0);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
			this.propertyGrid.Size = new System.Drawing.Size(299, 345);
			this.propertyGrid.TabIndex = 1;
			this.propertyGrid.ToolbarVisible = false;
			this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
			this.propertyGrid.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.propertyGrid_SelectedGridItemChanged);
			// 
			// panel6
			// 
			this.panel6.Controls.Add(this.propertyGrid);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel6.Location = new System.Drawing.Point(0, 25);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(299, 345);
			this.panel6.TabIndex = 2;
			// 
			// AttributesTemplate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel6);
			this.Controls.Add(this.toolBar);
			this.Name = "AttributesTemplate";
			this.Size = new System.Drawing.Size(299, 370);
			this.toolBar.ResumeLayout(false);
			this.toolBar.PerformLayout();
			this.panel6.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private System.Windows.Forms.ToolStrip toolBar;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.ToolStripButton addButton;
		private System.Windows.Forms.ToolStripButton removeButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton sortButton;
		private System.Windows.Forms.Panel panel6;
		#endregion

		// The element
		Element currentElement;
	}
}
