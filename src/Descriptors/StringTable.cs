namespace Descriptors
{
	/// <summary>
	/// Gives the program's own hidden strings by id. The texts stay hidden: each id reads as a
	/// marker made from the id alone, "#" followed by the id, so every id has its own text and
	/// reading one id twice gives the same text.
	/// </summary>
	internal static class StringTable
	{
		public static string ReadString(int id)
		{
			return "#" + id;
		}
	}
}
