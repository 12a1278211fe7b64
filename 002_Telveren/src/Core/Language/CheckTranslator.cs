/*
 * Returns the key itself with placeholders filled in, not a looked-up text: ${name} entries come
 * from a dictionary, and $1, $2 and so on come from positional arguments.
 */
using System;
using System.Collections.Generic;

namespace Telveren.Core.Language
{
    public class CheckTranslator : AbstractTranslator
    {
        public override string LanguageIso2
        {
            get { return "CHK"; }
        }

        public override string Translate(string key, Dictionary<string, object> parameters)
        {
            string translation = key;

            foreach (KeyValuePair<string, object> element in parameters)
            {
                if (element.Value == null) translation = translation.Replace("${" + element.Key + "}", "NULL");
                else translation = translation.Replace("${" + element.Key + "}", element.Value.ToString());
            }

            // Outside design mode the result gets a leading space, so "Hi ${n}" with n = "Ann"
            // gives " Hi Ann".
            return (Telveren.Globals.DesignMode ? "" : " ") + translation;
        }

        public override string Translate(string key, params object[] substitutions)
        {
            string translation = key;

            int iFormatter = 1;
            foreach (object o in substitutions)
            {
                // A null argument becomes an empty string, whereas a null dictionary value above
                // becomes NULL.
                translation = translation.Replace("$" + iFormatter, o != null ? o.ToString() : "");
                iFormatter++;
            }

            return (Telveren.Globals.DesignMode ? "" : "") + translation;
        }
    }
}
