/*
 * Collects help categories from the data manager, keyed by their Name, and a table of setup values
 * used as placeholders when help texts are translated. The constructor needs Globals.DataManager
 * and SetupObject.Instance to be ready. The static Translate creates an instance on first use, so
 * Params exist before a fallback key is translated.
 */
using Telveren;
using Telveren.Help.Core;
using RENRIDOR.Core.Application;
using RENRIDOR.Core.Model.Admin;
using System.Collections.Generic;
using System.Resources;

namespace RENRIDOR.Core.Gui.Help
{
    public class Help
    {
        /// <summary>
        /// Each constructor call overwrites this, so the most recently built Help is the one used.
        /// </summary>
        public static Help Instance { get; set; }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so two categories with the same Name make the
        /// constructor fail.
        /// </summary>
        private Dictionary<string, HelpCategory> _HelpCategories = new Dictionary<string, HelpCategory>();

        /// <summary>
        /// Placeholder name to value. Every entry stored here is a string.
        /// </summary>
        public Dictionary<string, object> Params = new Dictionary<string, object>();

        public static IHelpTranslator HelpTranslator = new DefaultHelpTranslator();

        public Help()
        {
            Instance = this;
            var allCategories = Globals.DataManager.GetAll<HelpCategory>();
            foreach (var category in allCategories)
            {
                _HelpCategories.Add(category.Name, category);
            }

            //add all params
            //strings
            Params["Hersteller"] = SetupObject.Instance.Name;
            Params["TypA"] = SetupObject.Instance.TypA;
            Params["TypB"] = SetupObject.Instance.TypB;
            Params["TeilenummerA"] = SetupObject.Instance.TeilenummerA;
            Params["TeilenummerB"] = SetupObject.Instance.TeilenummerB;
            Params["Telefonnummer"] = SetupObject.Instance.Telefonnummer;
            Params["Fax"] = SetupObject.Instance.Fax;
            Params["Email"] = SetupObject.Instance.Email;
            Params["Internet"] = SetupObject.Instance.Internet;
            //ints
            Params["Nennkapazität"] = SetupObject.Instance.Nennkapazität.ToString();
            //Url
            Params["UpdateURL"] = SetupObject.Instance.updateURL;
        }

        /// <summary>
        /// Shortcut into the HelpCategory Dictionary. Let's you use a Category by its name.
        /// </summary>
        /// <param name="categoryName"></param>
        /// <returns></returns>
        public HelpCategory GetCategory(string categoryName)
        {
            HelpCategory category = null;
            // A null or unknown name yields null rather than throwing.
            if (categoryName != null && _HelpCategories.ContainsKey(categoryName))
            {
                category = _HelpCategories[categoryName];
            }
            return category;
        }

        /// <summary>
        /// A category with a FallbackKey is translated with Params filled in. A category without
        /// one returns its Name unchanged. The category must not be null.
        /// </summary>
        public static string Translate(HelpCategory category)
        {
            if (!string.IsNullOrEmpty(category.FallbackKey))
            {
                if (Instance == null)
                {
                    Instance = new Help();
                }
                return Globals.Translator.Translate(category.FallbackKey, Instance.Params);
            }
            else return category.Name;
        }
    }
}
