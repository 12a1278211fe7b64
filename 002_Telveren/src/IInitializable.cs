namespace Telveren
{
    /// <summary>
    /// A form that LazyForm initialises once right after creating it.
    /// </summary>
    public interface IInitializable
    {
        void Init();
    }
}
