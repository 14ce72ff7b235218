using System;
using System.Drawing;

namespace MindFusion.Applications.XmlViewer
{
	#region ColorScheme class
	
	/// <summary>
	/// Represents an XML Viewer/Editor color scheme.
	/// </summary>
	public class ColorScheme
	{
		
		/// <summary>
		/// The default color scheme.
		/// </summary>
		/// <remarks>This color scheme is similar to the one used in Visual Studio.</remarks>
		public static ColorScheme Default;
		
		/// <summary>
		/// The static constructor runs once, before Default is first read or any ColorScheme is
		/// created, so Default is never observed null through normal access. Default is a public
		/// mutable field, so any caller can replace it or change its properties, and every later
		/// read sees that change.
		/// </summary>
		static ColorScheme()
		{
			// Only nine colors are set here. TextColor, AttributeQuoteColor and every FontBold and
			// FontItalic property stay null, so the default scheme leaves text, attribute quotes
			// and all font styles unspecified.
			Default = new ColorScheme();
			Default.BraceColor = Color.Blue;
			// The name color is built from ARGB components with alpha omitted, which
			// Color.FromArgb treats as fully opaque (255); red 0xA3 = 163, green 0x15 = 21, blue
			// 0x15 = 21 gives a dark red.
			Default.NameColor = Color.FromArgb(0xA3, 0x15, 0x15);
			// Attribute names use red so they stand apart from the blue braces, equal signs and
			// attribute values set on the neighbouring lines.
			Default.AttributeNameColor = Color.Red;
			Default.AttributeValueColor=Color.Blue;
			Default.AttributeEqualColor = Color.Blue;
			// Processing instruction values and CDATA values share gray, while the CDATA name
			// takes the same blue as the braces.
			Default.ProcessingInstructionValueColor = Color.Gray;
			Default.CommentColor = Color.Green;
			Default.CDataNameColor = Color.Blue;
			Default.CDataValueColor= Color.Gray;
		}
		
		#region  Constructors

		/// <summary>
		/// Creates a new ColorScheme object.
		/// </summary>
		public ColorScheme()
		{
		}
		
		/// <summary>
		/// Creates a new ColorScheme object.
		/// </summary>
		public ColorScheme(ColorScheme prototype)
		{
			// The copy constructor reads prototype without a null check, so passing null throws
			// NullReferenceException on this first access. Every property is a nullable value
			// type, so the copy shares no state with the prototype, and later changes to either
			// one leave the other untouched. A null in the prototype stays null in the copy rather
			// than being replaced by a value from Default.
			this.BraceColor = prototype.BraceColor;
			this.BraceFontBold = prototype.BraceFontBold;
			this.BraceFontItalic = prototype.BraceFontItalic;

			// The copy runs one group at a time, color then bold then italic, in the same order as
			// the property regions below. A new property group needs a matching line here or
			// copies will silently drop it.
			this.NameColor = prototype.NameColor;
			this.NameFontBold = prototype.NameFontBold;
			this.NameFontItalic = prototype.NameFontItalic;
			
			this.TextColor = prototype.TextColor;
			this.TextFontBold = prototype.TextFontBold;
			this.TextFontItalic = prototype.TextFontItalic;
			
			this.AttributeNameColor = prototype.AttributeNameColor;
			this.AttributeNameFontBold = prototype.AttributeNameFontBold;
			this.AttributeNameFontItalic = prototype.AttributeNameFontItalic;
			
			this.AttributeValueColor = prototype.AttributeValueColor;
			this.AttributeValueFontBold = prototype.AttributeValueFontBold;
			this.AttributeValueFontItalic = prototype.AttributeValueFontItalic;
			
			this.AttributeEqualColor = prototype.AttributeEqualColor;
			this.AttributeEqualFontBold = prototype.AttributeEqualFontBold;
			this.AttributeEqualFontItalic = prototype.AttributeEqualFontItalic;
			
			this.AttributeQuoteColor = prototype.AttributeQuoteColor;
			this.AttributeQuoteFontBold = prototype.AttributeQuoteFontBold;
			this.AttributeQuoteFontItalic = prototype.AttributeQuoteFontItalic;
			
			// The processing instruction group has only a value style, with no separate name
			// style, unlike the CDATA groups that follow.
			this.ProcessingInstructionValueColor = prototype.ProcessingInstructionValueColor;
			this.ProcessingInstructionValueFontBold = prototype.ProcessingInstructionValueFontBold;
			this.ProcessingInstructionValueFontItalic= prototype.ProcessingInstructionValueFontItalic;
			
			this.CommentColor = prototype.CommentColor;
			this.CommentFontBold = prototype.CommentFontBold;
			this.CommentFontItalic = prototype.CommentFontItalic;
			
			// CDATA is split into a name part and a value part, each with its own color and font
			// flags, so both groups must be copied to keep a scheme complete.
			this.CDataNameColor = prototype.CDataNameColor;
			this.CDataNameFontBold = prototype.CDataNameFontBold;
			this.CDataNameFontItalic = prototype.CDataNameFontItalic;
			
			this.CDataValueColor = prototype.CDataValueColor;
			this.CDataValueFontBold = prototype.CDataValueFontBold;
			this.CDataValueFontItalic = prototype.CDataValueFontItalic;
		}
		
