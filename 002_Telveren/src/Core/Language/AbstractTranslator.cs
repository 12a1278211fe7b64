/*
 * Base for translators that supplies default date and keyboard settings, formatting helpers, and _
 * shortcuts forwarding to the two abstract Translate overloads. FormatDate and FormatDateTime
 * return "-" for a missing value, and FormatCurrency treats null as zero.
 */
using System;
using System.Collections.Generic;

namespace Telveren.Core.Language
{
    public abstract class AbstractTranslator : ITranslator
    {
        public abstract string LanguageIso2 { get; }

        public virtual string DateFormat
        {
            get { return "dd.MM.yyyy"; }
        }

        public virtual string DateTimeFormat
        {
            get { return "dd.MM.yyyy HH:ii"; }
        }

        public virtual string DefaultKeyboardLayout
        {
            get { return "QWERTZ"; }
        }

        public abstract string Translate(string key, Dictionary<string, object> parameters);
        public abstract string Translate(string key, params object[] substitutions);

        public virtual string FormatDate(DateTime? date)
        {
            if (!date.HasValue) 
                return "-";
            else
                return date.Value.ToString("dd.MM.yyyy");
        }

        public virtual string FormatDateTime(DateTime? date)
        {
            if(!date.HasValue)
                return "-";
            else
                return date.Value.ToString("dd.MM.yyyy HH:mm:ss");
        }

        public virtual string FormatCurrency(decimal? value)
        {
            // The euro sign is literal text in the pattern, while the separators follow the
            // current culture, so 1234.5 shows as 1,234.50 € under an English culture.
            return (value ?? 0m).ToString("#,##0.00 €");
        }

        /// <summary>
        /// The empty array makes the call resolve to the positional substitution overload.
        /// </summary>
        public string _(string key) { return Translate(key, new object[] { }); }
        public string _(string key, Dictionary<string, object> parameters) { return Translate(key, parameters); }
        public string _(string key, params object[] substitutions) { return Translate(key, substitutions); }
    }
}
