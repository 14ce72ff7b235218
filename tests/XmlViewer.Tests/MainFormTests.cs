/*
 * Drives MainForm the way a user would: each test opens sample files, calls menu and pane handlers
 * by name, and lists the dialog answers before the call that raises them. The checks then look at
 * the tree models, the panes, the status strip, the recent files list and the options. Sample
 * parses to three root nodes (declaration, comment, root), and root holds only its two item
 * elements. Node and Row find nodes and grid rows by position or label.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MindFusion.Applications.XmlViewer;
using MindFusion.Applications.XmlViewer.Controls;
using MindFusion.UI.WinForms;
using MindFusion.WinForms.Controls;
using Xunit;

/// <summary>
/// One test a job, through MainForm as the program joins its parts: menu handlers are called,
/// dialogs answered and messages pumped.
/// </summary>
public class MainFormTests
{
	const string Sample = "<?xml version='1.0'?>\n<!--note-->\n<root a='1'>\n  <item>one</item>\n  <item>two</item>\n</root>";

	/// <summary>
	/// Walks a path of child indices from the root nodes; for example, Node(view, 2) is the root
	/// element of Sample.
	/// </summary>
	static Element Node(FastTreeView view, params int[] path)
	{
		ITreeNode node = view.Model.RootNodes[path[0]];
		foreach (int i in path.Skip(1))
			node = node.Children[i];
		return (Element)node;
	}

	static void Type(Form form, string box, string text)
	{
		// Single throws unless exactly one control anywhere in the form has that name.
		form.Controls.Find(box, true).Single().Text = text;
	}

	[Fact]
	public void StartShowsEvaluationTitleMenusAndPanes()
	{
		using (MainForm form = Ui.NewForm())
		{
			Assert.Equal("XmlViewer (evaluation version)", form.Text);
			// Only the first four top menu items are compared, so menus added after them do not
			// affect this test.
			Assert.Equal(new[] { "&File", "Edit", "Tools", "Layout" }, form.MainMenuStrip.Items.Cast<ToolStripItem>().Take(4).Select(i => i.Text));
			Assert.True(Ui.Find<AttributesTemplate>(form).Single().Visible);
			Assert.True(Ui.Find<ContentTemplate>(form).Single().Visible);
			Assert.Null(Ui.View(form));
		}
	}

	[Fact]
	public void OpenShowsTreeOnceAndMalformedXmlTurnsStatusRed()
	{
		using (MainForm form = Ui.NewForm())
		{
			string path = Ui.File(Sample);
			// The model lists the declaration, the comment and the root element as its root nodes,
			// and the first of them starts out selected.
			FastTreeView view = Ui.Open(form, path);
			Assert.Equal(new[] { ElementType.XmlDeclaration, ElementType.Comment, ElementType.Element },
				view.Model.RootNodes.Cast<Element>().Select(e => e.Type).ToArray());
			Assert.Equal(path, ((Document)view.Model).UriSource);
			Assert.Same(view.Model.RootNodes[0], view.SelectedNode);
			Assert.StartsWith("Load time", Ui.Find<StatusStrip>(form).Single().Items["statusTime"].Text);

			// Opening a path that is already open adds no second tree view.
			Ui.Open(form, path);
			Assert.Single(Ui.Find<FastTreeView>(form));

			// A malformed file turns the status red and leaves the tree count unchanged. A missing
			// path makes OpenFileAsync return false.
			Ui.Open(form, Ui.File("<root><open></root>", "bad.xml"));
			Assert.Equal(Color.Red, Ui.Status(form).BackColor);
			Assert.Single(Ui.Find<FastTreeView>(form));
			Assert.False(form.OpenFileAsync(path + ".missing").Result);
		}
	}

	[Fact]
	public void RecentFilesReopenAndAMissingOneIsOfferedForRemoval()
	{
		using (MainForm form = Ui.NewForm())
		{
			string path = Ui.File(Sample);
			Ui.Open(form, path);
			Ui.Click(form, "OnFileCloseAll");
			ToolStripMenuItem file = (ToolStripMenuItem)form.MainMenuStrip.Items[0];
			// After Close All the file just opened is listed first in the recent files, labelled
			// &1 followed by its path.
			ToolStripItem recent = file.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "&1 " + path);

			Ui.Call(form, "OnFileMruClick", recent, EventArgs.Empty);
			Ui.WaitFor(() => Ui.View(form) != null);

			File.Delete(path);
			// With the file deleted, clicking the entry raises a single question; answering Yes
			// removes the entry.
			var asked = Ui.Answer(Ui.Reply(DialogResult.Yes));
			Ui.Call(form, "OnFileMruClick", file.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "&1 " + path), EventArgs.Empty);
			Assert.Single(asked);
			Assert.DoesNotContain(file.DropDownItems.Cast<ToolStripItem>(), i => i.Text.EndsWith(path));
		}
	}

	/// <summary>
	/// Climbs from the selected row to the top of the grid, collects every row depth first and
	/// returns the only row with the label; Single throws if there are none or several.
	/// </summary>
	static GridItem Row(PropertyGrid grid, string label)
	{
		GridItem top = grid.SelectedGridItem;
		while (top.Parent != null)
			top = top.Parent;
		var rows = new System.Collections.Generic.List<GridItem>();
		System.Action<GridItem> walk = null;
		walk = item => { rows.Add(item); foreach (GridItem child in item.GridItems) walk(child); };
		walk(top);
		return rows.Single(r => r.Label == label);
	}

	[Fact]
	public void AttributesPaneAddsRefusesRemovesAndEdits()
	{
		using (MainForm form = Ui.NewForm())
		{
			FastTreeView view = Ui.Open(form, Ui.File(Sample));
			var document = (Document)view.Model;
			Element root = Node(view, 2);
			view.SelectedNode = root;
			AttributesTemplate pane = Ui.Find<AttributesTemplate>(form).Single();
			PropertyGrid grid = Ui.Find<PropertyGrid>(pane).Single();
			Assert.Same(root.Attributes, grid.SelectedObject);

			// The name p:q splits into prefix p and local name q. The new attribute starts with an
			// empty value and marks the document modified.
			Ui.Answer(f => { Type(f, "_textName", "p:q"); return DialogResult.OK; });
			Ui.Call(pane, "addButton_Click", pane, EventArgs.Empty);
			Assert.Equal("p", root.Attributes["q"].NamespacePrefix);
			Assert.Equal("", root.Attributes["q"].Value);
			Assert.True(document.IsModified);

			// a duplicate name and an invalid name are refused with a message
			foreach (string name in new[] { "p:q", "a", "1st" })
			{
				var asked = Ui.Answer(f => { Type(f, "_textName", name); return DialogResult.OK; }, Ui.Reply(DialogResult.OK));
				Ui.Call(pane, "addButton_Click", pane, EventArgs.Empty);
				// Each name in the loop is refused: p:q and a already exist, and 1st does not
				// start like a name. Every attempt brings up the add dialog and then a message, so
				// two answers are used each time and the count stays at two.
				Assert.Equal(2, asked.Count);
			}
			Assert.Equal(2, root.AttributeCount);

			document.IsModified = false;
			// Setting a value through the type descriptor, as the property grid does, also marks
			// the document modified.
			System.ComponentModel.TypeDescriptor.GetConverter(root.Attributes).GetProperties(root.Attributes)["a"].SetValue(root.Attributes, "2");
			Assert.Equal("2", root.Attributes["a"].Value);
			Assert.True(document.IsModified);

			grid.SelectedGridItem = Row(grid, "p:q");
			Ui.Answer(Ui.Reply(DialogResult.OK));
			Ui.Call(pane, "removeButton_Click", pane, EventArgs.Empty);
			Assert.Equal(new[] { "a" }, root.Attributes.Select(a => a.FullName));

			Ui.Call(pane, "sortButton_Click", pane, EventArgs.Empty);
			Assert.Equal(PropertySort.NoSort, grid.PropertySort);
		}
	}

	[Fact]
	public void InsertDeleteAndEditNodes()
	{
		using (MainForm form = Ui.NewForm())
		{
			FastTreeView view = Ui.Open(form, Ui.File(Sample));
			Element root = Node(view, 2);
			view.SelectedNode = root;

			Ui.Answer(f => { var add = (AddForm)f; add.ElementType = ElementType.Element; Type(add, "_textName", "child"); Type(add, "_textValue", "text"); return DialogResult.OK; });
			Ui.Click(form, "OnAddElement");
			Element child = (Element)root.Children.Last();
			Assert.Equal("child", child.Name);
			Assert.Equal("text", ((Element)child.Children[0]).Value);
			Assert.True(((Document)view.Model).IsModified);

			view.SelectedNode = root.Children[0];
			Ui.Answer(f => { var add = (AddForm)f; add.ElementType = ElementType.Comment; Type(add, "_textValue", "sibling"); return DialogResult.OK; });
			Ui.Click(form, "OnAddAfter");
			Assert.Equal("sibling", ((Element)root.Children[1]).Value);
			// The comment goes in after the first child, and the indices of all four children are
			// renumbered from zero.
			Assert.Equal(new[] { 0, 1, 2, 3 }, root.Children.Select(n => n.Index));

			view.SelectedNode = root.Children[1];
			Ui.Answer(f => { ((EditForm)f).Value = "edited"; return DialogResult.OK; });
			Ui.Click(form, "OnEditProperty");
			Assert.Equal("edited", ((Element)root.Children[1]).Value);

			var asked = Ui.Answer(Ui.Reply(DialogResult.OK));
			Ui.Click(form, "OnPropertyDelete");
			Assert.Single(asked);
			// After the delete, the selection moves to the node that now sits at the deleted
			// node's index.
			Assert.Equal(3, root.ChildCount);
			Assert.Same(root.Children[1], view.SelectedNode);

			// the declaration is refused
			view.SelectedNode = Node(view, 0);
			Ui.Answer(Ui.Reply(DialogResult.OK));
			Ui.Click(form, "OnPropertyDelete");
			Assert.Equal(ElementType.XmlDeclaration, Node(view, 0).Type);
		}
	}

	[Fact]
	public void CopyAndPasteAsTextOrAsElement()
	{
		using (MainForm form = Ui.NewForm())
		{
			FastTreeView view = Ui.Open(form, Ui.File(Sample));
			Element root = Node(view, 2), item = (Element)root.Children[0];

			view.SelectedNode = item;
			Ui.Click(form, "OnEditCopy");
			view.SelectedNode = root;
			Ui.Click(form, "OnEditPaste");
			Element pasted = (Element)root.Children.Last();
			Assert.Equal(ElementType.Text, pasted.Type);
			// Copying an element and pasting it onto root adds a Text node that holds the
			// element's serialized markup.
			Assert.Equal(DocumentSerializer.Save(item), pasted.Value);

			((Document)view.Model).IsModified = false;
			Ui.Answer(Ui.Reply(DialogResult.Yes));
			// Markup wrapped in an XmlViewer element is pasted as elements when the question is
			// answered Yes. The wrapper itself becomes the last child of item.
			Ui.Call(form, "PasteSerializedXml", view, item, "<XmlViewer><a x='1'>t</a></XmlViewer>");
			Assert.True(((Document)view.Model).IsModified);
			Element wrapper = (Element)item.Children.Last();
			Assert.Equal("XmlViewer", wrapper.Name);
			Assert.Equal("1", ((Element)wrapper.Children[0]).Attributes["x"].Value);

			// malformed markup is reverted
			int count = item.ChildCount;
			Ui.Answer(Ui.Reply(DialogResult.Yes), Ui.Reply(DialogResult.OK));
			// Markup that cannot be parsed takes a Yes and then an error message. The child count
			// is unchanged, and the tree view is no longer suspending updates.
			Ui.Call(form, "PasteSerializedXml", view, item, "<XmlViewer><a>");
			Assert.Equal(count, item.ChildCount);
			Assert.False(Ui.Field<bool>(view, "m_suspendUpdates"));
		}
	}

	[Fact]
	public void SaveNewAndCloseAskingForModifiedDocuments()
	{
		using (MainForm form = Ui.NewForm())
		{
			Ui.Click(form, "OnFileNew");
			Assert.Equal(ElementType.XmlDeclaration, Node(Ui.View(form), 0).Type);

			string path = Ui.File(Sample);
			FastTreeView view = Ui.Open(form, path);
			var document = (Document)view.Model;
			document.IsModified = true;
			File.Delete(path);
			var asked = Ui.Answer(Ui.Reply(DialogResult.OK));
			// Saving to a deleted path brings up one message, the warning that only the tree is
			// saved. Answering OK writes the file and clears the modified flag.
			Ui.Click(form, "OnFileSave");
			Assert.Single(asked);
			Assert.True(File.Exists(path));
			Assert.False(document.IsModified);

			// a modified document asks before it closes; Cancel keeps it
			document.IsModified = true;
			Ui.Answer(Ui.Reply(DialogResult.Cancel));
			Ui.Click(form, "OnFileClose");
			// Cancel keeps both trees, the new document and the opened one. Close All answered No
			// then closes both without saving.
			Assert.Equal(2, Ui.Find<FastTreeView>(form).Count());
			Ui.Answer(Ui.Reply(DialogResult.No));
			Ui.Click(form, "OnFileCloseAll");
			Assert.Empty(Ui.Find<FastTreeView>(form));

			// Exit asks too; Cancel keeps the program open
			((Document)Ui.Open(form, Ui.File(Sample)).Model).IsModified = true;
			Ui.Answer(Ui.Reply(DialogResult.Cancel));
			Ui.Click(form, "OnFileExit");
			Assert.True(form.Visible);
			Ui.Answer(Ui.Reply(DialogResult.No));
			Ui.Click(form, "OnFileExit");
			// After exiting, the form is either disposed or no longer shown.
			Assert.True(form.IsDisposed || !form.Visible);
		}
	}

	[Fact]
	public void CancellingTheSaveOnCloseKeepsTheDocument()
	{
		using (MainForm form = Ui.NewForm())
		{
			var document = (Document)Ui.Open(form, Ui.File(Sample)).Model;
			document.IsModified = true;
			// Yes to saving, then Cancel at the warning that only the tree is saved
			Ui.Answer(Ui.Reply(DialogResult.Yes), Ui.Reply(DialogResult.Cancel));
			Ui.Click(form, "OnFileClose");
			Assert.Single(Ui.Find<FastTreeView>(form));
			Ui.Answer(Ui.Reply(DialogResult.Yes), Ui.Reply(DialogResult.Cancel));
			Ui.Click(form, "OnFileExit");
			Assert.True(form.Visible);
			Assert.True(document.IsModified);
		}
	}

	[Fact]
	public void ContentPanePreviewsImagesAndSvg()
	{
		// A 3 by 2 PNG goes in as base64 text and an SVG of 40 by 20 goes in as CDATA. The width
		// or height of each preview tells which content was drawn.
		string png = System.Convert.ToBase64String(PngBytes());
		string svg = "<svg xmlns='http://www.w3.org/2000/svg' width='40' height='20'><rect width='40' height='20' fill='red'/></svg>";
		using (MainForm form = Ui.NewForm())
		{
			ImageBox box = Ui.Find<ImageBox>(form).Single();
			FastTreeView view = Ui.Open(form, Ui.File("<r><i>" + png + "</i><s><![CDATA[" + svg + "]]></s></r>"));
			Element r = Node(view, 0);
			view.SelectedNode = r.Children[0].Children[0];
			Ui.WaitFor(() => box.Image != null);
			Assert.Equal(3, box.Image.Width);

			view.SelectedNode = r.Children[1].Children[0];
			Ui.WaitFor(() => box.Image != null && box.Image.Width == 40);

			view = Ui.Open(form, Ui.File(svg, "picture.svg"));
			view.SelectedNode = Node(view, 0);
			Ui.WaitFor(() => box.Image != null && box.Image.Height == 20);
		}
	}

	static byte[] PngBytes()
	{
		using (var bitmap = new Bitmap(3, 2))
		using (var stream = new MemoryStream())
		{
			bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			return stream.ToArray();
		}
	}

	[Fact]
	public void OptionsApplyToEveryTreeAndSettingsSurviveARestart()
	{
		// This form is not in a using block because Ui.Restart hands back the form that replaces
		// it.
		MainForm form = Ui.NewForm();
		FastTreeView first = Ui.Open(form, Ui.File(Sample, "first.xml"));
		FastTreeView second = Ui.Open(form, Ui.File(Sample, "second.xml"));
		Ui.Answer(f =>
		{
			var general = Ui.Field<OptionsGeneralTemplate>(f, "generalTemplate");
			general.ShowLineNumbers = true;
			general.ShowCommentsInTree = false;
			return DialogResult.OK;
		});
		Ui.Click(form, "OnOptions");
		Assert.True(first.ShowLineNumbers && second.ShowLineNumbers);
		// With comments hidden, the comment root node (Node(first, 1)) is no longer visible.
		Assert.False(Node(first, 1).Visible);

		// Setting FindWhat adds item to the search history, which is read back after the restart.
		Ui.Field<FindOptions>(form, "findOptions").FindWhat = "item";
		Ui.Click(form, "OnViewMenuOpening");
		Ui.Click(form, "OnViewAttributes");
		Assert.Empty(Ui.Find<AttributesTemplate>(form));

		form = Ui.Restart(form);
		using (form)
		{
			Assert.True(Ui.Field<ApplicationOptions>(form, "options").ShowLineNumbers);
			Assert.Equal("item", Ui.Field<FindOptions>(form, "findOptions").SearchHistory[0]);
			Assert.Empty(Ui.Find<AttributesTemplate>(form));
			Assert.Single(Ui.Find<ContentTemplate>(form));
			// The newest recent file is second.xml, the last file opened.
			Assert.EndsWith("second.xml", Ui.Field<ApplicationOptions>(form, "options").MruFiles[0]);
		}
	}

	[Fact]
	public void OptionsKeepAFontNameTheFontListLacks()
	{
		using (MainForm form = Ui.NewForm())
		{
			var options = Ui.Field<ApplicationOptions>(form, "options");
			// The font list has no such entry, and closing the dialog with OK still keeps the
			// stored name.
			options.FontName = "No Such Font";
			Ui.Answer(Ui.Reply(DialogResult.OK));
			Ui.Click(form, "OnOptions");
			Assert.Equal("No Such Font", options.FontName);
		}
	}

	[Fact]
	public void ActivationIsRefused()
	{
		using (MainForm form = Ui.NewForm())
		{
			Assert.False(Licensing.SetLicenseKey("ANY-KEY-1234"));
			// Three windows are answered in turn: the activation dialog, where the key is typed
			// and the accept button pressed, then a message answered OK, then a window answered
			// Cancel.
			var seen = Ui.Answer(
				f => { f.Controls.OfType<TextBox>().Single().Text = "ANY-KEY-1234"; f.AcceptButton.PerformClick(); return DialogResult.None; },
				Ui.Reply(DialogResult.OK),
				Ui.Reply(DialogResult.Cancel));
			Ui.Click(form, "OnHelpActivate");
			Assert.Equal(3, seen.Count);
			// The title still says evaluation version, and IsLicensed is false.
			Assert.Equal("XmlViewer (evaluation version)", form.Text);
			Assert.False(Licensing.IsLicensed);
		}
	}
}
