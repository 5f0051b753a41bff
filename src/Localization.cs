using System;

/// <summary>
/// The game's texts in the current language, from the terms file.
/// </summary>
public static class Localization
{
    public static event Action OnChangeLanguage;

    public static string GetText(string key)
    {
        return I2.Loc.ScriptLocalization.Get(key);
    }

    public static bool TryGetText(string key, out string text)
    {
        return I2.Loc.LocalizationManager.TryGetTranslation(key, out text);
    }

    public static void RaiseChangeLanguage()
    {
        if (OnChangeLanguage != null) OnChangeLanguage();
    }
}
