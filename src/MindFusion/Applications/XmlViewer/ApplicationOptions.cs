/*
 * Holds the viewer's settings (display flags, font, colors, a syntax color scheme and a
 * most-recently-used file list) and saves them to and loads them from an XElement. The constructor
 * sets the starting values. SaveToXml writes each setting as a child element with a fixed name,
 * and LoadFromXml reads those same names back, so the two methods must change together. Loading
 * writes the scheme values into the existing ColorScheme instance rather than creating a new one.
 * The recent-file list is private and changes only through AddMru, RemoveMru and LoadFromXml;
 * callers read it only as an array copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace MindFusion.Applications.XmlViewer
{
	public class ApplicationOptions
	{
		/// <summary>
		/// These are the values a new instance has before any LoadFromXml. ExpandOnLoad,
		/// BackgroundColor, SelectionColor and SelectionChildColor are not set here, so they start
		/// as false and null. The list must be created here because AddMru, LoadFromXml and
		/// MruFiles all use it without a null check.
		/// </summary>
		public ApplicationOptions()
		{
			mruFiles = new List<string>();
			this.WrapText = true;
			this.MaxWrapLines = 10;
			this.ShowLines = true;
			this.ShowLineNumbers = false;
			this.ColorText = true;
			// LoadFromXml writes into this instance rather than replacing it, so it must exist
			// before any load.
			this.ColorScheme = new ColorScheme(ColorScheme.Default);
			this.FontName = "Courier New";
			this.FontSize = 10;
			this.ShowAttributesInTree = true;
			this.ShowCommentsInTree = true;
			this.WarnOnSave = true;
			this.AllowDrag = true;
		}

		bool wrapText;
		int maxWrapLines;
		bool showLines;
		bool showLineNumbers;
		bool colorText;
		ColorScheme colorScheme;
		/// <summary>
		/// Null means no color has been set; a new instance starts with all three null.
		/// </summary>
		Color? backgroundColor;
		Color? selectionColor;
		Color? selectionChildColor;
		string fontName;
		int fontSize;
		bool showAttributesInTree;
		bool showCommentsInTree;
		bool expandOnLoad;
		bool warnOnSave;
		bool allowDrag;

		/// <summary>
		/// Only AddMru enforces this limit. With 6 entries, adding a seventh distinct path drops
		/// the oldest one.
		/// </summary>
		static int maxMruFiles = 6;

		/// <summary>
		/// Adds one child element per setting to the caller's element, then a nested ColorScheme
		/// element, then MruFiles. Each name here is the key LoadFromXml looks up, and each From…
		/// helper must write text its matching To… helper can read back: Convert for the top-level
		/// values, Utilities for the scheme flags. The element is not cleared first, so saving
		/// twice into it gives duplicate children, and LoadFromXml's Element lookups take the first
		/// one.
		/// </summary>
		public void SaveToXml(XElement element)
		{
			// The key is "WrapLines" even though the property is WrapText. Renaming the key stops
			// files saved earlier from loading.
			element.Add(new XElement("WrapLines", Convert.FromBoolean(this.WrapText)));
			element.Add(new XElement("MaxWrapLines", Convert.FromInt32(this.MaxWrapLines)));
			element.Add(new XElement("ShowLines", Convert.FromBoolean(this.ShowLines)));
			element.Add(new XElement("ShowLineNumbers", Convert.FromBoolean(this.ShowLineNumbers)));
			element.Add(new XElement("ShowAttributesInTree", Convert.FromBoolean(this.ShowAttributesInTree)));
			element.Add(new XElement("ShowCommentsInTree", Convert.FromBoolean(this.ShowCommentsInTree)));
			element.Add(new XElement("ExpandOnLoad", Convert.FromBoolean(this.ExpandOnLoad)));
			element.Add(new XElement("WarnOnSave", Convert.FromBoolean(this.WarnOnSave)));
			element.Add(new XElement("AllowDrag", Convert.FromBoolean(this.AllowDrag)));
			element.Add(new XElement("ColorText", Convert.FromBoolean(this.ColorText)));
			element.Add(new XElement("BackgroundColor", Utilities.FromColor(this.BackgroundColor)));
			element.Add(new XElement("SelectionColor", Utilities.FromColor(this.SelectionColor)));
			element.Add(new XElement("SelectionChildColor", Utilities.FromColor(this.SelectionChildColor)));
			element.Add(new XElement("FontName", this.FontName));
			element.Add(new XElement("FontSize", Convert.FromInt32(this.FontSize)));

			// Nesting keeps the scheme keys apart from the top-level keys. Each item gets a color,
			// a bold flag and an italic flag, all read back in LoadFromXml.
			XElement colorSchemeElem = new XElement("ColorScheme");
			colorSchemeElem.Add(new XElement("AttributeEqualColor", Utilities.FromColor(this.ColorScheme.AttributeEqualColor)));
			colorSchemeElem.Add(new XElement("AttributeEqualFontBold", Utilities.FromBoolean(this.ColorScheme.AttributeEqualFontBold)));
			colorSchemeElem.Add(new XElement("AttributeEqualFontItalic", Utilities.FromBoolean(this.ColorScheme.AttributeEqualFontItalic)));
			colorSchemeElem.Add(new XElement("AttributeNameColor", Utilities.FromColor(this.ColorScheme.AttributeNameColor)));
			colorSchemeElem.Add(new XElement("AttributeNameFontBold", Utilities.FromBoolean(this.ColorScheme.AttributeNameFontBold)));
			colorSchemeElem.Add(new XElement("AttributeNameFontItalic", Utilities.FromBoolean(this.ColorScheme.AttributeNameFontItalic)));
			colorSchemeElem.Add(new XElement("AttributeQuoteColor", Utilities.FromColor(this.ColorScheme.AttributeQuoteColor)));
			colorSchemeElem.Add(new XElement("AttributeQuoteFontBold", Utilities.FromBoolean(this.ColorScheme.AttributeQuoteFontBold)));
			colorSchemeElem.Add(new XElement("AttributeQuoteFontItalic", Utilities.FromBoolean(this.ColorScheme.AttributeQuoteFontItalic)));
			colorSchemeElem.Add(new XElement("AttributeValueColor", Utilities.FromColor(this.ColorScheme.AttributeValueColor)));
			colorSchemeElem.Add(new XElement("AttributeValueFontBold", Utilities.FromBoolean(this.ColorScheme.AttributeValueFontBold)));
			colorSchemeElem.Add(new XElement("AttributeValueFontItalic", Utilities.FromBoolean(this.ColorScheme.AttributeValueFontItalic)));
			colorSchemeElem.Add(new XElement("BraceColor", Utilities.FromColor(this.ColorScheme.BraceColor)));
			colorSchemeElem.Add(new XElement("BraceFontBold", Utilities.FromBoolean(this.ColorScheme.BraceFontBold)));
			colorSchemeElem.Add(new XElement("BraceFontItalic", Utilities.FromBoolean(this.ColorScheme.BraceFontItalic)));
			colorSchemeElem.Add(new XElement("CDataNameColor", Utilities.FromColor(this.ColorScheme.CDataNameColor)));
			colorSchemeElem.Add(new XElement("CDataNameFontBold", Utilities.FromBoolean(this.ColorScheme.CDataNameFontBold)));
			colorSchemeElem.Add(new XElement("CDataNameFontItalic", Utilities.FromBoolean(this.ColorScheme.CDataNameFontItalic)));
			colorSchemeElem.Add(new XElement("CDataValueColor", Utilities.FromColor(this.ColorScheme.CDataValueColor)));
			colorSchemeElem.Add(new XElement("CDataValueFontBold", Utilities.FromBoolean(this.ColorScheme.CDataValueFontBold)));
			colorSchemeElem.Add(new XElement("CDataValueFontItalic", Utilities.FromBoolean(this.ColorScheme.CDataValueFontItalic)));
			colorSchemeElem.Add(new XElement("CommentColor", Utilities.FromColor(this.ColorScheme.CommentColor)));
			colorSchemeElem.Add(new XElement("CommentFontBold", Utilities.FromBoolean(this.ColorScheme.CommentFontBold)));
			colorSchemeElem.Add(new XElement("CommentFontItalic", Utilities.FromBoolean(this.ColorScheme.CommentFontItalic)));
			colorSchemeElem.Add(new XElement("NameColor", Utilities.FromColor(this.ColorScheme.NameColor)));
			colorSchemeElem.Add(new XElement("NameFontBold", Utilities.FromBoolean(this.ColorScheme.NameFontBold)));
			colorSchemeElem.Add(new XElement("NameFontItalic", Utilities.FromBoolean(this.ColorScheme.NameFontItalic)));
			colorSchemeElem.Add(new XElement("ProcessingInstructionValueColor", Utilities.FromColor(this.ColorScheme.ProcessingInstructionValueColor)));
			colorSchemeElem.Add(new XElement("ProcessingInstructionValueFontBold", Utilities.FromBoolean(this.ColorScheme.ProcessingInstructionValueFontBold)));
			colorSchemeElem.Add(new XElement("ProcessingInstructionValueFontItalic", Utilities.FromBoolean(this.ColorScheme.ProcessingInstructionValueFontItalic)));
			colorSchemeElem.Add(new XElement("TextColor", Utilities.FromColor(this.ColorScheme.TextColor)));
			colorSchemeElem.Add(new XElement("TextFontBold", Utilities.FromBoolean(this.ColorScheme.TextFontBold)));
			colorSchemeElem.Add(new XElement("TextFontItalic", Utilities.FromBoolean(this.ColorScheme.TextFontItalic)));
			element.Add(colorSchemeElem);

			// The element is left out when the list is empty. LoadFromXml treats a missing
			// MruFiles element as an empty list.
			if (this.mruFiles.Count > 0)
			{
				XElement mruFilesElem = new XElement("MruFiles");
				foreach (string s in this.mruFiles)
				{
					mruFilesElem.Add(new XElement("File", s));
				}
				element.Add(mruFilesElem);
			}
		}

		/// <summary>
		/// Element(name) returns null for a missing child. So every key except AllowDrag,
		/// SelectionColor, SelectionChildColor and MruFiles throws a NullReferenceException when
		/// absent. The conversion helpers decide what happens to bad text. Settings assigned before
		/// a failing line keep their new values, so a failed load can leave a mix of old and new
		/// settings.
		/// </summary>
		public void LoadFromXml(XElement element)
		{
			this.WrapText = Convert.ToBoolean(element.Element("WrapLines").Value);
			this.MaxWrapLines = Convert.ToInt32(element.Element("MaxWrapLines").Value);
			this.ShowLines = Convert.ToBoolean(element.Element("ShowLines").Value);
			this.ShowLineNumbers = Convert.ToBoolean(element.Element("ShowLineNumbers").Value);
			this.ShowAttributesInTree = Convert.ToBoolean(element.Element("ShowAttributesInTree").Value);
			this.ShowCommentsInTree = Convert.ToBoolean(element.Element("ShowCommentsInTree").Value);
			this.ExpandOnLoad = Convert.ToBoolean(element.Element("ExpandOnLoad").Value);
			this.WarnOnSave = Convert.ToBoolean(element.Element("WarnOnSave").Value);
			// This key is optional. When it is absent the property keeps its current value, which
			// is true on a new instance.
			if (element.Element("AllowDrag") != null)
				this.AllowDrag = Convert.ToBoolean(element.Element("AllowDrag").Value);
			this.ColorText = Convert.ToBoolean(element.Element("ColorText").Value);
			this.BackgroundColor = Utilities.ToColor(element.Element("BackgroundColor").Value);

			// Files without these keys get fixed RGB fallbacks, so after any successful load both
			// selection colors are assigned.
			if (element.Element("SelectionColor") != null)
				this.SelectionColor = Utilities.ToColor(element.Element("SelectionColor").Value);
			else
				this.SelectionColor = Color.FromArgb(173, 214, 255);

			if (element.Element("SelectionChildColor") != null)
				this.SelectionChildColor = Utilities.ToColor(element.Element("SelectionChildColor").Value);
			else
				this.SelectionChildColor = Color.FromArgb(233, 244, 255);

			this.FontName = element.Element("FontName").Value;
			this.FontSize = Convert.ToInt32(element.Element("FontSize").Value);

			// The ColorScheme element is required. Its values are written into the current
			// ColorScheme object, so anyone holding that object sees the loaded values.
			XElement colorSchemeElem = element.Element("ColorScheme");
			this.ColorScheme.AttributeEqualColor = Utilities.ToColor(colorSchemeElem.Element("AttributeEqualColor").Value);
			this.ColorScheme.AttributeEqualFontBold = Utilities.ToBoolean(colorSchemeElem.Element("AttributeEqualFontBold").Value);
			this.ColorScheme.AttributeEqualFontItalic = Utilities.ToBoolean(colorSchemeElem.Element("AttributeEqualFontItalic").Value);
			this.ColorScheme.AttributeNameColor = Utilities.ToColor(colorSchemeElem.Element("AttributeNameColor").Value);
			this.ColorScheme.AttributeNameFontBold = Utilities.ToBoolean(colorSchemeElem.Element("AttributeNameFontBold").Value);
			this.ColorScheme.AttributeNameFontItalic = Utilities.ToBoolean(colorSchemeElem.Element("AttributeNameFontItalic").Value);
			this.ColorScheme.AttributeQuoteColor = Utilities.ToColor(colorSchemeElem.Element("AttributeQuoteColor").Value);
			this.ColorScheme.AttributeQuoteFontBold = Utilities.ToBoolean(colorSchemeElem.Element("AttributeQuoteFontBold").Value);
			this.ColorScheme.AttributeQuoteFontItalic = Utilities.ToBoolean(colorSchemeElem.Element("AttributeQuoteFontItalic").Value);
			this.ColorScheme.AttributeValueColor = Utilities.ToColor(colorSchemeElem.Element("AttributeValueColor").Value);
			this.ColorScheme.AttributeValueFontBold = Utilities.ToBoolean(colorSchemeElem.Element("AttributeValueFontBold").Value);
			this.ColorScheme.AttributeValueFontItalic = Utilities.ToBoolean(colorSchemeElem.Element("AttributeValueFontItalic").Value);
			this.ColorScheme.BraceColor = Utilities.ToColor(colorSchemeElem.Element("BraceColor").Value);
			this.ColorScheme.BraceFontBold = Utilities.ToBoolean(colorSchemeElem.Element("BraceFontBold").Value);
			this.ColorScheme.BraceFontItalic = Utilities.ToBoolean(colorSchemeElem.Element("BraceFontItalic").Value);
			this.ColorScheme.CDataNameColor = Utilities.ToColor(colorSchemeElem.Element("CDataNameColor").Value);
			this.ColorScheme.CDataNameFontBold = Utilities.ToBoolean(colorSchemeElem.Element("CDataNameFontBold").Value);
			this.ColorScheme.CDataNameFontItalic = Utilities.ToBoolean(colorSchemeElem.Element("CDataNameFontItalic").Value);
			this.ColorScheme.CDataValueColor = Utilities.ToColor(colorSchemeElem.Element("CDataValueColor").Value);
			this.ColorScheme.CDataValueFontBold = Utilities.ToBoolean(colorSchemeElem.Element("CDataValueFontBold").Value);
			this.ColorScheme.CDataValueFontItalic = Utilities.ToBoolean(colorSchemeElem.Element("CDataValueFontItalic").Value);
			this.ColorScheme.CommentColor = Utilities.ToColor(colorSchemeElem.Element("CommentColor").Value);
			this.ColorScheme.CommentFontBold = Utilities.ToBoolean(colorSchemeElem.Element("CommentFontBold").Value);
			this.ColorScheme.CommentFontItalic = Utilities.ToBoolean(colorSchemeElem.Element("CommentFontItalic").Value);
			this.ColorScheme.NameColor = Utilities.ToColor(colorSchemeElem.Element("NameColor").Value);
			this.ColorScheme.NameFontBold = Utilities.ToBoolean(colorSchemeElem.Element("NameFontBold").Value);
			this.ColorScheme.NameFontItalic = Utilities.ToBoolean(colorSchemeElem.Element("NameFontItalic").Value);
			this.ColorScheme.ProcessingInstructionValueColor = Utilities.ToColor(colorSchemeElem.Element("ProcessingInstructionValueColor").Value);
			this.ColorScheme.ProcessingInstructionValueFontBold = Utilities.ToBoolean(colorSchemeElem.Element("ProcessingInstructionValueFontBold").Value);
			this.ColorScheme.ProcessingInstructionValueFontItalic = Utilities.ToBoolean(colorSchemeElem.Element("ProcessingInstructionValueFontItalic").Value);
			this.ColorScheme.TextColor = Utilities.ToColor(colorSchemeElem.Element("TextColor").Value);
			this.ColorScheme.TextFontBold = Utilities.ToBoolean(colorSchemeElem.Element("TextFontBold").Value);
			this.ColorScheme.TextFontItalic = Utilities.ToBoolean(colorSchemeElem.Element("TextFontItalic").Value);

			// Clearing first makes the load replace the list rather than add to it. Entries are
			// added as they are, with no duplicate check and no cap. A file with eight File
			// elements gives eight entries until the next AddMru trims the list.
			this.mruFiles.Clear();

			XElement mruFilesElem = element.Element("MruFiles");
			if (mruFilesElem != null)
			{
				foreach (XElement elem in mruFilesElem.Elements("File"))
				{
					this.mruFiles.Add(elem.Value);
				}
			}
		}

		/// <summary>
		/// Compares with invariant culture, ignoring case, so "C:\Data\a.xml" and "c:\data\A.XML"
		/// match. This is a linear scan of the list.
		/// </summary>
		public bool ContainsMru(string value)
		{
			foreach (string s in this.mruFiles)
			{
				if (string.Equals(s, value, StringComparison.InvariantCultureIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Puts the value at the front. Example: with [B, C], adding "b" removes B and inserts "b",
		/// giving [b, C] with the new casing. With six distinct paths, a new one makes seven after
		/// the insert, and the loop then drops the last, oldest entry.
		/// </summary>
		public void AddMru(string value)
		{
			// RemoveAll uses the same comparison as ContainsMru and removes every match, so
			// duplicate entries left by LoadFromXml collapse into the one new front entry.
			if ( ContainsMru(value) )
				this.mruFiles.RemoveAll(s => string.Equals(s, value, StringComparison.InvariantCultureIgnoreCase));

			this.mruFiles.Insert(0, value);

			// This is a loop rather than a single check, so when the list is already over the
			// limit (for example after a load), one call trims it all the way back to maxMruFiles.
			while (this.mruFiles.Count > maxMruFiles)
				this.mruFiles.RemoveAt(this.mruFiles.Count - 1);
		}

		/// <summary>
		/// List.Remove uses default string equality, which is ordinal and case-sensitive, and
		/// removes only the first match. A missing value does nothing and raises no error.
		/// </summary>
		public void RemoveMru(string value)
		{
			this.mruFiles.Remove(value);
		}

		/// <summary>
		/// Only AddMru, RemoveMru and LoadFromXml change this list.
		/// </summary>
		List<string> mruFiles;

		/// <summary>
		/// ToArray builds a new array on each call. Callers cannot change the list through it, and
		/// an array read earlier does not show later changes.
		/// </summary>
		public string[] MruFiles
		{
			get
			{
				return this.mruFiles.ToArray();
			}
		}

		public bool WrapText
		{
			get
			{
				return this.wrapText;
			}
			set
			{
				this.wrapText = value;
			}
		}

		public int MaxWrapLines
		{
			get
			{
				return this.maxWrapLines;
			}
			set
			{
				this.maxWrapLines = value;
			}
		}

		public bool ShowLines
		{
			get
			{
				return this.showLines;
			}
			set
			{
				this.showLines = value;
			}
		}

		public bool ShowLineNumbers
		{
			get
			{
				return this.showLineNumbers;
			}
			set
			{
				this.showLineNumbers = value;
			}
		}

		public bool ColorText
		{
			get
			{
				return this.colorText;
			}
			set
			{
				this.colorText = value;
			}
		}

		/// <summary>
		/// LoadFromXml writes into whatever object is set here. If it is set to null before a load,
		/// the first scheme assignment throws.
		/// </summary>
		public ColorScheme ColorScheme
		{
			get
			{
				return this.colorScheme;
			}
			set
			{
				this.colorScheme = value;
			}
		}

		/// <summary>
		/// Stays null until set or loaded. SaveToXml passes it to Utilities.FromColor even when it
		/// is null.
		/// </summary>
		public Color? BackgroundColor
		{
			get
			{
				return this.backgroundColor;
			}
			set
			{
				this.backgroundColor = value;
			}
		}

		/// <summary>
		/// Null on a new instance. A successful LoadFromXml always assigns it, either from the file
		/// or from the fallback.
		/// </summary>
		public Color? SelectionColor
		{
			get { return this.selectionColor; }
			set { this.selectionColor = value; }
		}

		public Color? SelectionChildColor
		{
			get { return this.selectionChildColor; }
			set { this.selectionChildColor = value; }
		}

		public string FontName
		{
			get
			{
				return this.fontName;
			}
			set
			{
				this.fontName = value;
			}
		}

		public int FontSize
		{
			get
			{
				return this.fontSize;
			}
			set
			{
				this.fontSize = value;
			}
		}

		public bool ShowAttributesInTree
		{
			get
			{
				return this.showAttributesInTree;
			}
			set
			{
				this.showAttributesInTree = value;
			}
		}

		public bool ShowCommentsInTree
		{
			get
			{
				return this.showCommentsInTree;
			}
			set
			{
				this.showCommentsInTree = value;
			}
		}

		/// <summary>
		/// The constructor does not set this, so a new instance has false until it is set or
		/// loaded.
		/// </summary>
		public bool ExpandOnLoad
		{
			get
			{
				return this.expandOnLoad;
			}
			set
			{
				this.expandOnLoad = value;
			}
		}

		public bool WarnOnSave
		{
			get
			{
				return this.warnOnSave;
			}
			set
			{
				this.warnOnSave = value;
			}
		}

		/// <summary>
		/// The only flag LoadFromXml treats as optional, so a file without it keeps the current
		/// value.
		/// </summary>
		public bool AllowDrag
		{
			get
			{
				return this.allowDrag;
			}
			set
			{
				this.allowDrag = value;
			}
		}
	}
}
