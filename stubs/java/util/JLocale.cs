// Stand-in for the Java-style library layer (java.util.Locale): the machine's current culture.
using System.Globalization;

namespace java.util
{
	public class JLocale
	{
		private readonly CultureInfo culture_;

		private JLocale(CultureInfo culture) { culture_ = culture; }

		public static JLocale GetDefault() { return new JLocale(CultureInfo.CurrentCulture); }

		// The two-letter country code ("" when the culture names no country).
		public string GetCountry()
		{
			string name = culture_.Name;
			int i = name.LastIndexOf('-');
			return i < 0 ? string.Empty : name.Substring(i + 1).ToUpperInvariant();
		}
	}
}
