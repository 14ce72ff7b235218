/*
 * Exposes every attribute of an attribute collection as its own expandable string property.
 * GetProperties creates one nested descriptor per attribute, named by the attribute's full name,
 * tied to its position in the collection, and placed in a single string-table category. Each
 * descriptor reads and writes the attribute at that position. It unescapes on read and escapes on
 * write, except when the owning element is CData, a comment or a processing instruction, and it
 * flags the owner's document as modified after each write.
 */
using MindFusion.Applications.XmlViewer;
using System;
using System.ComponentModel;
using AttributeCollection = MindFusion.Applications.XmlViewer.AttributeCollection;

namespace Descriptors
{
    internal class AttributeCollectionConverter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(
            ITypeDescriptorContext context, object value,
            System.Attribute[] attributes)
        {
            var atts = (AttributeCollection)value;
            // The array holds exactly Count entries, so an empty collection yields an empty
            // property collection.
            var props = new PropertyDescriptor[atts.Count];
            for (int i = 0; i < atts.Count; i++)
                props[i] = new AttributePropertyDescriptor(atts.Owner, atts[i].FullName,
                    i, new System.Attribute[]{
                        new CategoryAttribute(StringTable.ReadString(11166))
                    });

            return new PropertyDescriptorCollection(props);
        }

        private class AttributePropertyDescriptor : PropertyDescriptor
        {
            Element element;
            int index;
            public AttributePropertyDescriptor(Element element, string name,
                int index, System.Attribute[] attrs)
                : base(name, attrs)
            {
                this.element = element;
                this.index = index;
            }

            /// <summary>
            /// There is no default value to restore, so resetting is disabled and ResetValue does
            /// nothing.
            /// </summary>
            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }

            public override object GetValue(object component)
            {
                // The component is the attribute collection itself, and the owning element's type
                // picks the branch: raw text for CData, comment and processing-instruction owners,
                // unescaped text for all other owners.
                var unescaped = (component as AttributeCollection)[index].Value;
                return element.Type == ElementType.CData ||
                    element.Type == ElementType.Comment ||
                    element.Type == ElementType.ProcessingInstruction ?
                    unescaped : unescaped.UnescapeXmlString();
            }

            public override void SetValue(object component, object value)
            {
                var atts = component as AttributeCollection;
                var escaped = value as string;
                // The three nested checks mirror GetValue, so only owners outside those three
                // types store the escaped form of the new text.
                if (element.Type != ElementType.CData)
                    if (element.Type != ElementType.Comment)
                        if (element.Type != ElementType.ProcessingInstruction)
                            escaped = escaped.EscapeXmlString();
                atts[index].Value = escaped;
                Document doc = atts.Owner.Document;
                // An element not attached to a document has no Document, so only attached elements
                // mark their document as modified.
                if (doc != null) doc.IsModified = true;
            }


            public override Type ComponentType
            {
                get { return typeof(MindFusion.Applications.XmlViewer.Attribute); }
            }

            public override bool IsReadOnly
            {
                get
                {
                    // Only one combination is locked: an attribute with a given name on an XML
                    // declaration with a given name, both names taken from the string table. Every
                    // other attribute stays editable.
                    if (element.Type == ElementType.XmlDeclaration &&
                        element.Name == StringTable.ReadString(3325) &&
                        this.Name == StringTable.ReadString(11298))
                        return true;

                    return false;
                }
            }

            public override Type PropertyType
            {
                get { return typeof(string); }
            }
        }
    }
}
