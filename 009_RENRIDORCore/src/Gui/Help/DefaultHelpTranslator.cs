using Telveren.Help.Core;
using System.Reflection;
using System.Resources;

namespace RENRIDOR.Core.Gui.Help
{
    /// <summary>
    /// Looks up help texts in the RENRIDOR.Core.Texte resources of this assembly.
    /// </summary>
    public class DefaultHelpTranslator : IHelpTranslator
    {
        private ResourceManager _ResourceManager = new ResourceManager("RENRIDOR.Core.Texte",
            Assembly.GetExecutingAssembly());

        public string Translate(string key)
        {
            string result;
            
            result = _ResourceManager.GetString(key);
            // A missing key yields an empty string, never null.
            if (result != null)
            {
                return result;
            }
            else return string.Empty; // expecting entry in fallback column
        }
    }
}
