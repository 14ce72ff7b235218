/*
 * Holds find-dialog settings and a most-recent-first list of search strings, and round-trips them
 * through child elements of an XElement. Setting FindWhat also records the text in the history,
 * which ties the current search text to the list. LoadFromXml reads back the element layout that
 * SaveToXml writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MindFusion.Applications.XmlViewer
{
#pragma warning disable
    public class FindOptions
    {
        /// <summary>
        /// All three search targets start enabled, and the match options stay false. The history
        /// list must be created here because the FindWhat setter uses it.
        /// </summary>
        public FindOptions()
        {
            SearchAttributes = true;
            SearchElementNames = true;
            SearchElementValues = true;
            searchHistory = new List<string>();
        }

        // Saves the object as a value of the XML element parameter.
        public void SaveToXml(XElement element)
        {
            element.Add(new XElement("FindWhat", FindWhat));
            element.Add(new XElement("MatchCase", Convert.FromBoolean(MatchCase)));
            element.Add(new XElement("MatchWholeWord", Convert.FromBoolean(MatchWholeWord)));
            element.Add(new XElement("SearchAttributes", Convert.FromBoolean(SearchAttributes)));
            element.Add(new XElement("SearchElementNames", Convert.FromBoolean(SearchElementNames)));
            element.Add(new XElement("SearchElementValues", Convert.FromBoolean(SearchElementValues)));

            // The history is nested under one SearchHistory element, with one Search child per
            // entry in list order, newest first.
            var searches = new XElement("SearchHistory");
            foreach (var search in searchHistory)
                searches.Add(new XElement("Search", search));

            element.Add(searches);
        }

        // Restores the object's state from an XML element.
        public void LoadFromXml(XElement element)
        {
            // Each named child must exist: Element returns null for a missing name, so reading
            // Value then throws a NullReferenceException. Assigning FindWhat also pushes the text
            // into the history.
            FindWhat = element.Element("FindWhat").Value;
            MatchCase = Convert.ToBoolean(element.Element("MatchCase").Value);
            MatchWholeWord = Convert.ToBoolean(element.Element("MatchWholeWord").Value);
            SearchAttributes = Convert.ToBoolean(element.Element("SearchAttributes").Value);
            SearchElementNames = Convert.ToBoolean(element.Element("SearchElementNames").Value);
            SearchElementValues = Convert.ToBoolean(element.Element("SearchElementValues").Value);

            // Clearing drops the entry that setting FindWhat just added, so the history ends up
            // exactly as saved.
            searchHistory.Clear();
            foreach (var search in element.Element("SearchHistory").Elements("Search"))
                searchHistory.Add(search.Value);
        }

        public string FindWhat
        {
            get { return findWhat; }
            set 
            { 
                findWhat = value;
                // Removing an earlier copy keeps entries unique and moves the text to the front;
                // for example, history [b, a] with a set gives [a, b].
                if (searchHistory.Contains(value))
                    searchHistory.Remove(value);

                searchHistory.Insert(0, value);
                // With ten entries, setting an eleventh distinct string drops the last, oldest
                // entry.
                if (searchHistory.Count > 10)
                    searchHistory.RemoveAt(searchHistory.Count - 1);
            }
        }

        public bool MatchCase
        {
            get { return matchCase; }
            set { matchCase = value; }
        }

        public bool MatchWholeWord
        {
            get { return matchWholeWord; }
            set { matchWholeWord = value; }
        }

        public bool SearchAttributes
        {
            get { return searchAttributes; }
            set { searchAttributes = value; }
        }

        public bool SearchElementNames
        {
            get { return searchElementNames; }
            set { searchElementNames = value; }
        }

        public bool SearchElementValues
        {
            get { return searchElementValues; }
            set { searchElementValues = value; }
        }

        /// <summary>
        /// This is the live list, so changes made through it bypass the uniqueness and ten-entry
        /// rules and are written by SaveToXml.
        /// </summary>
        public List<string> SearchHistory
        {
            get { return searchHistory; }
        }

        private bool matchCase;
        private bool matchWholeWord;
        private bool searchAttributes;
        private bool searchElementNames;
        private bool searchElementValues;
        private string findWhat;
        private List<string> searchHistory;
    }
#pragma warning restore
}