		#endregion
		
		#region Brace

		
		/// <summary>
		/// Gets or sets the brace color.
		/// </summary>
		/// <value>The brace color.</value>
		public Color? BraceColor { get; set; }


		/// <summary>
		/// Gets or sets whether the brace font is bold.
		/// </summary>
		/// <value>The brace font bold.</value>
		public bool? BraceFontBold { get; set; }

		
		/// <summary>
		/// Gets or sets whether the brace font is italic.
		/// </summary>
		/// <value>The brace font italic.</value>
		public bool? BraceFontItalic { get; set; }

		#endregion
		
		#region Name

		
		/// <summary>
		/// Gets or sets the name color.
		/// </summary>
		/// <value>The name color.</value>
		public Color? NameColor { get; set; }
		
		
		/// <summary>
		/// Gets or sets whether the name font is bold.
		/// </summary>
		/// <value>The name font bold.</value>
		public bool? NameFontBold { get; set; }


		/// <summary>
		/// Gets or sets whether the name font is italic.
		/// </summary>
		/// <value>The name font italic.</value>
		public bool? NameFontItalic { get; set; }

		#endregion
		
		#region Text

		
		/// <summary>
		/// Gets or sets the text color.
		/// </summary>
		/// <value>The text color</value>
		public Color? TextColor { get; set; }


		/// <summary>
		/// Gets or sets whether the text font is bold.
		/// </summary>
		/// <value>The text font bold.</value>
		public bool? TextFontBold { get; set; }
		/// <summary>
		/// Gets or sets whether the text font is italic.
		/// </summary>
		/// <value>The text font italic.</value>
		public bool? TextFontItalic { get; set; }

		#endregion

		#region Attribute Name

		
		/// <summary>
		/// Gets or sets the color of the attribute name.
		/// </summary>
		/// <value>The color of the attribute name.</value>
		public Color? AttributeNameColor { get; set; }


		/// <summary>
		/// Gets or sets whether the attribute name font is bold.
		/// </summary>
		/// <value>The attribute name font bold.</value>
		public bool? AttributeNameFontBold { get; set; }


		/// <summary>
		/// Gets or sets whether the attribute name font is italic.
		/// </summary>
		/// <value>The attribute name font italic.</value>
		public bool? AttributeNameFontItalic { get; set; }

		#endregion

		#region Attribute Value

		
		/// <summary>
		/// Gets or sets the attribute value color.
		/// </summary>
		/// <value>The color of the attribute value.</value>
		public Color? AttributeValueColor { get; set; }


		/// <summary>
		/// Gets or sets whether the attribute value font is bold.
		/// </summary>
		/// <value>The attribute value font bold.</value>
		public bool? AttributeValueFontBold { get; set; }


