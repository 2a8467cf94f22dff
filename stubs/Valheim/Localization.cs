// Stand-in for Valheim's Localization: turns $tokens into text; a token it has no text for reads as the token without its $.
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class Localization
{
    public static Localization instance { get; } = new Localization();

    public readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();

    public string Localize(string text)
    {
        return Regex.Replace(text ?? "", @"\$[A-Za-z0-9_]+", m => m_translations.TryGetValue(m.Value.Substring(1), out string t) ? t : m.Value.Substring(1));
    }
}
