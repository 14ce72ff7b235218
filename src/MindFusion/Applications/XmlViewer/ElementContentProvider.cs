/*
 * Turns an XML tree node into a FormattedText that reads like a one-line markup tag, then measures
 * and draws that text inside a FastTreeView. CreateContent builds the content from the node and
 * the ApplicationOptions given at construction. The tree view hands the returned object back to
 * MeasureContent and DrawContent, which cast it to FormattedText again. With ColorText off, every
 * piece goes into one StringBuilder and ends up as a single run; with it on, each piece becomes
 * its own run styled from the ColorScheme. Both branches keep the same order: opening, attributes,
 * separator space, value, closing.
 */
using System;
using System.Drawing;
using System.Text;
using MindFusion.Drawing;
using MindFusion.WinForms.Controls;

namespace MindFusion.Applications.XmlViewer
{
	/// <summary>
	/// The only instance state is the options object, so one provider can serve every node of a
	/// view.
	/// </summary>
	public class ElementContentProvider : IModelContentProvider
	{
		/// <summary>
		/// Uses a new ApplicationOptions, so nodes follow that object's defaults and not any
		/// options held elsewhere.
		/// </summary>
		public ElementContentProvider()
			: this(new ApplicationOptions())
		{
		}

		public ElementContentProvider(ApplicationOptions options)
		{
			// Each CreateContent call reads ColorText, ShowAttributesInTree and ColorScheme from
			// this object at that moment.
			m_options = options;
		}

		public object CreateContent(ITreeNode node)
		{
			// Callers must pass an Element: the as cast gives null for anything else, and the
			// switches below read element without a check.
			Element element = node as Element;
			ColorScheme colorScheme = m_options.ColorScheme;

			// prepare textual data to be displayed in the node
			FormattedText text = new FormattedText();

