using System;
using System.Collections.Generic;

namespace Telveren.Core.Language
{
    /// <summary>
    /// Translates UI texts and formats dates for the active language (Globals.Translator).
    /// </summary>
    public interface ITranslator
    {
        string LanguageIso2 { get; }
        string DateFormat { get; }
        string DefaultKeyboardLayout { get; }

        string Translate(string key, Dictionary<string, object> parameters);
        string Translate(string key, params object[] substitutions);

        string FormatDate(DateTime? date);
        string FormatDateTime(DateTime? date);

        string _(string key);
        string _(string key, Dictionary<string, object> parameters);
        string _(string key, params object[] substitutions);
    }
}
