/*
 * Provides one shared digital output that writes only bit 6 of port A through the DigitalIO base
 * class. It is created on the first access of Instance and kept for later calls.
 */
using Briberen;
using Telveren;

namespace RENRIDOR.Core.Application.Hardware
{
    public class Port6 : DigitalIO
    {
        public static Port6 Instance
        {
            get
            {
                if (sm_Instance == null)
                {
                    sm_Instance = new Port6();
                }

                return sm_Instance;
            }
        }

        public Port6()
            : base(DigitalIOPort.PortA,
                   DigitalIOAccessMode.WriteOneBit,
                   DigitalIOPortA.Bit6)
        {
        }

        static private Port6 sm_Instance = null;
    }
}
