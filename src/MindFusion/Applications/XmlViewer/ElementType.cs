namespace MindFusion.Applications.XmlViewer
{
	/// <summary>
	/// The kinds of XML nodes that an Element stands for.
	/// </summary>
	public enum ElementType
	{
		Element,
		Text,
		CData,
		Comment,
		ProcessingInstruction,
		XmlDeclaration,
		DocumentType,
		Document
	}
}
