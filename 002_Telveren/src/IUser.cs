namespace Telveren
{
    /// <summary>
    /// The signed-in user as the framework sees it.
    /// </summary>
    public interface IUser
    {
        bool IsAdmin { get; }
    }
}
