/*
 * Models text split into runs, each carrying its own optional font and color settings.
 * FormattedText holds the runs in order and gives back their plain concatenated text.
 */
using System.Text;
using System.Collections.Generic;
using System.Drawing;

namespace MindFusion.Drawing
{
	public class FormattedText
	{
		/// <summary>
		/// Runs returns this list itself, so callers add, remove and reorder runs directly.
		/// </summary>
		private List<Run> runs;

		public FormattedText()
		{
            runs = new List<Run>();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

            // Runs are joined in list order with no separator, and a run with null Text adds
            // nothing.
            foreach (Run r in runs)
				sb.Append(r.Text);

			return sb.ToString();
		}

		public List<Run> Runs
		{
			get { return runs; }
		}
	}

	public class Run
	{
		/// <summary>
		/// Each formatting field is nullable so a run can leave a setting unset, which is distinct
		/// from an explicit false or zero.
		/// </summary>
		private string text;
		private string fontName;
		private float? fontSize;
		private bool? fontBold;
		private bool? fontItalic;
		private bool? fontUnderlined;
		private bool? fontStrikeout;
		private Color? color;

		public Run()
		{
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

        public string FontName
		{
			get { return fontName; }
			set { fontName = value; }
		}

		public float? FontSize
		{
			get { return fontSize; }
			set { fontSize = value; }
		}

        public bool? FontBold
		{
			get { return fontBold; }
			set { fontBold = value; }
		}

        public bool? FontItalic
		{
			get { return fontItalic; }
			set { fontItalic = value; }
		}

        public bool? FontUnderlined
		{
			get { return fontUnderlined; }
			set { fontUnderlined = value; }
		}

        public bool? FontStrikeout
		{
			get { return fontStrikeout; }
			set { fontStrikeout = value; }
		}

		public FontStyle FontStyle
		{
			get
			{
				// Only an explicit true sets a flag, since null and false both leave it off; a run
				// with only FontItalic = true yields Italic.
				FontStyle fontStyle = FontStyle.Regular;

                if (FontBold == true)
					fontStyle |= FontStyle.Bold;

                if (FontItalic == true)
					fontStyle |= FontStyle.Italic;

                if (FontUnderlined == true)
					fontStyle |= FontStyle.Underline;

                if (FontStrikeout == true)
					fontStyle |= FontStyle.Strikeout;

				return fontStyle;
			}
		}

        public Color? Color
		{
			get { return color; }
			set { color = value; }
		}
	}
}
