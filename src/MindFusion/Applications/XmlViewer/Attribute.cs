/*
 * Holds one XML attribute as a name, an optional namespace prefix and a value, with no link to an
 * owner and no change notifications.
 */
using System;


namespace MindFusion.Applications.XmlViewer
{
	public class Attribute
	{
		public Attribute()
		{}


		public string FullName
		{
			get
			{
				// Prefix "xs" and Name "type" give "xs:type"; a null or empty prefix yields Name
				// alone.
				if (!String.IsNullOrEmpty(NamespacePrefix))
					return String.Format("{0}:{1}", NamespacePrefix, Name);
				return Name;
			}
		}


		public string NamespacePrefix
		{
			get { return @namespace; }
			set { @namespace = value; }
		}
		string @namespace;


		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		string name;


		public string Value
		{
			get { return value; }
			set { this.value = value; }
		}
		string value;

	}

	
}
