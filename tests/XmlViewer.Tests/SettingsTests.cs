/*
 * Checks that ApplicationOptions and FindOptions survive a write to an XElement through SaveToXml
 * followed by LoadFromXml into a fresh instance. Also checks the recent-file list and the text
 * conversions for colours, booleans and numbers. The Convert alias picks the application's Convert
 * over System.Convert.
 */
using System;
using System.Drawing;
using System.Xml.Linq;
using MindFusion.Applications.XmlViewer;
using Xunit;
using Convert = MindFusion.Applications.XmlViewer.Convert;

/// <summary>
/// The texts that settings.xml holds, the recent-file rules and the options' round trip.
/// </summary>
public class SettingsTests
{
	[Fact]
	public void OptionsRoundTripThroughXml()
	{
		// SelectionColor is null here to check that a missing colour reads back as null.
		var options = new ApplicationOptions
		{
			WrapText = false, MaxWrapLines = 3, ShowLineNumbers = true, ShowCommentsInTree = false,
			ExpandOnLoad = true, AllowDrag = false, FontName = "DejaVu Sans", FontSize = 14,
			BackgroundColor = Color.Beige, SelectionColor = null
		};
		options.ColorScheme.CommentColor = Color.Olive;
		options.ColorScheme.CommentFontBold = true;
		options.AddMru("/a.xml");
		var element = new XElement("ApplicationOptions");
		options.SaveToXml(element);

		var loaded = new ApplicationOptions();
		loaded.LoadFromXml(element);
		Assert.False(loaded.WrapText);
		Assert.Equal(3, loaded.MaxWrapLines);
		Assert.True(loaded.ShowLineNumbers && loaded.ExpandOnLoad);
		Assert.False(loaded.ShowCommentsInTree || loaded.AllowDrag);
		Assert.Equal("DejaVu Sans", loaded.FontName);
		Assert.Equal(14, loaded.FontSize);
		Assert.Equal(Color.Beige, loaded.BackgroundColor);
		Assert.Null(loaded.SelectionColor);
		Assert.Equal(Color.Olive, loaded.ColorScheme.CommentColor);
		Assert.True(loaded.ColorScheme.CommentFontBold);
		Assert.Equal(new[] { "/a.xml" }, loaded.MruFiles);
	}

	[Fact]
	public void FindOptionsRoundTripWithTheirHistory()
	{
		var options = new FindOptions { FindWhat = "one", MatchCase = true, SearchAttributes = false };
		// Setting FindWhat a second time adds to the history, and the history lists the newest
		// entry first.
		options.FindWhat = "two";
		var element = new XElement("FindOptions");
		options.SaveToXml(element);
		var loaded = new FindOptions();
		loaded.LoadFromXml(element);
		Assert.Equal("two", loaded.FindWhat);
		Assert.True(loaded.MatchCase);
		Assert.False(loaded.SearchAttributes || loaded.MatchWholeWord);
		Assert.Equal(new[] { "two", "one" }, loaded.SearchHistory);
	}

	[Fact]
	public void RecentFilesKeepSixNewestIgnoringCase()
	{
		var options = new ApplicationOptions();
		// After eight adds the list holds f7 down to f2, and f1 and f0 have fallen off. "/F3.XML"
		// then matches "/f3.xml" ignoring case and replaces it at the front in its new spelling:
		// F3, f7, f6, f5, f4, f2.
		for (int i = 0; i < 8; i++)
			options.AddMru("/f" + i + ".xml");
		options.AddMru("/F3.XML");
		Assert.Equal(6, options.MruFiles.Length);
		Assert.Equal("/F3.XML", options.MruFiles[0]);
		Assert.Equal(1, Array.FindAll(options.MruFiles, f => f.Equals("/f3.xml", StringComparison.OrdinalIgnoreCase)).Length);
		Assert.DoesNotContain("/f1.xml", options.MruFiles);

		// removing goes by the exact text
		options.RemoveMru("/f3.xml");
		Assert.Equal(6, options.MruFiles.Length);
		options.RemoveMru("/F3.XML");
		Assert.Equal("/f7.xml", options.MruFiles[0]);
	}

	[Fact]
	public void ColourTexts()
	{
		Assert.Equal("Red", Utilities.FromColor(Color.Red));
		Assert.Equal(Color.Red, Utilities.ToColor("Red"));
		// Hex text is read as alpha first, then red, green and blue.
		Assert.Equal(Color.FromArgb(0x80, 0xFF, 0, 0), Utilities.ToColor("#80FF0000"));
		Assert.Equal("", Utilities.FromColor(null));
		// Empty text and bad hex digits both give null rather than an exception.
		Assert.Null(Utilities.ToColor(""));
		Assert.Null(Utilities.ToColor("#GGFF0000"));
	}

	[Fact]
	public void BooleanAndNumberTexts()
	{
		Assert.True(Convert.ToBoolean(Convert.FromBoolean(true)));
		Assert.False(Convert.ToBoolean(Convert.FromBoolean(false)));
		// ToBoolean accepts "True", but "yes" and "4x" are expected to throw FormatException.
		Assert.True(Convert.ToBoolean("True"));
		Assert.Throws<FormatException>(() => Convert.ToBoolean("yes"));
		Assert.Equal(-42, Convert.ToInt32(Convert.FromInt32(-42)));
		Assert.Throws<FormatException>(() => Convert.ToInt32("4x"));

		// Utilities.ToBoolean returns a nullable value, so null survives the round trip; unknown
		// text still throws.
		Assert.Equal(true, Utilities.ToBoolean(Utilities.FromBoolean(true)));
		Assert.Null(Utilities.ToBoolean(Utilities.FromBoolean(null)));
		Assert.Throws<FormatException>(() => Utilities.ToBoolean("maybe"));
	}
}
