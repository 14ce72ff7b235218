/*
 * Tests for FastTreeView showing a Document from ModelTests.Load. The first tests build the view
 * on a bare Form, change the model and compare the view's private row list with a walk of the
 * visible nodes. They press keys and click through protected methods called by reflection. The
 * later tests open a temporary file in a full MainForm through Ui and click its menu handlers.
 * They answer modal dialogs ahead of time with Ui.Answer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Descriptors;
using MindFusion.Applications.XmlViewer;
using MindFusion.WinForms.Controls;
using Xunit;

/// <summary>
/// FastTreeView over a loaded document, as MainForm sets it up: its rows, keys, scrolling, the
/// measuring and buttons it rests on, bookmarks and Go To line.
/// </summary>
public class TreeViewTests
{
	const string Xml = "<r>\n<a>\n<a1/>\n<a2/>\n</a>\n<b>\n<b1/>\n</b>\n<c/>\n</r>";

	static FastTreeView NewView(Form host, Document doc)
	{
		// The content provider is set before Model is assigned.
		var view = new FastTreeView { Dock = DockStyle.Fill, ContentProvider = new ElementContentProvider() };
		host.Controls.Add(view);
		host.Show();
		view.Model = doc;
		return view;
	}

	/// <summary>
	/// The delegate returns false once a match is found, which stops ForEach, so the first match in
	/// document order is returned, or null if there is none.
	/// </summary>
	static Element Named(Document doc, string name)
	{
		Element found = null;
		doc.ForEach(e => { if (e.Name == name) found = e; return found == null; });
		return found;
	}

	/// <summary>The rows the view keeps must be the visible nodes in display order.</summary>
	static void AssertRows(FastTreeView view)
	{
		var expected = new List<ITreeNode>();
		for (ITreeNode n = view.Model.RootNodes[0]; n != null; n = n.GetNextVisibleNode())
			expected.Add(n);
		// m_flatModel is read by reflection, so renaming that private field breaks this check.
		Assert.Equal(expected, Ui.Field<List<ITreeNode>>(view, "m_flatModel"));
	}

	[Fact]
	public void RowsFollowExpandCollapseAddAndDelete()
	{
		using (var host = new Form())
		{
			Document doc = ModelTests.Load(Xml, false);
			FastTreeView view = NewView(host, doc);
			Element r = Named(doc, "r"), a = Named(doc, "a"), b = Named(doc, "b");

			r.IsExpanded = true;
			a.IsExpanded = true;
			AssertRows(view);
			a.IsExpanded = false;
			AssertRows(view);
			a.IsExpanded = true;

			// added after an expanded sibling, appended, inserted first, and at the top level; as in
			// MainForm, the new node's Index is set before it is added
			r.Children.Insert(1, new Element(ElementType.Element) { Name = "new", Index = 1 });
			r.AssignIndices();
			AssertRows(view);
			b.IsExpanded = true;
			// b1 holds index 0, so the new text node takes index 1.
			b.Children.Add(new Element(ElementType.Text) { Value = "t", Index = 1 });
			AssertRows(view);
			a.Children.Insert(0, new Element(ElementType.Comment) { Value = "first" });
			a.AssignIndices();
			AssertRows(view);
			doc.Children.Add(new Element(ElementType.Comment) { Value = "end", Index = 1 });
			AssertRows(view);

			// deleting an expanded node takes its rows with it, also when it is the top row
			host.ClientSize = new System.Drawing.Size(300, 40);
			// Rows are now r, a, first, a1, a2, new, b, b1, t, c, end, so scroll position 1 puts a
			// on the top row.
			view.ScrollPosition = 1;
			Assert.Same(a, view.HitTest(50, 1));
			r.Children.RemoveAt(0);
			r.AssignIndices();
			AssertRows(view);
			Assert.NotNull(view.HitTest(50, 1).Parent);
			// Once a is gone the rows are r, new, b, b1, t, c, end, which counts 2 + 3 + 2 = 7.
			Assert.Equal(view.Model.RootNodes.Count + r.ChildCount + b.ChildCount, Ui.Field<List<ITreeNode>>(view, "m_flatModel").Count);
		}
	}

	[Fact]
	public void KeysMoveExpandAndCollapse()
	{
		using (var host = new Form())
		{
			Document doc = ModelTests.Load(Xml, false);
			FastTreeView view = NewView(host, doc);
			view.Focus();
			Element r = Named(doc, "r"), a = Named(doc, "a");
			System.Action<Keys> press = key => Ui.Call(view, "ProcessDialogKey", key);

			// With nothing selected, Down selects the first row. Right expands a collapsed node,
			// and pressed again it moves to the first child.
			press(Keys.Down);
			Assert.Same(r, view.SelectedNode);
			press(Keys.Right);
			Assert.True(r.IsExpanded);
			press(Keys.Right);
			Assert.Same(a, view.SelectedNode);
			press(Keys.Down);
			Assert.Same(Named(doc, "b"), view.SelectedNode);
			// a click selects the row under the mouse, and the view keeps no device context
			Ui.Call(view, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, view.GetNodeBounds(a).Top + 1, 0));
			Assert.Same(a, view.SelectedNode);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			// End selects the last row, c. Up moves to b, and Left on an unexpanded child moves to
			// its parent r. Left on the expanded r then collapses it.
			press(Keys.End);
			Assert.Same(Named(doc, "c"), view.SelectedNode);
			press(Keys.Up);
			press(Keys.Left);
			Assert.Same(r, view.SelectedNode);
			press(Keys.Left);
			Assert.False(r.IsExpanded);
			press(Keys.Home);
			Assert.Same(r, view.SelectedNode);

			r.ExpandAll();
			// With every node expanded, PageDown is expected to land on the last row, c, and
			// PageUp on the first, r.
			press(Keys.PageDown);
			Assert.Same(Named(doc, "c"), view.SelectedNode);
			press(Keys.PageUp);
			Assert.Same(r, view.SelectedNode);
		}
	}

	[Fact]
	public void ScrollingKeepsToTheRowsShown()
	{
		using (var host = new Form())
		{
			Document doc = ModelTests.Load(Xml);
			FastTreeView view = NewView(host, doc);
			host.ClientSize = new System.Drawing.Size(300, 40);
			// Collapsing b leaves b1 with no row.
			Named(doc, "b").IsExpanded = false;
			view.ScrollPosition = 2;
			// a node under a collapsed parent has no row to bring into view
			Assert.False(view.BringIntoView(Named(doc, "b1")));
			Assert.Equal(2, view.ScrollPosition);
			// a new model starts at its top
			view.Model = ModelTests.Load(Xml);
			Assert.Equal(0, view.ScrollPosition);
		}
	}

	[Fact]
	public void HeldButtonStopsRepeatingWhenItLosesTheFocus()
	{
		using (var host = new Form())
		{
			// This is the library's own Button, which raises Down while it is held.
			var button = new MindFusion.WinForms.Controls.Button();
			var other = new TextBox { Top = 40 };
			host.Controls.Add(button);
			host.Controls.Add(other);
			host.Show();
			int downs = 0;
			button.Down += (s, e) => downs++;
			Ui.Call(button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			other.Focus();
			// WaitFor pumps messages, so a repeat timer left running would raise Down again during
			// these 600 ms.
			System.DateTime end = System.DateTime.Now.AddMilliseconds(600);
			Ui.WaitFor(() => System.DateTime.Now > end);
			Assert.Equal(1, downs);
		}
	}

	[Fact]
	public void FormattedTextIsMeasuredOverEveryRunAndLine()
	{
		System.Drawing.Size expected, measured;
		using (var bitmap = new System.Drawing.Bitmap(10, 10))
		using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
		{
			System.IntPtr hdc = graphics.GetHdc();
			using (var dc = new MindFusion.Drawing.DeviceContext(hdc))
			{
				var text = new MindFusion.Drawing.FormattedText();
				text.Runs.Add(new MindFusion.Drawing.Run { Text = "ab" });
				text.Runs.Add(new MindFusion.Drawing.Run { Text = "cd\nef" });
				string font = Control.DefaultFont.Name;
				// The expected size is the runs' text joined into one string and measured in one
				// call; the newline inside the second run makes it two lines.
				expected = dc.MeasureString("abcd\nef", font, 10, System.Drawing.FontStyle.Regular);
				measured = dc.MeasureFormattedText(text, font, 10, System.Drawing.FontStyle.Regular);
			}
			// The HDC is handed back only after the DeviceContext wrapping it has been disposed.
			graphics.ReleaseHdc(hdc);
		}
		Assert.Equal(expected, measured);
	}

	[Fact]
	public void BookmarksToggleDisableStepAndClear()
	{
		using (MainForm form = Ui.NewForm())
		{
			FastTreeView view = Ui.Open(form, Ui.File(Xml));
			Document doc = (Document)view.Model;
			Element a = Named(doc, "a"), b1 = Named(doc, "b1"), c = Named(doc, "c");
			foreach (Element e in new[] { a, b1, c })
			{
				view.SelectedNode = e;
				Ui.Click(form, "OnBookmarkToggle");
			}
			Assert.Equal(3, view.GetBookmarkCount());

			// OnBookmarkClear acts on the selected node c. After that GetBookmark gives false for
			// c rather than null, and Next passes over c, stepping a, b1 and wrapping back to a.
			Ui.Click(form, "OnBookmarkClear");
			Assert.False(view.GetBookmark(c));
			Ui.Click(form, "OnBookmarkNext");
			Assert.Same(a, view.SelectedNode);
			Ui.Click(form, "OnBookmarkNext");
			Assert.Same(b1, view.SelectedNode);
			Ui.Click(form, "OnBookmarkNext");
			Assert.Same(a, view.SelectedNode);
			Ui.Click(form, "OnBookmarkPrevious");
			Assert.Same(b1, view.SelectedNode);

			// While all bookmarks are disabled, Next leaves the selection on b1. A second click
			// enables them again.
			Ui.Click(form, "OnBookmarkDisableAll");
			Assert.True(view.GetAllBookmarksDisabled());
			Ui.Click(form, "OnBookmarkNext");
			Assert.Same(b1, view.SelectedNode);
			Ui.Click(form, "OnBookmarkDisableAll");
			Assert.False(view.GetAllBookmarksDisabled());

			// b1 is still selected, so this toggle removes its bookmark, and GetBookmark then
			// gives null.
			Ui.Click(form, "OnBookmarkToggle");
			Assert.Null(view.GetBookmark(b1));
			Ui.Click(form, "OnBookmarkClearAll");
			Assert.Equal(0, view.GetBookmarkCount());
		}
	}

	[Fact]
	public void ShortcutKeysWorkAfterTheMenusClosed()
	{
		using (MainForm form = Ui.NewForm())
		{
			// opened with no document, the menus disable their items
			foreach (ToolStripMenuItem menu in form.MainMenuStrip.Items.Cast<ToolStripItem>().Take(2))
			{
				// Each of the first two menus is opened and closed while no document is loaded.
				menu.ShowDropDown();
				menu.HideDropDown();
			}
			FastTreeView view = Ui.Open(form, Ui.File(Xml));
			Document doc = (Document)view.Model;
			// a key pressed in the tree goes up to the form, which hands it to the menu items
			System.Action<Keys> press = key => Ui.Call(form, "ProcessCmdKey", Message.Create(view.Handle, 0x100, System.IntPtr.Zero, System.IntPtr.Zero), key);
			foreach (Element e in new[] { Named(doc, "a"), Named(doc, "c") })
			{
				view.SelectedNode = e;
				// Ctrl+F2 sets bookmarks on a and c. F2 from c is then expected to wrap round to
				// a.
				press(Keys.Control | Keys.F2);
			}
			press(Keys.F2);
			Assert.Same(Named(doc, "a"), view.SelectedNode);

			doc.IsModified = true;
			// The reply is queued before Ctrl+S, so whatever modal dialog the save shows is closed
			// with OK.
			Ui.Answer(Ui.Reply(DialogResult.OK));
			press(Keys.Control | Keys.S);
			Assert.False(doc.IsModified);
		}
	}

	[Fact]
	public void GoToLineSelectsTheNodeAtOrBeforeTheLine()
	{
		using (MainForm form = Ui.NewForm())
		{
			FastTreeView view = Ui.Open(form, Ui.File(Xml));
			Document doc = (Document)view.Model;
			Ui.Answer(f => { ((GoToForm)f).LineNumber = 7; return DialogResult.OK; });
			Ui.Click(form, "OnGotoLine");
			Assert.Same(Named(doc, "b1"), view.SelectedNode);
			Assert.True(Named(doc, "b").IsExpanded);

			view.GoToLine(5);
			Assert.Same(Named(doc, "a2"), view.SelectedNode);
		}
	}
}
