namespace Telveren.Core.Sound
{
    /// <summary>
    /// Signal tone after a test step.
    /// </summary>
    public enum SoundType
    {
        Pass,
        Fail
    }
}
