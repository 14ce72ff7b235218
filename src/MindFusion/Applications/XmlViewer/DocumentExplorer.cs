using Descriptors;
using MindFusion.WinForms.Controls;
using System;
using System.Text.RegularExpressions;

namespace MindFusion.Applications.XmlViewer
{
    /// <summary>
    /// Provides methods for searching XML documents.
    /// </summary>
    public static class DocumentExplorer
    {
        /// <summary>
        /// Gets the next element using predicate.
        /// </summary>
        /// <param name="document">The document to search.</param>
        /// <param name="current">The starting element.</param>
        /// <param name="matchDelegate">The search predicate delegate.</param>
        /// <returns></returns>
        public static Element FindNext(Document document, Element current, MatchDelegate matchDelegate)
        {
            if (document == null || document.RootNodes.Count == 0)
                return null;

            if (current == null)
                current = document.RootNodes[0] as Element;

            Element found = FindNextNode(current, null, matchDelegate, true);
            if (found == null)
                found = FindNextNode(document, current, matchDelegate, true);

            return found;
        }

        /// <summary>
        /// Gets the next element using search options.
        /// </summary>
        /// <param name="document">The document to search.</param>
        /// <param name="current">The starting element.</param>
        /// <param name="options">The search options.</param>
        /// <returns></returns>
        public static Element FindNext(Document document, Element current, FindOptions options)
        {
            if (string.IsNullOrEmpty(options.FindWhat)) return null;
            return DocumentExplorer.FindNext(document, current,
                (c) => IsMatch(c, options));
        }

        /// <summary>
        /// Gets the previous element using predicate.
        /// </summary>
        /// <param name="document">The document to search.</param>
        /// <param name="current">The starting element.</param>
        /// <param name="matchDelegate">The search predicate delegate.</param>
        /// <returns></returns>
        public static Element FindPrevious(Document document, Element current, MatchDelegate matchDelegate)
        {
            if (document == null || document.RootNodes.Count == 0)
                return null;

            if (current == null)
                current = document.GetLastChildOrSelf() as Element;

            Element found = FindNextNode(current, null, matchDelegate, false);
            Element last = document.GetLastChildOrSelf() as Element;
            if (found == null)
                found = matchDelegate(last) ? last : FindNextNode(last, current, matchDelegate, false);

            return found;
        }

        /// <summary>
        /// Gets the previous element using search options.
        /// </summary>
        /// <param name="document">The document to search.</param>
        /// <param name="current">The starting element.</param>
        /// <param name="options">The search options.</param>
        /// <returns></returns>
        public static Element FindPrevious(Document document, Element current, FindOptions options)
        {
            if (string.IsNullOrEmpty(options.FindWhat)) return null;
            return DocumentExplorer.FindPrevious(document, current,
                (c) => IsMatch(c, options));
        }

        private static Element FindNextNode(Element element, Element stopAtElem,
            MatchDelegate matchDelegate, bool forward)
        {
            if (element == null) return null;
            do
            {
                if (stopAtElem != null &&
                    element == stopAtElem)
                    break;
                element = (forward ? element.GetNextNode() :
                    element.GetPreviousNode()) as Element;
                if (element == null) break;
                if (matchDelegate(element))
                    return element;
            } while (element != null);
            return element != null && matchDelegate(element) ? element : null;
        }

        private static bool IsMatch(Element child, FindOptions options)
        {
            if (options.SearchElementNames)
                if (IsMatch(child.Name, options))
                    return true;

            if (options.SearchElementValues)
                if (IsMatch(child.Value, options))
                    return true;

            if (options.SearchAttributes)
                if (child.AttributeCount > 0)
                    foreach (var attrib in child.Attributes)
                    {
                        if (IsMatch(attrib.Name, options))
                            return true;
                        if (IsMatch(attrib.Value, options))
                            return true;
                    }

            return false;
        }

        private static bool IsMatch(string text, FindOptions options)
        {
            if (text == null) return false;
            var compareType = options.MatchCase ?
                StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase;

            if (options.MatchWholeWord)
            {
                // The search text matches only where no word character stands on either side.
                return Regex.IsMatch(text, @"(?<!\w)" + Regex.Escape(options.FindWhat) + @"(?!\w)",
                    options.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }
            else
            {
                return text.IndexOf(options.FindWhat, compareType) != -1;
            }
        }
    }
}
