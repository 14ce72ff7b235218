namespace MindFusion.Applications.XmlViewer
{
	/// <summary>
	/// Called for each element that Element.ForEach visits; returning false stops the walk.
	/// </summary>
	public delegate bool ElementDelegate(Element element);

	/// <summary>
	/// Tells whether an element is a match for DocumentExplorer's searches.
	/// </summary>
	public delegate bool MatchDelegate(Element element);

	/// <summary>
	/// Reports the progress of DocumentLoader in percent.
	/// </summary>
	public delegate void UpdateCallback(int percent);

	/// <summary>
	/// Sets a progress value on the UI thread.
	/// </summary>
	public delegate void SetValueDelegate(int value);
}
