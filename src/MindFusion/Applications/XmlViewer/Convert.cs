using System.Globalization;

namespace MindFusion.Applications.XmlViewer
{
	/// <summary>
	/// Converts setting values to and from the invariant text stored in the settings file.
	/// </summary>
	public static class Convert
	{
		public static string FromBoolean(bool value)
		{
			return value ? "true" : "false";
		}

		/// <summary>
		/// Throws FormatException on text other than true or false, in any case.
		/// </summary>
		public static bool ToBoolean(string value)
		{
			return bool.Parse(value);
		}

		public static string FromInt32(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		public static int ToInt32(string value)
		{
			return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}
	}
}