		/// <summary>
		/// Gets or sets whether the attribute value font is italic.
		/// </summary>
		/// <value>The attribute value font italic.</value>
		public bool? AttributeValueFontItalic { get; set; }

		#endregion

		#region Attribute Equal

		
		/// <summary>
		/// Gets or sets the color of the attribute equal sign.
		/// </summary>
		/// <value>The color of the attribute equal.</value>
		public Color? AttributeEqualColor { get; set; }


		/// <summary>
		/// Gets or sets whether the attribute equal font is bold.
		/// </summary>
		/// <value>The attribute equal font bold.</value>
		public bool? AttributeEqualFontBold { get; set; }
		/// <summary>
		/// Gets or sets whether the attribute equal font is italic.
		/// </summary>
		/// <value>The attribute equal font italic.</value>
		public bool? AttributeEqualFontItalic { get; set; }

		#endregion
		
		#region Attribute Quote

		
		/// <summary>
		/// Gets or sets the attribute quote color.
		/// </summary>
		/// <value>The color of the attribute quote.</value>
		public Color? AttributeQuoteColor { get; set; }


		/// <summary>
		/// Gets or sets whether the attribute quote font is bold.
		/// </summary>
		/// <value>The attribute quote font bold.</value>
		public bool? AttributeQuoteFontBold { get; set; }


		/// <summary>
		/// Gets or sets whether the attribute quote font is italic.
		/// </summary>
		/// <value>The attribute quote font italic.</value>
		public bool? AttributeQuoteFontItalic { get; set; }

		#endregion
		
		#region Processing Instruction Value

		
		/// <summary>
		/// Gets or sets the color of Processing Instruction value.
		/// </summary>
		/// <value>The color of the processing instruction value.</value>
		public Color? ProcessingInstructionValueColor  { get; set; }


		/// <summary>
		/// Gets or sets whether the processing instruction value font is bold.
		/// </summary>
		/// <value>The processing instruction value font bold.</value>
		public bool? ProcessingInstructionValueFontBold { get; set; }
		/// <summary>
		/// Gets or sets whether the processing instruction value font is italic.
		/// </summary>
		/// <value>The processing instruction value font italic.</value>
		public bool? ProcessingInstructionValueFontItalic { get; set; }

		#endregion
		
		#region Comment

		
		/// <summary>
		/// Gets or sets the color of the comment.
		/// </summary>
		/// <value>The color of the comment.</value>
		public Color? CommentColor { get; set; }


		/// <summary>
		/// Gets or sets whether the comment font is bold.
		/// </summary>
		/// <value>The comment font bold.</value>
		public bool? CommentFontBold { get; set; }


		/// <summary>
		/// Gets or sets whether the comment font is italic.
		/// </summary>
		/// <value>The comment font italic.</value>
		public bool? CommentFontItalic { get; set; }

		#endregion
		
		#region CData Name

		
		/// <summary>
		/// Gets or sets the color of the C data name.
		/// </summary>
		/// <value>The color of the CData name.</value>
		public Color? CDataNameColor { get; set; }


		/// <summary>
		/// Gets or sets whether the C data name font is bold.
		/// </summary>
		/// <value>The CData name font bold.</value>
		public bool? CDataNameFontBold { get; set; }


		/// <summary>
		/// Gets or sets whether the C data name font is italic.
		/// </summary>
		/// <value>The CData name font italic.</value>
		public bool? CDataNameFontItalic { get; set; }

		#endregion
		
		#region CData Value

		
		/// <summary>
		/// Gets or sets the color of the C data value.
		/// </summary>
		/// <value>The color of the CData value.</value>
		public Color? CDataValueColor { get; set; }

		
		/// <summary>
		/// Gets or sets whether the C data value font is bold
		/// </summary>
		/// <value>The CData value font bold.</value>
		public bool? CDataValueFontBold { get; set; }


		/// <summary>
		/// Gets or sets whether the C data value font is italic.
		/// </summary>
		/// <value>The CData value font italic.</value>
		public bool? CDataValueFontItalic { get; set; }
		
		#endregion
	}
	
	#endregion
}
