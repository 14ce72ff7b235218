using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Xml;

namespace MindFusion.Applications.XmlViewer
{
	/// <summary>
	/// This static class provides methods that perform various conversions between native
	/// .NET types (such as String, Color, etc) and the strings that might appear in an XML file.
	/// </summary>
	public static class Utilities
	{
		static Utilities()
		{
			// These are the characters EscapeXmlString looks for; each one needs a matching pair
			// in s_Escapes.
			s_EscapeChars = new char[] { '<', '>', '"', '\'', '&' };
			s_Escapes = new string[] {Descriptors.StringTable.ReadString(5586), Descriptors.StringTable.ReadString(11524), Descriptors.StringTable.ReadString(5616), Descriptors.StringTable.ReadString(11533), Descriptors.StringTable.ReadString(5606), Descriptors.StringTable.ReadString(11542), Descriptors.StringTable.ReadString(11555), Descriptors.StringTable.ReadString(11558), Descriptors.StringTable.ReadString(11571), Descriptors.StringTable.ReadString(11574)};
		}

		/// <summary>
		/// Converts a .NET Color structure to string
		/// </summary>
		/// <param name="value">Color to convert.</param>
		/// <returns>
		/// Native color name if color is a named one. Otherwise -
		/// #AARRGGBB string.
		/// </returns>
		public static string FromColor(Color? value)
		{
			// Null becomes an empty string, which ToColor maps back to null.
			if (value == null)
				return "";


			// Named colours round-trip by name; all others are written as alpha, red, green and
			// blue hex fields.
			if (value.Value.IsNamedColor)		
				return value.Value.Name;
			else return Descriptors.StringTable.ReadString(11516) + value.Value.A.ToString(Descriptors.StringTable.ReadString(11519)) +

				value.Value.R.ToString(Descriptors.StringTable.ReadString(11519)) +
				value.Value.G.ToString(Descriptors.StringTable.ReadString(11519)) +
				value.Value.B.ToString(Descriptors.StringTable.ReadString(11519));
		}

		/// <summary>
		/// Converts a string to .NET Color structure
		/// </summary>
		/// <param name="value">String to convert.</param>
		/// <returns>
		/// Color structure that corresponds to the string passed if
		/// string is a native color name. If string is not a native color
		/// name - Color structure generated from #AARRGGBB string passed.
		/// </returns>
		public static Color? ToColor(string value)
		{
			if (string.IsNullOrEmpty(value))
				return null;

			int r, g, b, a;
			// A nine-character string starting with '#' skips the named-colour lookup and goes
			// straight to hex parsing.
			if (value.Length != 9 || value[0] != '#')
			{
				Color color = Color.FromName(value);
				if (color.IsNamedColor)
					return color;
				// A nine-character string that is not a known name still gets hex parsing; any
				// other length fails here.
				if (value.Length != 9)
					return null;
			}

			// Parses #AARRGGBB as four two-digit hex fields in alpha, red, green, blue order; for
			// example, "#80FF0000" gives a half-transparent red.
			if (int.TryParse(value.Substring(1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a) && int.TryParse(value.Substring(3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r) && int.TryParse(value.Substring(5, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g) && int.TryParse(value.Substring(7, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b))
				return Color.FromArgb(a, r, g, b);

			return null;
		}

		/// <summary>
		/// Converts a bool to string
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <returns>
		/// Returns true or false
		/// </returns>
		public static string FromBoolean(bool? value)
		{
			if (value == null)
				return "";

			return System.Convert.ToString(value.Value);
		}

		/// <summary>
		/// Converts a string to bool
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <returns>
		/// Null if the string passed is empty or null, otherwise
		/// the boolean value the string converts to.
		/// </returns>
		public static bool? ToBoolean(string value)
		{
			if (string.IsNullOrEmpty(value))
				return null;

			// Convert.ToBoolean throws FormatException on text other than true or false, so bad
			// input is not turned into null.
			return Convert.ToBoolean(value);
		}

        public static string EscapeXmlString(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;


            StringBuilder sb = null;

            int len = value.Length;
            int index = 0;
            while (true)
            {
                int pos = value.IndexOfAny(s_EscapeChars, index);
                if (pos == -1)
                    break;

                // The builder is created only at the first escapable character, so strings with
                // nothing to escape are returned as the same instance.
                if (sb == null)
                    sb = new StringBuilder();

                sb.Append(value, index, pos - index);
                sb.Append(FromEscapeString(value[pos]));

                index = pos + 1;
            }

            if (sb == null)
                return value;

            // Copies the rest of the string after the last escaped character.
            sb.Append(value, index, len - index);

            return sb.ToString();
        }

		/// <summary>
		/// Returns escape string for a character
		/// </summary>
		/// <param name="c">Character to return the escape for.</param>
		/// <returns>
		/// Returns escape string for the character passed if
		/// the character is one of the escaped ones or itself otherwise.
		/// </returns>
        private static string FromEscapeString(char c)
        {
            int count = s_Escapes.Length;
            // s_Escapes holds pairs: the even slot is the character as a string, the odd slot its
            // escape text.
            for (int i = 0; i < count; i += 2)
            {
                // Matches on the first character of the even slot, so each even entry is expected
                // to be a single character.
                if (s_Escapes[i][0] == c)
                    return s_Escapes[i + 1];
            }

            // Characters without an entry come back unchanged, so EscapeXmlString still copies
            // them through.
            return c.ToString();
        }


		/// <summary>
		/// Returns string with escapes removed
		/// </summary>
		/// <param name="value">String to modify.</param>
		/// <returns>
		/// The string passed with all escapes that it contains replaced
		/// with the corresponding characters.
		/// </returns>
        public static string UnescapeXmlString(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            StringBuilder sb = null;

            int len = value.Length;

            int count = s_Escapes.Length;

            int index = 0;
            while (true)
            {
                int pos = -1;
                string replace = string.Empty;
                string pattern = string.Empty;

                for (int i = 0; i < count / 2; i++)
                {
                    int p = value.IndexOf(s_Escapes[i * 2 + 1], index);
                    // Keeps the escape that appears earliest after index, so overlapping matches
                    // resolve left to right in one pass.
                    if (pos == -1 || pos > p && p != -1)
                    {
                        pos = p;
                        pattern = s_Escapes[i * 2 + 1];
                        replace = s_Escapes[i * 2];
                    }
                }

                if (pos == -1)
                    break;

                if (sb == null)
                    sb = new StringBuilder();


                sb.Append(value, index, pos - index);
                sb.Append(replace);
                // Resumes scanning after the whole matched escape, so replaced text is never
                // scanned again.
                index = pos + pattern.Length;
            }

            if (sb == null)
                return value;

            sb.Append(value, index, len - index);

            return sb.ToString();
        }

        public static void CheckAttributeName(string name)
        {
            if (m_Document == null)
                m_Document = new XmlDocument();

            // CreateAttribute and VerifyName throw on an invalid name; that exception is how the
            // caller is told the name is invalid.
            m_Document.CreateAttribute(name);
            XmlConvert.VerifyName(name);
        }
        static string[] s_Escapes;
        static char[] s_EscapeChars;
        private static XmlDocument m_Document;
	}
}
