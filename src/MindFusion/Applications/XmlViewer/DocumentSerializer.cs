/*
 * Writes elements and whole documents back out as XML text through a StreamWriter. The public
 * overloads only choose the target and the starting options; all output comes from the private
 * recursive Save. That method emits each node in stages: an opening token chosen by node type, the
 * attributes, the node's own text, a closing token, the children one indent level deeper, and, for
 * elements with children, an end tag. Indentation and line breaks are added only when whitespace
 * is requested and none of an element's children is a text node.
 */
using Descriptors;
using MindFusion.WinForms.Controls;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace MindFusion.Applications.XmlViewer
{
    /// <summary>
    /// Provides methods to save document in XML format.
    /// </summary>
    public static class DocumentSerializer
    {
        /// <summary>
        /// Saves the document XML to a stream.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="stream">The stream.</param>
        public static void Save(this Document document, Stream stream)
        {
            var sw = new StreamWriter(stream);
            document.Save(sw);
            // The writer is flushed but not disposed, because disposing a StreamWriter would also
            // close the caller's stream.
            sw.Flush();
        }

        /// <summary>
        /// Saves current document XML to a <see cref="StreamWriter"/>.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="writer">The stream writer.</param>
        public static void Save(this Document document, StreamWriter writer)
        {
            // Root nodes are written at indent 0 with whitespace, so each one ends with a newline
            // and its descendants are indented.
            foreach (Element node in document.RootNodes)
                node.Save(writer, 0, true);
        }

        /// <summary>
        /// Saves the Element XML to a <see cref="StreamWriter"/>.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="writer">The stream writer.</param>
        public static void Save(this Element element, StreamWriter writer)
        {
            // Whitespace is off for the element passed in, so it gets no leading spaces or
            // trailing newline, though its children may still be indented.
            element.Save(writer, 0, false);
        }

        /// <summary>
        /// Gets the Element XML as text.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The XML text.</returns>
        public static string Save(this Element element)
        {
            using (var ms = new MemoryStream())
            {
                var sw = new StreamWriter(ms);
                element.Save(sw);
                // The flush must come before the seek; otherwise buffered characters would still
                // sit in the writer and be missing from the memory stream.
                sw.Flush();
                ms.Seek(0, SeekOrigin.Begin);
                return new StreamReader(ms).ReadToEnd();
            }
        }

        private static void Save(this Element element, StreamWriter writer, 
            int indent, bool insertWhitespace)
        {
            // Indentation is two spaces per level: indent 3 gives six spaces.
            if (insertWhitespace) writer.Write(new string(' ', indent * 2));
            switch (element.Type)
            {
                case ElementType.Element:
                    writer.Write(StringTable.ReadString(5586));
                    if (!string.IsNullOrEmpty(element.NamespacePrefix))
                    {
                        writer.Write(element.NamespacePrefix);
                        writer.Write(StringTable.ReadString(5589));
                    }
                    writer.Write(element.Name);
                    break;
                case ElementType.Comment:
                    writer.Write(StringTable.ReadString(5592));
                    break;
                case ElementType.CData:
                    writer.Write(StringTable.ReadString(5567));
                    break;
                case ElementType.DocumentType:
                    writer.Write(StringTable.ReadString(11369));
                    writer.Write(element.Name);
                    writer.Write(StringTable.ReadString(11390));
                    break;
                case ElementType.XmlDeclaration:
                case ElementType.ProcessingInstruction:
                    writer.Write(StringTable.ReadString(5562));
                    writer.Write(element.Name);
                    writer.Write(StringTable.ReadString(66));
                    // Declarations and processing instructions put their Value after the name. Any
                    // parsed pseudo-attributes follow in the attribute loop below.
                    writer.Write(element.Value);
                    break;
            }
            if (element.AttributeCount > 0)
            {
                foreach (Attribute attrib in element.Attributes)
                {
                    writer.Write(StringTable.ReadString(66));
                    if (!string.IsNullOrEmpty(attrib.NamespacePrefix))
                    {
                        writer.Write(attrib.NamespacePrefix);
                        writer.Write(StringTable.ReadString(5589));
                    }
                    writer.Write(attrib.Name);
                    // An attribute with no value is written as a bare name, matching the name-only
                    // attributes that ParseAttributes creates.
                    if (attrib.Value != null)
                    {
                        writer.Write(StringTable.ReadString(5601));
                        // Attribute values and text are escaped, while comment, CData and
                        // document-type bodies are written as stored.
                        writer.Write(attrib.Value.EscapeXmlString());
                        writer.Write(StringTable.ReadString(5606));
                    }
                }
            }
            // A childless element gets an extra string-table token before its closing token, and
            // the closing token chosen below differs from the one used when children follow.
            if (element.ChildCount == 0 && element.Type == ElementType.Element)
                writer.Write(StringTable.ReadString(66));

			switch (element.Type)
            {
				case ElementType.Comment:
					writer.Write(element.Value);
					break;
				case ElementType.CData:
					writer.Write(element.Value);
					break;
                case ElementType.DocumentType:
                    writer.Write(element.Value);
                    break;
                case ElementType.Text:
                    writer.Write(element.Value.EscapeXmlString());
                    break;
            }

            switch (element.Type)
            {
                case ElementType.XmlDeclaration:
                case ElementType.ProcessingInstruction:
                    writer.Write(StringTable.ReadString(2988));
                    break;
                case ElementType.Element:
                    if (element.ChildCount > 0)
                        writer.Write(StringTable.ReadString(5616));
                    else writer.Write(StringTable.ReadString(5619));
                    break;
                case ElementType.Comment:
                    writer.Write(StringTable.ReadString(5624));
                    break;
                case ElementType.CData:
                    writer.Write(StringTable.ReadString(5609));
                    break;
                case ElementType.DocumentType:
                    writer.Write(StringTable.ReadString(5674));
                    break;
            }

            // A single text child turns indentation off for all children, so mixed content is
            // written with no added spaces or line breaks that would become part of its text.
            bool indentChildren = element.ChildCount > 0;
            foreach (Element child in element.Children)
                if (child.Type == ElementType.Text)
                {
                    indentChildren = false;
                    break;
                }
            if (indentChildren)
                writer.WriteLine();

            foreach (Element child in element.Children)
                child.Save(writer, indent + 1, indentChildren);

			// Only elements with children get a separate end tag, and it is indented only when the
			// children were written on their own lines.
			if (element.Type == ElementType.Element && element.ChildCount > 0)
            {
                if (indentChildren)
                    writer.Write(new string(' ', indent * 2));
                writer.Write(StringTable.ReadString(11395));
                if (!string.IsNullOrEmpty(element.NamespacePrefix))
                {
                    writer.Write(element.NamespacePrefix);
                    writer.Write(StringTable.ReadString(5589));
                }
                writer.Write(element.Name);
                writer.Write(StringTable.ReadString(5616));
            }
                
            // A newline is added only when whitespace is on, so it matches the indent written at
            // the start of this node.
            if (insertWhitespace)
                writer.WriteLine();
        }
    }
}
