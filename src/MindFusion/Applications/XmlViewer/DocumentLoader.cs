/*
 * Builds the viewer's element tree from an XML stream in one forward pass of an XmlReader. The
 * Stream overload creates an empty document with notifications suspended, fills it through the
 * Element overload, assigns indices and then re-enables notifications. The Element overload tracks
 * the current parent and a stack of ancestors. A start tag with content is pushed and becomes the
 * parent; its end tag assigns child indices, optionally expands it, and pops back to the enclosing
 * parent. Progress comes from the stream position, and cancellation is checked before every node.
 */
using Descriptors;
using MindFusion.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;

namespace MindFusion.Applications.XmlViewer
{
    /// <summary>
    /// Provides methods to create <see cref="Document"/> objects from XML files.
    /// </summary>
    public static class DocumentLoader
    {
        /// <summary>
        /// Loads a document from a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="expand">if set to <c>true</c> the document will be fully expanded after it has been loaded.</param>
        /// <param name="token">The cancellation token.</param>
        /// <param name="updateCallback">The callback to update the progress.</param>
        /// <returns>The loaded document.</returns>
        /// <exception cref="OperationCanceledException">Thrown if loading is cancelled.</exception>
        public static Document Load(Stream stream, bool expand, CancellationToken token, UpdateCallback updateCallback)
        {
            //this document is used to attach newly parsed nodes
            var doc = new Document(null)
            {
                SuspendNotifications = true
            };

            // The document is passed in as the root element, so top-level nodes become its
            // children.
            Load(doc, stream, expand, token, updateCallback);
            // End tags index only the elements they close, so the top level is indexed here after
            // the whole pass.
            doc.AssignIndices();
            // Notifications resume only once the tree and its indices are complete; if
            // cancellation throws, this point is never reached and the partial document is never
            // returned.
            doc.SuspendNotifications = false;

            return doc;
        }

