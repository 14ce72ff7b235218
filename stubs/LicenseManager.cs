// A stand-in for the outside licensing library MindFusion.Licensing, written from this program's
// callers (Licensing.cs). It accepts no key: every check answers InvalidKey, so the program stays
// an evaluation copy.
namespace MindFusion.Licensing
{
	using System;

	/// <summary>
	/// The answer of a licence check.
	/// </summary>
	public enum KeyValidity
	{
		/// <summary>No valid key is present.</summary>
		InvalidKey
	}

	/// <summary>
	/// Takes licence keys and checks them.
	/// </summary>
	public static class LicenseManager
	{
		/// <summary>
		/// Takes a licence key. The key is not kept and changes nothing.
		/// </summary>
		public static void AddLicense(string key)
		{
		}

		/// <summary>
		/// Checks the licence for the given products; always answers InvalidKey.
		/// </summary>
		public static KeyValidity CheckLicense(DateTime date, string[] products)
		{
			return KeyValidity.InvalidKey;
		}
	}
}
