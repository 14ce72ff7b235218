/*
 * Runs searches against one fixed document through DocumentExplorer.FindNext and FindPrevious,
 * changing one option at a time. The tests check which node each search lands on and how a search
 * wraps past either end of the document. They also check that FindForm hides on a user close and
 * lets an exit close it, and that FindOptions keeps its search history newest first.
 */
using System.Windows.Forms;
using MindFusion.Applications.XmlViewer;
using Xunit;

/// <summary>
/// Find: DocumentExplorer with FindOptions, as MainForm searches.
/// </summary>
public class FindTests
{
	/// <summary>
	/// In document order the nodes are root, Item with attribute id Alpha, its text beta gamma,
	/// item, its text alphabet, and other with attribute note. Describe names them Item@0, item@1
	/// and other@2.
	/// </summary>
	static readonly Document Doc = ModelTests.Load("<root><Item id='Alpha'>beta gamma</Item><item>alphabet</item><other note='x'/></root>");

	static Element Find(string what, bool next = true, bool matchCase = false, bool wholeWord = false,
		bool names = true, bool values = true, bool attributes = true, Element from = null)
	{
		var options = new FindOptions
		{
			FindWhat = what, MatchCase = matchCase, MatchWholeWord = wholeWord,
			SearchElementNames = names, SearchElementValues = values, SearchAttributes = attributes
		};
		return next ? DocumentExplorer.FindNext(Doc, from, options) : DocumentExplorer.FindPrevious(Doc, from, options);
	}

	static string Describe(Element e)
	{
		// A hit is written as type, name (or value when it has no name) and index, for example
		// Text:alphabet@0.
		return e == null ? null : e.Type + ":" + (e.Name ?? e.Value) + "@" + e.Index;
	}

	[Fact]
	public void FindHonoursEveryOption()
	{
		Assert.Equal("Element:Item@0", Describe(Find("item")));
		Assert.Equal("Element:item@1", Describe(Find("item", matchCase: true)));
		// Names and attributes are searched here. No element name holds alpha, so the hit comes
		// from the attribute value Alpha and is reported as its element, Item.
		Assert.Equal("Element:Item@0", Describe(Find("alpha", values: false)));
		Assert.Equal("Text:alphabet@0", Describe(Find("alpha", attributes: false)));
		// Only attribute names are searched, and note belongs to other.
		Assert.Equal("Element:other@2", Describe(Find("note", names: false, values: false)));
		Assert.Null(Find("gamma", values: false));
		Assert.Null(Find("", attributes: true));
	}

	[Fact]
	public void WholeWordMatchesOnlyBoundedWords()
	{
		Assert.Equal("Text:beta gamma@0", Describe(Find("gamma", wholeWord: true)));
		Assert.Equal("Element:Item@0", Describe(Find("alpha", wholeWord: true)));
		// Alpha matches only when case is ignored; with matchCase on, no whole word alpha is left.
		Assert.Null(Find("alpha", wholeWord: true, matchCase: true));
		Assert.Null(Find("bet", wholeWord: true));
		// The text et gam sits inside beta gamma, but neither of its ends falls on a word
		// boundary.
		Assert.Null(Find("et gam", wholeWord: true));
	}

	[Fact]
	public void FindWrapsAroundInBothDirections()
	{
		Element other = Find("other");
		Assert.Equal("Element:other@2", Describe(other));
		Element root = Find("root", from: other);
		Assert.Equal("Element:root@0", Describe(root));
		Assert.Same(other, Find("other", next: false, from: root));
		// Searching back from the text alphabet reaches item@1 before Item@0.
		Assert.Equal("Element:item@1", Describe(Find("item", next: false, from: Find("alphabet", names: false))));
		// the selected node is found again when it is the only match, and nothing else is
		Assert.Same(other, Find("other", from: other));
		Assert.Null(Find("nothing", next: false, from: other));
	}

	[Fact]
	public void FindFormHidesOnTheUsersCloseAndLetsAnExitThrough()
	{
		using (var form = new FindForm())
		{
			form.Show();
			var byUser = new FormClosingEventArgs(CloseReason.UserClosing, false);
			Ui.Call(form, "OnClosing", byUser);
			Assert.True(byUser.Cancel);
			Assert.False(form.Visible);
			var byExit = new FormClosingEventArgs(CloseReason.ApplicationExitCall, false);
			Ui.Call(form, "OnClosing", byExit);
			Assert.False(byExit.Cancel);
		}
	}

	[Fact]
	public void SearchHistoryKeepsTenNewestWithoutRepeats()
	{
		var options = new FindOptions();
		for (int i = 0; i < 12; i++)
			options.FindWhat = "s" + i;
		// Twelve entries leave s11 down to s2 in the history. Entering s5 again moves it to the
		// front instead of adding it twice, so ten entries remain and s1 and s0 are gone.
		options.FindWhat = "s5";
		Assert.Equal(10, options.SearchHistory.Count);
		Assert.Equal(new[] { "s5", "s11", "s10" }, options.SearchHistory.GetRange(0, 3));
		Assert.DoesNotContain("s1", options.SearchHistory);
	}
}
