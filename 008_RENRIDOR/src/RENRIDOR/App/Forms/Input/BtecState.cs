namespace RENRIDOR.App.Forms.Input
{
    /// <summary>
    /// Zustand einer Datenbank gegenüber der Cloud (Liste in BtecDBForm).
    /// </summary>
    public enum BtecState
    {
        unknown,
        modified,
        downloaded,
        uploaded,
        unchanged
    }
}
