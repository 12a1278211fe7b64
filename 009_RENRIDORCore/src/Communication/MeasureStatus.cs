namespace RENRIDOR.Core.Communication
{
    /// <summary>
    /// Bits of mess_status in the control block the measuring board answers (Procedure.ControlValues).
    /// </summary>
    public enum MeasureStatus : byte
    {
        /// <summary>Over range: the measured value exceeds the measuring range (the bit 8 the procedures test).</summary>
        MSTAT_MEAS_SCW = 0x08
    }
}