			// Plain path example: a childless element with prefix ns, name item and attribute id
			// with value 7 gives "<" then "ns:item", then " id='7'", then the separator " ", then
			// "/>", so "<ns:item id='7' />".
			if (!m_options.ColorText)
			{
				StringBuilder sb = new StringBuilder();
				switch (element.Type)
				{
					case ElementType.ProcessingInstruction:
					case ElementType.XmlDeclaration:
						// Instructions open with "< " and close with " >", so a processing
						// instruction named p with value v reads "< p v >".
						sb.Append("< ");
						sb.Append(element.Name);
						break;
					case ElementType.CData:
						sb.Append("<... [CDATA] ...");
						break;
					case ElementType.Element:
						sb.Append("<");
						if (!string.IsNullOrEmpty(element.NamespacePrefix))
						{
							sb.Append(element.NamespacePrefix);
							sb.Append(":");
						}
						sb.Append(element.Name);
						break;
					case ElementType.Comment:
						sb.Append("<!--");
						break;
				}

				if (m_options.ShowAttributesInTree)
				{
					// An attribute with a null Value shows only its name, but an empty string
					// still prints as ='' because only null is tested.
					if (element.AttributeCount > 0)
					{
						foreach (Attribute attr in element.Attributes)
						{
							sb.Append(" ");
							if (!string.IsNullOrEmpty(attr.NamespacePrefix))
							{
								sb.Append(attr.NamespacePrefix);
								sb.Append(":");
							}
							sb.Append(attr.Name);
							if (attr.Value != null)
							{
								sb.Append("='");
								sb.Append(attr.Value);
								sb.Append("'");
							}
						}
					}
				}

				// && binds tighter than ||, so this means a childless Element, or a processing
				// instruction with a non-empty value; the space goes before "/>" or before that
				// value.
				if (element.ChildCount == 0 && element.Type == ElementType.Element ||
					element.Type == ElementType.ProcessingInstruction && !string.IsNullOrEmpty(element.Value))
				{
					sb.Append(" ");
				}

				switch (element.Type)
				{
					case ElementType.Comment:
					case ElementType.ProcessingInstruction:
						if (!string.IsNullOrEmpty(element.Value))
							sb.Append(element.Value);
						break;
					case ElementType.CData:
						// CData and Text values are appended without a null test, and
						// StringBuilder.Append ignores a null string.
						sb.Append(element.Value);
						break;
					case ElementType.Text:
						sb.Append(element.Value);
						break;
				}

				switch (element.Type)
				{
					case ElementType.ProcessingInstruction:
					case ElementType.XmlDeclaration:
						sb.Append(" >");
						break;
					case ElementType.CData:
						sb.Append("[CDATA] >");
						break;
					case ElementType.Element:
						// An element with children ends with ">" as an open tag, because its
						// children show as separate nodes beneath it; a childless one closes
						// itself with "/>".
						if (element.ChildCount > 0)
							sb.Append(">");
						else
							sb.Append("/>");
						break;
					case ElementType.Comment:
						sb.Append("-->");
						break;
				}

				// The whole plain label becomes one run that has no color or font flags set.
				text.Runs.Add(new Run()
				{
					Text = sb.ToString()
				});
			}
			else
			{
				// Colored path: each piece is its own run with the matching scheme entry. Unlike
				// the plain path, DocumentType has cases here, an instruction opens with "<"
				// instead of "< ", and a prefixed element shows FullName instead of prefix plus
				// Name.
				switch (element.Type)
				{
					case ElementType.ProcessingInstruction:
					case ElementType.XmlDeclaration:
						text.Runs.Add(new Run()
						{
							Text = "<",
							Color = colorScheme.BraceColor,
							FontBold = colorScheme.BraceFontBold,
							FontItalic = colorScheme.BraceFontItalic
						});

						text.Runs.Add(new Run()
						{
							Text = element.Name,
							Color = colorScheme.NameColor,
							FontBold = colorScheme.NameFontBold,
							FontItalic = colorScheme.NameFontItalic
						});
						break;
					// Example: name html and value SYSTEM 'a.dtd' give "<!DOCTYPE", " html", " ",
					// the value, then " >", so "<!DOCTYPE html SYSTEM 'a.dtd' >".
					case ElementType.DocumentType:
						text.Runs.Add(new Run()
						{
							Text = "<!DOCTYPE",
							Color = colorScheme.BraceColor,
							FontBold = colorScheme.BraceFontBold,
							FontItalic = colorScheme.BraceFontItalic
						});

						text.Runs.Add(new Run()
						{
							Text = string.Format(" {0}", element.Name),
							Color = colorScheme.NameColor,
							FontBold = colorScheme.NameFontBold,
							FontItalic = colorScheme.NameFontItalic
						});

						text.Runs.Add(new Run()
						{
							Text = " ",
							Color = colorScheme.BraceColor,
							FontBold = colorScheme.BraceFontBold,
							FontItalic = colorScheme.BraceFontItalic
						});
						break;
					case ElementType.CData:
						text.Runs.Add(new Run()
						{
							Text = "<...",
							Color = colorScheme.BraceColor,
							FontBold = colorScheme.BraceFontBold,
							FontItalic = colorScheme.BraceFontItalic
						});

						text.Runs.Add(new Run()
						{
							Text = " [CDATA] ",
							Color = colorScheme.CDataNameColor,
							FontBold = colorScheme.CDataNameFontBold,
							FontItalic = colorScheme.CDataNameFontItalic
						});

						text.Runs.Add(new Run()
						{
							Text = "...",
							Color = colorScheme.BraceColor,
							FontBold = colorScheme.BraceFontBold,
							FontItalic = colorScheme.BraceFontItalic
						});
						break;
					case ElementType.Element:
						text.Runs.Add(new Run()
						{
							Text = "<",
							Color = colorScheme.BraceColor,
							FontBold = colorScheme.BraceFontBold,
							FontItalic = colorScheme.BraceFontItalic
						});

						// FullName is used only when a prefix exists; otherwise the bare Name is
						// shown.
						if (!string.IsNullOrEmpty(element.NamespacePrefix))
						{
							text.Runs.Add(new Run()
							{
								Text = element.FullName,
								Color = colorScheme.NameColor,
								FontBold = colorScheme.NameFontBold,
								FontItalic = colorScheme.NameFontItalic
							});
						}
						else
						{
							text.Runs.Add(new Run()
							{
								Text = element.Name,
								Color = colorScheme.NameColor,
								FontBold = colorScheme.NameFontBold,
								FontItalic = colorScheme.NameFontItalic
							});
						}
						break;
					case ElementType.Comment:
						text.Runs.Add(new Run()
						{
							Text = "<!--",
							Color = colorScheme.CommentColor,
							FontBold = colorScheme.CommentFontBold,
							FontItalic = colorScheme.CommentFontItalic
						});
						break;
				}

				if (m_options.ShowAttributesInTree)
				{
					if (element.AttributeCount > 0)
					{
						foreach (Attribute attr in element.Attributes)
						{
							// The separator run has no style set, so only the name and value runs
							// below carry attribute colors.
							text.Runs.Add(new Run()
							{
								Text = " "
							});

							if (!string.IsNullOrEmpty(attr.NamespacePrefix))
							{
								text.Runs.Add(new Run()
								{
									Text = attr.FullName,
									Color = colorScheme.AttributeNameColor,
									FontBold = colorScheme.AttributeNameFontBold,
									FontItalic = colorScheme.AttributeNameFontItalic
								});
							}
							else
							{
								text.Runs.Add(new Run()
								{
									Text = attr.Name,
									Color = colorScheme.AttributeNameColor,
									FontBold = colorScheme.AttributeNameFontBold,
									FontItalic = colorScheme.AttributeNameFontItalic
								});
							}

							// The value takes four runs (equals sign, quote, value, quote), each
							// with its own scheme entry, so quotes and the equals sign can be
							// styled apart from the value text.
							if (attr.Value != null)
							{
								text.Runs.Add(new Run()
								{
									Text = "=",
									Color = colorScheme.AttributeEqualColor,
									FontBold = colorScheme.AttributeEqualFontBold,
									FontItalic = colorScheme.AttributeEqualFontItalic
								});
								text.Runs.Add(new Run()
								{
									Text = "'",
									Color = colorScheme.AttributeQuoteColor,
									FontBold = colorScheme.AttributeQuoteFontBold,
									FontItalic = colorScheme.AttributeQuoteFontItalic
								});
								text.Runs.Add(new Run()
								{
									Text = attr.Value,
									Color = colorScheme.AttributeValueColor,
									FontBold = colorScheme.AttributeValueFontBold,
									FontItalic = colorScheme.AttributeValueFontItalic
								});
								text.Runs.Add(new Run()
								{
									Text = "'",
									Color = colorScheme.AttributeQuoteColor,
									FontBold = colorScheme.AttributeQuoteFontBold,
									FontItalic = colorScheme.AttributeQuoteFontItalic
								});
							}
						}
					}
				}

				// Same condition as in the plain branch; when changing one, change both so the two
				// modes stay in step.
				if (element.ChildCount == 0 && element.Type == ElementType.Element ||
					element.Type == ElementType.ProcessingInstruction && !string.IsNullOrEmpty(element.Value))
				{
					text.Runs.Add(new Run()
					{
						Text = " "
					});
				}

				switch (element.Type)
				{
					// Unlike an instruction, a DocumentType value is added with no emptiness test
					// and is styled as ordinary text.
					case ElementType.DocumentType:
						text.Runs.Add(new Run()
						{
							Text = element.Value,
							Color = colorScheme.TextColor,
							FontBold = colorScheme.TextFontBold,
							FontItalic = colorScheme.TextFontItalic
						});
						break;
					case ElementType.ProcessingInstruction:
						if (!string.IsNullOrEmpty(element.Value))
						{
							text.Runs.Add(new Run()
							{
								Text = element.Value,
								Color = colorScheme.ProcessingInstructionValueColor,
								FontBold = colorScheme.ProcessingInstructionValueFontBold,
								FontItalic = colorScheme.ProcessingInstructionValueFontItalic
							});
						}
						break;
					case ElementType.Comment:
						text.Runs.Add(new Run()
						{
							Text = element.Value,
							Color = colorScheme.CommentColor,
							FontBold = colorScheme.CommentFontBold,
							FontItalic = colorScheme.CommentFontItalic
						});
						break;
					case ElementType.CData:
						text.Runs.Add(new Run()
						{
							Text = element.Value,
							Color = colorScheme.CDataValueColor,
							FontBold = colorScheme.CDataValueFontBold,
							FontItalic = colorScheme.CDataValueFontItalic
						});
						break;
					case ElementType.Text:
						text.Runs.Add(new Run()
						{
							Text = element.Value,
							Color = colorScheme.TextColor,
							FontBold = colorScheme.TextFontBold,
							FontItalic = colorScheme.TextFontItalic
						});
						break;
				}

				switch (element.Type)
				{
					case ElementType.ProcessingInstruction:
					case ElementType.XmlDeclaration:
						// An instruction closes with ">" here, while the plain branch uses " >".
						text.Runs.Add(new Run()
						{
							Text = ">",
							Color = colorScheme.BraceColor,
							FontBold = colorScheme.BraceFontBold,
							FontItalic = colorScheme.BraceFontItalic
						});
						break;
					case ElementType.DocumentType:
						text.Runs.Add(new Run()
						{
							Text = " >",
							Color = colorScheme.BraceColor,
							FontBold = colorScheme.BraceFontBold,
							FontItalic = colorScheme.BraceFontItalic
						});
						break;
					case ElementType.CData:
						text.Runs.Add(new Run()
						{
							Text = "[CDATA] >",
							Color = colorScheme.BraceColor,
							FontBold = colorScheme.BraceFontBold,
							FontItalic = colorScheme.BraceFontItalic
						});
						break;
					case ElementType.Element:
						if (element.ChildCount > 0)
						{
							text.Runs.Add(new Run()
							{
								Text = ">",
								Color = colorScheme.BraceColor,
								FontBold = colorScheme.BraceFontBold,
								FontItalic = colorScheme.BraceFontItalic
							});
						}
						else
						{
							// <Element />
							text.Runs.Add(new Run()
							{
								Text = "/>",
								Color = colorScheme.BraceColor,
								FontBold = colorScheme.BraceFontBold,
								FontItalic = colorScheme.BraceFontItalic
							});
						}
						break;
					case ElementType.Comment:
						text.Runs.Add(new Run()
						{
							Text = "-->",
							Color = colorScheme.CommentColor,
							FontBold = colorScheme.CommentFontBold,
							FontItalic = colorScheme.CommentFontItalic
						});
						break;
				}
			}

