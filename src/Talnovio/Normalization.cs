/*
 * Maps a form number to a .NET NormalizationForm and passes it to the string's own Normalize or
 * IsNormalized.
 */
using System.Text;

namespace Talnovio.Mono.Globalization.Unicode
{
	// Unicode normalization by form number: 0 NFC, 1 NFD, 2 NFKC, 3 NFKD.
	public static class Normalization
	{
		/// <summary>
		/// Indexed by form number, so a number outside 0 to 3 throws IndexOutOfRangeException.
		/// </summary>
		private static readonly NormalizationForm[] FORMS =
		{
			NormalizationForm.FormC, NormalizationForm.FormD, NormalizationForm.FormKC, NormalizationForm.FormKD
		};

		public static string Normalize(string text, int form)
		{
			return text.Normalize(FORMS[form]);
		}

		public static bool IsNormalized(string text, int form)
		{
			return text.IsNormalized(FORMS[form]);
		}
	}
}
