/*
 * Tests for loading XML text into a Document tree of Element nodes through DocumentLoader, and for
 * what the tree then reports: node kinds, attributes, positions, change notifications, the
 * IsModified flag and the walk order of navigation. Load is also used by TreeViewTests to build
 * the models it displays. Listener turns each notification into a "type index" string, so a test
 * can compare the whole sequence of notifications at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Descriptors;
using MindFusion.Applications.XmlViewer;
using MindFusion.WinForms.Controls;
using Xunit;

/// <summary>
/// The tree model: loading, change notifications, IsModified and the order of navigation.
/// </summary>
public class ModelTests
{
	const string Sample = "<?xml version='1.0'?>\n<!DOCTYPE r>\n<?pi data?>\n<!--c-->\n<r a='1' x:b='2' xmlns:x='u'>\n<e>text</e><![CDATA[<raw>]]><f/></r>";

	/// <summary>
	/// Wraps the text in a UTF-8 stream and loads it with no cancellation and no progress callback;
	/// expand is passed straight to the loader.
	/// </summary>
	public static Document Load(string xml, bool expand = true)
	{
		return DocumentLoader.Load(new MemoryStream(Encoding.UTF8.GetBytes(xml)), expand, CancellationToken.None, null);
	}

	/// <summary>
	/// Throws InvalidCastException if the child at that index is not an Element.
	/// </summary>
	static Element Child(ITreeNode node, int index)
	{
		return (Element)node.Children[index];
	}

	[Fact]
	public void LoadBuildsEveryNodeKind()
	{
		Document doc = Load(Sample);
		Assert.Equal(new[] { ElementType.XmlDeclaration, ElementType.DocumentType, ElementType.ProcessingInstruction, ElementType.Comment, ElementType.Element },
			doc.Children.Cast<Element>().Select(e => e.Type).ToArray());
		Element root = Child(doc, 4);
		// Attributes keep their source order, and the namespace declaration is listed as an
		// attribute like any other.
		Assert.Equal(new[] { "a", "x:b", "xmlns:x" }, root.Attributes.Select(a => a.FullName));
		// The newline after the root's start tag is expected to add no child node, so the root has
		// exactly three children.
		Assert.Equal(new[] { ElementType.Element, ElementType.CData, ElementType.Element },
			root.Children.Cast<Element>().Select(e => e.Type).ToArray());
		// The text inside e is e's first child node, not e's own Value.
		Assert.Equal("text", Child(Child(root, 0), 0).Value);
		Assert.Equal("<raw>", Child(root, 1).Value);
		Assert.Equal("pi", Child(doc, 2).Name);
		Assert.Equal(5, root.LineNumber);
		Assert.Equal(1, root.Depth);
		// indices match positions, and an expanded load expands every element with children
		Assert.Equal(new[] { 0, 1, 2 }, root.Children.Select(n => n.Index));
		Assert.True(root.IsExpanded);
		Assert.False(doc.IsModified);
	}

	[Fact]
	public void MalformedXmlThrowsAndCancelledLoadStops()
	{
		Assert.Throws<XmlException>(() => Load("<r><a></r>"));
		var source = new CancellationTokenSource();
		source.Cancel();
		Assert.Throws<OperationCanceledException>(() =>
			DocumentLoader.Load(new MemoryStream(Encoding.UTF8.GetBytes(Sample)), false, source.Token, null));
	}

	[Fact]
	public void ProgressIsReportedInPercent()
	{
		var reported = new List<int>();
		DocumentLoader.Load(new MemoryStream(Encoding.UTF8.GetBytes(Sample)), false, CancellationToken.None, p => reported.Add(p));
		Assert.NotEmpty(reported);
		Assert.All(reported, p => Assert.InRange(p, 0, 100));
	}

	class Listener : IModelChangeListener
	{
		public List<string> Calls = new List<string>();

		public void NotifyChanged(ITreeNode node, NodeChangeType type, int index)
		{
			Calls.Add(type + " " + index);
		}
	}

	[Fact]
	public void ChangesAreNotifiedAndMarkTheDocumentModified()
	{
		// With expand false the root starts collapsed, so setting IsExpanded below produces a real
		// change.
		Document doc = Load("<r><a/><b/></r>", false);
		var listener = new Listener();
		doc.ChangeListener = listener;
		int modified = 0;
		doc.Modified += (s, e) => modified++;
		Element root = Child(doc, 0);

		root.IsExpanded = true;
		Assert.False(doc.IsModified);
		root.Children.Add(new Element(ElementType.Text));
		root.Children.RemoveAt(0);
		// The new Text node is appended after a and b, so it is reported at index 2; RemoveAt(0)
		// reports index 0.
		Assert.Equal(new[] { "Expanded 0", "Added 2", "Deleted 0" }, listener.Calls);
		Assert.True(doc.IsModified);
		// Two edits raise Modified only once.
		Assert.Equal(1, modified);

		// suspended notifications neither reach the listener nor mark the document
		doc.IsModified = false;
		// IsModified is cleared first so that the check below can show the suspended removal did
		// not set it again.
		doc.SuspendNotifications = true;
		root.Children.RemoveAt(0);
		Assert.Equal(3, listener.Calls.Count);
		Assert.False(doc.IsModified);
	}

	[Fact]
	public void NewDocumentHoldsOnlyTheDeclarationAndIsNotModified()
	{
		var listener = new Listener();
		Document doc = Document.CreateNew(listener);
		Element decl = Child(doc, 0);
		Assert.Equal(ElementType.XmlDeclaration, decl.Type);
		Assert.Equal("1.0", decl.Attributes["version"].Value);
		Assert.False(doc.IsModified);
		// the listener hears the changes made after the document was set up
		Assert.Empty(listener.Calls);
		doc.Children.Add(new Element(ElementType.Comment));
		// The declaration already sits at index 0, so the added comment is reported at index 1.
		Assert.Equal(new[] { "Added 1" }, listener.Calls);
		// decl already belongs to doc, and adding it to a second document's children is expected
		// to throw.
		Assert.Throws<InvalidOperationException>(() => Document.CreateNew(null).Children.Add(decl));
	}

	[Fact]
	public void NavigationFollowsDocumentOrder()
	{
		Document doc = Load("<r><a><a1/><a2/></a><b/></r>", false);
		var order = new List<string>();
		// GetNextNode walks depth first through every node, even though nothing is expanded in
		// this load.
		for (ITreeNode n = doc.Children[0]; n != null; n = n.GetNextNode())
			order.Add(((Element)n).Name);
		Assert.Equal(new[] { "r", "a", "a1", "a2", "b" }, order);
		// The node before b is a2, the last descendant of a, not a itself.
		Assert.Equal("a2", ((Element)doc.Children[0].Children[1].GetPreviousNode()).Name);

		// visible navigation enters only expanded nodes and skips hidden ones
		Element r = Child(doc, 0), a = Child(r, 0), b = Child(r, 1);
		r.IsExpanded = true;
		// a is still collapsed, so the visible walk skips a1 and a2.
		Assert.Same(b, a.GetNextVisibleNode());
		a.IsExpanded = true;
		Child(a, 0).Visible = false;
		Assert.Same(a.Children[1], a.GetNextVisibleNode());
		Assert.Same(a.Children[1], b.GetPreviousVisibleNode());
		// b has no children, so the last visible row under r is b itself.
		Assert.Same(b, r.GetLastVisibleChildOrSelf());
		Assert.True(a.Children[1].IsChildOf(r));
		// A grandchild counts as a child, but a node is not a child of itself.
		Assert.False(r.IsChildOf(r));

		var sorted = new List<ITreeNode> { b, a.Children[1], r, a };
		sorted.Sort(TreeNodeComparer.Instance);
		Assert.Equal(new ITreeNode[] { r, a, a.Children[1], b }, sorted);
	}

	[Fact]
	public void ForEachStopsWhenTheDelegateSaysSo()
	{
		Document doc = Load("<r><a/><b/><c/></r>");
		var seen = new List<string>();
		// The walk starts at the document itself, whose Name is null. Returning false at b stops
		// it before c, and ForEach then returns false.
		bool done = doc.ForEach(e => { seen.Add(e.Name); return e.Name != "b"; });
		Assert.False(done);
		Assert.Equal(new[] { null, "r", "a", "b" }, seen);
	}
}
