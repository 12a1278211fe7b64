namespace Briberen.STSystem
{
    /// <summary>
    /// Test bits of the touch current test (IBer) by measuring method; the same bits as the IBER
    /// choices of the test bit mask (RENRIDOR.Core TestBitMask.TestChoice.IBER_*).
    /// </summary>
    public enum eDatex_Steuerbit1 : ulong
    {
        /// <summary>Difference current (IBER Diff.)</summary>
        IBKorrektur = 1UL << 9,
        /// <summary>Direct measurement (IBER Dir.)</summary>
        IB = 1UL << 10,
        /// <summary>Alternative leakage current (IBER Ers.)</summary>
        IA = 1UL << 11,
        /// <summary>Clamp (IBER Zange)</summary>
        Haenkeln = 1UL << 12,
        /// <summary>Three phases (IBER 3 Phasen)</summary>
        DreiPhasenPowercheck = 1UL << 54,
        /// <summary>CEE line adapter (IBER CEE-Leitungsadapter)</summary>
        IA_MessAdapter3 = 1UL << 59
    }
}
