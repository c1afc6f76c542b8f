using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// English texts by key, loaded on first use from the embedded Localization.en.json (a flat JSON
/// object). An unknown key comes back unchanged, so callers may pass text that is already final.
/// </summary>
public class LocalizationManager
{
    private static LocalizationManager _instance;

    public static LocalizationManager Instance
    {
        get { return _instance ?? (_instance = new LocalizationManager()); }
    }

    private readonly Dictionary<string, string> _texts;

    private LocalizationManager()
    {
        using (var stream = typeof(LocalizationManager).Assembly.GetManifestResourceStream("Localization.en.json"))
        using (var reader = new StreamReader(stream))
        {
            _texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
        }
    }

    public string GetLocalization(string key)
    {
        string text;
        return _texts.TryGetValue(key, out text) ? text : key;
    }

    /// <summary>
    /// Groups the digits of a whole number ("1234" gives "1,234"); other text is kept as given.
    /// withCurrency (the big gold and price labels) appends the currency name: "1,234 gold".
    /// </summary>
    public string GetMoneyFormat(string amount, bool withCurrency = false)
    {
        long number;
        string text = long.TryParse(amount, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)
            ? number.ToString("N0", CultureInfo.InvariantCulture)
            : amount;
        return withCurrency ? text + " " + GetLocalization("money.currency") : text;
    }
}
