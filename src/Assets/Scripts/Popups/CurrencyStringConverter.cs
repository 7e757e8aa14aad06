using System.Collections.Generic;

// The symbol shown before a store price for its ISO 4217 currency code.
public static class CurrencyStringConverter
{
	static readonly Dictionary<string, string> symbols = new Dictionary<string, string>
	{
		{ "JPY", "¥" }, { "USD", "$" }, { "EUR", "€" }, { "GBP", "£" }, { "KRW", "₩" }, { "CNY", "¥" },
	};

	public static string GetSymbolByISOCurrency(string isoCode)
	{
		string symbol;
		return isoCode != null && symbols.TryGetValue(isoCode, out symbol) ? symbol : isoCode + " ";
	}
}
