namespace Telveren
{
    /// <summary>
    /// Input mask of an edited value: checks a typed text and cleans it up.
    /// </summary>
    public interface IMask
    {
        bool Match(string aspirant);
        string Sanitize(string aspirant);
    }
}
