using Descriptors;
using MindFusion.WinForms.Controls;
using System;
using System.Text;

namespace MindFusion.Applications.XmlViewer
{
    /// <summary>
    /// Provides XML Document and Element extension methods.
    /// </summary>
    public static class ModelExtensions
    {
        /// <summary>
        /// Gets the XPath string for an Element.
        /// </summary>
        /// <remarks>
        /// This is not a full XPath string. 
        /// It skips all namespaces and predicates
        /// for element inside a collection
        /// </remarks>
        /// <param name="element">The element.</param>
        /// <returns>The XPath string.</returns>
        public static string GetPath(this Element element)
        {
            // For an element, one fragment is prepended for each Element ancestor until a
            // non-Element parent is reached. Other nodes take their parent element's path.
            if (element.Type == ElementType.Element)
            {
                var sb = new StringBuilder();
                while (element.Type == ElementType.Element)
                {
                    var fragment = string.Format(StringTable.ReadString(11400), element.Name);
                    sb.Insert(0, fragment);
                    element = element.Parent as Element;
                }
                return sb.ToString();
            }
            else
            {
                var par = element.Parent as Element;
                // A node with no element parent has no path and returns an empty string.
                if (par == null) return string.Empty;
                else return par.GetPath();
            }
        }
    }
}