			return text;
		}

		/// <summary>
		/// content must be the FormattedText from CreateContent; its size uses the view's font,
		/// wrap setting and MaxWrapLines, limited to maxWidth.
		/// </summary>
		public Size MeasureContent(FastTreeView view, DeviceContext context, object content, int maxWidth)
		{
			return context.MeasureFormattedText(content as FormattedText, view.Font.Name, view.Font.Size,
				view.Font.Style, maxWidth, view.WrapText, view.MaxWrapLines);
		}

		public void DrawContent(FastTreeView view, DeviceContext context, object content, Rectangle bounds)
		{
			bool textFits = context.DrawFormattedText(content as FormattedText, view.Font.Name, view.Font.Size,
				view.Font.Style, view.ForeColor, bounds, HorizontalAlignment.Left, VerticalAlignment.Top,
				view.WrapText, view.MaxWrapLines, bounds);

			// DrawFormattedText reports whether all the text fit; if not, a marker bitmap shows
			// that text was cut off.
			if (!textFits)
			{
				Bitmap more = Descriptors.Resources2.Extra;
				// Example: Right 300, Top 100, MaxWrapLines 3, LineHeight 16 and an 8 by 8 image
				// give x = 300 - 8 - 1 = 291 and y = 100 + 48 - 8 - 1 = 139, so the marker sits 1
				// pixel inside the right edge, just above the last allowed line's bottom.
				context.DrawImage(more, bounds.Right - more.Width - 1,
					bounds.Top + view.MaxWrapLines * view.LineHeight - more.Height - 1);
			}
		}

		private ApplicationOptions m_options;
	}
}
