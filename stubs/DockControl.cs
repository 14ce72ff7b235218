// A stand-in for the outside docking library MindFusion.UI.WinForms, written from this program's
// callers (MainForm). Fill items are document tabs, Right items are tool panes stacked at the right
// of the documents, None items are floating windows.
namespace MindFusion.UI.WinForms
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Linq;
	using System.Windows.Forms;
	using System.Xml.Linq;

	/// <summary>
	/// The look of the document tabs.
	/// </summary>
	public enum DocumentTabStyle
	{
		/// <summary>Small tabs.</summary>
		Compact
	}

	/// <summary>
	/// A window hosted by a DockControl: a document tab, a tool pane or a floating window.
	/// </summary>
	public class DockItem
	{
		/// <summary>The text of the tab, pane header or window title.</summary>
		public string Header { get; set; }

		/// <summary>The identifier that the saved layout refers to.</summary>
		public string Id { get; set; }

		/// <summary>Fill for a document tab, Right for a tool pane, None for a floating window.</summary>
		public DockStyle DockStyle { get; set; }

		/// <summary>The control shown in the item.</summary>
		public Control Content { get; set; }

		/// <summary>Data of the caller.</summary>
		public object Tag { get; set; }

		// The panel or form that shows the item while it is in the DockControl.
		internal Control Host;
	}

	/// <summary>
	/// Data of an event about a DockItem.
	/// </summary>
	public class ItemEventArgs : EventArgs
	{
		public ItemEventArgs(DockItem item)
		{
			Item = item;
		}

		/// <summary>The item.</summary>
		public DockItem Item { get; private set; }
	}

	/// <summary>
	/// Data of an event that may keep an item from closing.
	/// </summary>
	public class ItemValidationEventArgs : ItemEventArgs
	{
		public ItemValidationEventArgs(DockItem item) : base(item)
		{
			Confirm = true;
		}

		/// <summary>False keeps the item open.</summary>
		public bool Confirm { get; set; }
	}

	/// <summary>
	/// Hosts document tabs, tool panes docked at the right and floating windows. Where no document
	/// covers it, its own surface shows.
	/// </summary>
	public class DockControl : Control
	{
		private readonly Panel documentArea = new Panel { Dock = DockStyle.Fill, Visible = false };
		private readonly Strip tabStrip = new Strip { Dock = DockStyle.Top };
		private readonly Splitter splitter = new Splitter { Dock = DockStyle.Right, Visible = false };
		private readonly Panel paneColumn = new Panel { Dock = DockStyle.Right, Width = 250, Visible = false };
		private readonly List<DockItem> documents = new List<DockItem>();
		private DockItem selected;
		private DockItem active;
		private int hover = -1;

		public DockControl()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			Items = new ItemCollection(this);
			documentArea.Controls.Add(tabStrip);
			Controls.Add(documentArea);
			Controls.Add(splitter);
			Controls.Add(paneColumn);
			tabStrip.Paint += OnTabStripPaint;
			tabStrip.MouseDown += (s, e) => { int i = TabAt(e.Location); if (i >= 0) SelectDocument(documents[i]); };
			tabStrip.MouseMove += (s, e) => { int i = TabAt(e.Location); if (i != hover) { hover = i; tabStrip.Invalidate(); } };
			tabStrip.MouseLeave += (s, e) => { hover = -1; tabStrip.Invalidate(); };
			paneColumn.Layout += OnPaneColumnLayout;
		}

		/// <summary>
		/// When the form closes, its documents are closed first, so that a WindowClosing handler can
		/// keep one, and with it the form.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			Form form = Parent as Form;
			if (form != null)
				form.FormClosing += (s, a) => a.Cancel = documents.ToList().Any(item => !CloseItem(item));
		}

		/// <summary>Raised before an item closes; Confirm false keeps it.</summary>
		public event EventHandler<ItemValidationEventArgs> WindowClosing;

		/// <summary>Raised after an item has closed.</summary>
		public event EventHandler<ItemEventArgs> WindowClosed;

		/// <summary>Raised by LoadFromXml for each item it restores.</summary>
		public event EventHandler<ItemEventArgs> ItemLoading;

		/// <summary>Raised when the active document or pane changes; Item is null when none is left.</summary>
		public event EventHandler<ItemEventArgs> ItemActivated;

		/// <summary>The items shown. Adding an item shows it; adding a document activates it.</summary>
		public Collection<DockItem> Items { get; private set; }

		/// <summary>The licence key of the docking library; it has no effect.</summary>
		public string LicenseKey { get; set; }

		/// <summary>The space around the content of a document.</summary>
		public Padding TabbedDocumentPadding { get; set; }

		/// <summary>The look of the document tabs.</summary>
		public DocumentTabStyle DocumentTabStyle { get; set; }

		/// <summary>The largest width of a document tab.</summary>
		public int MaxDocumentTabSize { get; set; } = 200;

		/// <summary>Colours of the active pane's header.</summary>
		public Color HeaderStartColor { get; set; }
		public Color HeaderEndColor { get; set; }

		/// <summary>Colours of the other panes' headers.</summary>
		public Color InactiveHeaderStartColor { get; set; }
		public Color InactiveHeaderEndColor { get; set; }

		/// <summary>Stored only.</summary>
		public Color InactiveSelectedHeaderStartColor { get; set; }
		public Color InactiveSelectedHeaderEndColor { get; set; }

		/// <summary>Text colour of inactive headers and tabs.</summary>
		public Color InactiveForeColor { get; set; }

		/// <summary>Colours of the selected document's tab.</summary>
		public Color TabDocumentStartColor { get; set; }
		public Color TabDocumentEndColor { get; set; }

		/// <summary>Colours of the other documents' tabs.</summary>
		public Color TabStartColor { get; set; }
		public Color TabEndColor { get; set; }

		/// <summary>Stored only.</summary>
		public Color ComplexTabStartColor { get; set; }
		public Color ComplexTabEndColor { get; set; }

		/// <summary>Colours of the tab under the mouse.</summary>
		public Color HoverStartColor { get; set; }
		public Color HoverEndColor { get; set; }

		/// <summary>Colour of the bar between the documents and the panes.</summary>
		public Color BorderColor
		{
			get { return splitter.BackColor; }
			set { splitter.BackColor = value; }
		}

		/// <summary>
		/// Gets the items shown.
		/// </summary>
		public List<DockItem> FindAllItems()
		{
			return Items.ToList();
		}

		/// <summary>
		/// Gets the item whose content holds the focus, or null.
		/// </summary>
		public DockItem FindFocusedItem()
		{
			return Items.FirstOrDefault(i => i.Content != null && i.Content.ContainsFocus);
		}

		/// <summary>
		/// Gets the active document, or null.
		/// </summary>
		public DockItem GetSelectedDocument()
		{
			return selected;
		}

		/// <summary>
		/// Brings a document to the front, or moves the focus into a pane or window.
		/// </summary>
		public void ActivateItem(DockItem item)
		{
			if (item.DockStyle == DockStyle.Fill)
				SelectDocument(item);
			else
				item.Content.Focus();
		}

		/// <summary>
		/// Closes an item unless a WindowClosing handler keeps it. Its content is detached, not disposed.
		/// </summary>
		/// <returns><c>true</c> if the item was closed.</returns>
		public bool CloseItem(DockItem item)
		{
			return Close(item, true);
		}

		/// <summary>
		/// Lays out the documents and panes again.
		/// </summary>
		public void UpdateLayout()
		{
			PerformLayout();
			paneColumn.PerformLayout();
		}

		/// <summary>
		/// Saves the width of the pane column and which panes are shown, in their order.
		/// </summary>
		public void SaveToXml(XElement element)
		{
			element.Add(new XAttribute("paneWidth", paneColumn.Width));
			foreach (DockItem item in Items.Where(i => i.DockStyle == DockStyle.Right))
				element.Add(new XElement("Pane", new XAttribute("id", item.Id), new XAttribute("header", item.Header)));
		}

		/// <summary>
		/// Shows the panes saved by SaveToXml, in their order, and hides the others. A pane already
		/// shown with a saved Id is kept; ItemLoading is raised for each pane.
		/// </summary>
		public void LoadFromXml(XElement element)
		{
			var shown = Items.Where(i => i.DockStyle == DockStyle.Right).ToList();
			foreach (DockItem item in shown)
				Remove(item, true);
			paneColumn.Width = (int)element.Attribute("paneWidth");
			foreach (XElement pane in element.Elements("Pane"))
			{
				string id = (string)pane.Attribute("id");
				DockItem item = shown.FirstOrDefault(i => i.Id == id) ?? new DockItem { Id = id, Header = (string)pane.Attribute("header"), DockStyle = DockStyle.Right };
				ItemLoading?.Invoke(this, new ItemEventArgs(item));
				Items.Add(item);
			}
		}

		protected override void OnInvalidated(InvalidateEventArgs e)
		{
			// A changed document Header shows after the caller invalidates the control.
			base.OnInvalidated(e);
			tabStrip.Invalidate();
		}

		private void Open(DockItem item)
		{
			Control host;
			if (item.DockStyle == DockStyle.None)
			{
				Form form = new Form { Text = item.Header, Size = new Size(640, 480), ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent };
				form.FormClosing += (s, e) => e.Cancel = item.Host == form && !Close(item, false);
				host = form;
			}
			else
			{
				// Own colour, so that the content does not take the control's dark background.
				host = new Panel { Visible = item.DockStyle != DockStyle.Fill, BackColor = SystemColors.Control };
				host.Enter += (s, e) => SetActive(item);
			}
			item.Host = host;
			if (item.Content != null)
			{
				item.Content.Dock = DockStyle.Fill;
				host.Controls.Add(item.Content);
			}
			if (item.DockStyle == DockStyle.Right)
			{
				Strip header = new Strip { Dock = DockStyle.Top };
				header.Paint += (s, e) =>
				{
					if (item == active)
						DrawBox(e.Graphics, header.ClientRectangle, item.Header, HeaderStartColor, HeaderEndColor, ForeColor);
					else
						DrawBox(e.Graphics, header.ClientRectangle, item.Header, InactiveHeaderStartColor, InactiveHeaderEndColor, InactiveForeColor);
				};
				host.Controls.Add(header);
				paneColumn.Controls.Add(host);
			}
			else if (item.DockStyle == DockStyle.Fill)
			{
				host.Dock = DockStyle.Fill;
				host.Padding = TabbedDocumentPadding;
				documentArea.Controls.Add(host);
				host.BringToFront();
				documents.Add(item);
				SelectDocument(item);
			}
			else
			{
				((Form)host).Show(FindForm());
			}
			Arrange();
		}

		private bool Close(DockItem item, bool disposeHost)
		{
			var e = new ItemValidationEventArgs(item);
			WindowClosing?.Invoke(this, e);
			if (!e.Confirm)
				return false;
			Remove(item, disposeHost);
			WindowClosed?.Invoke(this, new ItemEventArgs(item));
			return true;
		}

		private void Remove(DockItem item, bool disposeHost)
		{
			Control host = item.Host;
			item.Host = null;
			Items.Remove(item);
			if (item.Content != null)
				item.Content.Parent = null;
			if (disposeHost)
				host.Dispose();
			int index = documents.IndexOf(item);
			if (index >= 0)
			{
				documents.RemoveAt(index);
				if (item == selected)
				{
					selected = null;
					SelectDocument(documents.Count > 0 ? documents[Math.Min(index, documents.Count - 1)] : null);
				}
			}
			if (item == active)
				SetActive(selected);
			Arrange();
		}

		private void SelectDocument(DockItem item)
		{
			if (selected != null && selected != item)
				selected.Host.Visible = false;
			selected = item;
			SetActive(item);
			if (item != null)
			{
				item.Host.Visible = true;
				if (item.Content != null)
					item.Content.Focus();
			}
			tabStrip.Invalidate();
		}

		private void SetActive(DockItem item)
		{
			if (item == active)
				return;
			active = item;
			foreach (Control pane in paneColumn.Controls)
				pane.Invalidate(true);
			ItemActivated?.Invoke(this, new ItemEventArgs(item));
		}

		private void Arrange()
		{
			paneColumn.Visible = splitter.Visible = Items.Any(i => i.DockStyle == DockStyle.Right);
			documentArea.Visible = documents.Count > 0;
			paneColumn.PerformLayout();
			Invalidate();
		}

		private void OnPaneColumnLayout(object sender, LayoutEventArgs e)
		{
			// The panes share the column's height equally, in the order of Items.
			var panes = Items.Where(i => i.DockStyle == DockStyle.Right && i.Host != null).ToList();
			int y = 0;
			for (int i = 0; i < panes.Count; i++)
			{
				int height = (paneColumn.ClientSize.Height - y) / (panes.Count - i);
				panes[i].Host.SetBounds(0, y, paneColumn.ClientSize.Width, height);
				y += height;
			}
		}

		private List<Rectangle> TabBounds()
		{
			var tabs = new List<Rectangle>();
			int x = 0;
			foreach (DockItem item in documents)
			{
				int width = Math.Min(MaxDocumentTabSize, TextRenderer.MeasureText(item.Header, Font).Width + 16);
				tabs.Add(new Rectangle(x, 0, width, tabStrip.Height));
				x += width + 1;
			}
			return tabs;
		}

		private int TabAt(Point point)
		{
			return TabBounds().FindIndex(r => r.Contains(point));
		}

		private void OnTabStripPaint(object sender, PaintEventArgs e)
		{
			var tabs = TabBounds();
			for (int i = 0; i < tabs.Count; i++)
			{
				if (documents[i] == selected)
					DrawBox(e.Graphics, tabs[i], documents[i].Header, TabDocumentStartColor, TabDocumentEndColor, ForeColor);
				else if (i == hover)
					DrawBox(e.Graphics, tabs[i], documents[i].Header, HoverStartColor, HoverEndColor, InactiveForeColor);
				else
					DrawBox(e.Graphics, tabs[i], documents[i].Header, TabStartColor, TabEndColor, InactiveForeColor);
			}
		}

		private void DrawBox(Graphics graphics, Rectangle bounds, string text, Color startColor, Color endColor, Color textColor)
		{
			using (var brush = new LinearGradientBrush(bounds, startColor, endColor, 90f))
				graphics.FillRectangle(brush, bounds);
			TextRenderer.DrawText(graphics, text, Font, Rectangle.Inflate(bounds, -4, 0), textColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
		}

		private class ItemCollection : Collection<DockItem>
		{
			private readonly DockControl owner;

			public ItemCollection(DockControl owner)
			{
				this.owner = owner;
			}

			protected override void InsertItem(int index, DockItem item)
			{
				base.InsertItem(index, item);
				owner.Open(item);
			}
		}

		// The tab strip and the pane headers.
		private class Strip : Panel
		{
			public Strip()
			{
				DoubleBuffered = true;
				Height = Font.Height + 8;
			}

			protected override void OnFontChanged(EventArgs e)
			{
				base.OnFontChanged(e);
				Height = Font.Height + 8;
			}
		}
	}
}
