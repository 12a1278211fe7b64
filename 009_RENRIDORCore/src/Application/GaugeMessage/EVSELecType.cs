namespace RENRIDOR.Core.Application.GaugeMessage
{
    /// <summary>
    /// Kind of EV supply equipment at the tester (compared with Procedure.EvType).
    /// </summary>
    public static class EVSELecType
    {
        /// <summary>No EV supply equipment attached.</summary>
        public const int No_EV = 0;
    }
}