        /// <summary>
        /// Loads the document from an XML stream  into the specified <see cref="Element"/>.
        /// </summary>
        /// <param name="root">The Element where the documents elements will be parsed into.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="expand">if set to <c>true</c> the parsed document will be fully expanded after it is loaded.</param>
        /// <param name="token">The cancellation token.</param>
        /// <param name="updateCallback">The callback to update the progress.</param>
        /// <exception cref="OperationCanceledException">Thrown if loading is cancelled.</exception>
        public static void Load(Element root, Stream stream,
            bool expand, CancellationToken token, UpdateCallback updateCallback)
        {
            var xmlSettings = new XmlReaderSettings();
            // With no resolver, external DTDs and entities named in the file are not fetched.
            // DtdProcessing.Parse lets an inline document type be read, where the reader's default
            // Prohibit setting would reject it.
            xmlSettings.XmlResolver = null;
            xmlSettings.DtdProcessing = DtdProcessing.Parse;
            var reader = XmlReader.Create(stream, xmlSettings);
            var xmlInfo = reader as IXmlLineInfo;
            // Length must be supported by the stream, because the progress figure divides by it.
            long length = stream.Length;

            Element parent = root;
            var parents = new Stack<Element>();

            int iter = 0;
            while (reader.Read())
            {
                // The check runs before each node, so a cancel takes effect between nodes and
                // reaches the caller as OperationCanceledException.
                if (token.IsCancellationRequested)
                    throw new OperationCanceledException(token);

                // Progress is reported on the first node and then on every 1000th. The value is
                // stream position over length: position 3000 of 12000 gives 25. The underlying
                // stream is read in blocks, so the figure can run ahead of the node being parsed.
                if (iter % 1000 == 0 && updateCallback != null)
                    updateCallback((int)((double)stream.Position / length * 100));

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        var processedNode = new Element(ElementType.Element)
                        {
                            Name = reader.LocalName,
                            NamespacePrefix = reader.Prefix
                        };
                        // The line number is taken before the attribute loop, because
                        // MoveToAttribute repositions the reader.
                        processedNode.LineNumber = xmlInfo.LineNumber;
                        parent.Children.Add(processedNode);

                        // A self-closing element produces no EndElement node, so it is added as a
                        // child but never pushed or made the parent.
                        if (!reader.IsEmptyElement)
                        {
                            parents.Push(parent);
                            parent = processedNode;
                        }
                        if (reader.AttributeCount > 0)
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                // The reader is left on the last attribute; the next Read still
                                // moves on to the node after the element, so no MoveToElement call
                                // is needed.
                                reader.MoveToAttribute(i);
                                processedNode.Attributes.Add(new Attribute()
                                {
                                    Name = reader.LocalName,
                                    NamespacePrefix = reader.Prefix,
                                    Value = reader.Value
                                });
                            }
                        }
                        break;
                    case XmlNodeType.Text:
                        // Each occurrence of a string-table sequence in the text is replaced with
                        // the platform newline before the text is stored.
                        var textValue = reader.Value.Replace(StringTable.ReadString(77), Environment.NewLine);
                        var textChild = new Element(ElementType.Text)
                        {
                            Value = textValue
                        };
                        textChild.LineNumber = xmlInfo.LineNumber;
                        if (parent != null)
                            parent.Children.Add(textChild);
                        break;
                    case XmlNodeType.CDATA:
                        var cdataChild = new Element(ElementType.CData)
                        {
                            Value = reader.Value
                        };
                        cdataChild.LineNumber = xmlInfo.LineNumber;
                        parent.Children.Add(cdataChild);
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        var procInstChild = new Element(ElementType.ProcessingInstruction)
                        {
                            Name = reader.Name
                        };
                        procInstChild.LineNumber = xmlInfo.LineNumber;
                        // The pseudo-attributes of xml-stylesheet are parsed like the declaration's
                        // (MainForm reads its type and href); other instructions keep their text.
                        if (reader.Name == "xml-stylesheet")
                            ParseAttributes(procInstChild, reader.Value);
                        else
                            procInstChild.Value = reader.Value;
                        parent.Children.Add(procInstChild);
                        break;
                    case XmlNodeType.XmlDeclaration:
                        var declChild = new Element(ElementType.XmlDeclaration)
                        {
                            Name = reader.Name
                        };
                        declChild.LineNumber = xmlInfo.LineNumber;
                        // The declaration text is split into name/value attributes instead of
                        // being kept as Value, which is what lets the converter lock one of them.
                        ParseAttributes(declChild, reader.Value);
                        parent.Children.Add(declChild);
                        break;
                    case XmlNodeType.Comment:
                        var commentChild = new Element(ElementType.Comment)
                        {
                            Value = reader.Value
                        };
                        commentChild.LineNumber = xmlInfo.LineNumber;
                        parent.Children.Add(commentChild);
                        break;
                    case XmlNodeType.Document:
                        continue;
                    case XmlNodeType.DocumentType:
                        var dtdChild = new Element(ElementType.DocumentType)
                        {
                            Name = reader.Name,
                            Value = reader.Value
                        };
                        dtdChild.LineNumber = xmlInfo.LineNumber;
                        parent.Children.Add(dtdChild);
                        break;
                    case XmlNodeType.EndElement:
                        // When an end tag arrives, parent is the element being closed. Its
                        // children are complete, so they are indexed now. It is expanded only if
                        // expand was requested and it has children, and the pop then restores the
                        // enclosing parent.
                        parent.AssignIndices();
                        if (expand && parent.ChildCount > 0)
                            parent.IsExpanded = true;
                        parent = parents.Pop();
                        break;
                }
                iter++;
            }
        }

        /// <summary>
        /// Splits pseudo-attribute text on spaces, then splits each piece on '='. For example,
        /// version="1.0" gives the parts version and "1.0". Two parts become a trimmed name and
        /// value, one part becomes a name with no value assigned, and a piece with three or more
        /// parts, such as a=b=c, is dropped.
        /// </summary>
        private static void ParseAttributes(Element element, string atts)
        {
            string[] values = atts.Split(new char[] { ' ' },
                StringSplitOptions.RemoveEmptyEntries);
            foreach (var val in values)
            {
                string[] attrib = val.Split(new char[] { '=' },
                    StringSplitOptions.RemoveEmptyEntries);
                if (attrib.Length == 2)
                {
                    var attribValue = attrib[1].Trim();
                    // Only one kind of quote is trimmed from both ends: double quotes when the
                    // value begins with a string-table prefix, single quotes otherwise.
                    if (attribValue.StartsWith(StringTable.ReadString(5606)))
                        attribValue = attribValue.Trim(new char[] { '"' });
                    else attribValue = attribValue.Trim(new char[] { '\'' });
                    element.Attributes.Add(new Attribute()
                    {
                        Name = attrib[0].Trim(),
                        Value = attribValue
                    });
                }
                else if (attrib.Length == 1)
                    element.Attributes.Add(new Attribute()
                    {
                        Name = attrib[0].Trim()
                    });
            }
        }
    }
}
