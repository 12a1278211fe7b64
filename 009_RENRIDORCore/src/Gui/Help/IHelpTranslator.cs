namespace RENRIDOR.Core.Gui.Help
{
    /// <summary>
    /// Source of the help texts by key.
    /// </summary>
    public interface IHelpTranslator
    {
        string Translate(string key);
    }
}
