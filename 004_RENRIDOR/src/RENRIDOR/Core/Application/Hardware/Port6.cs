/*
 * Gives the program one shared DigitalIO opened with read and write access on device "DIO1:", with
 * its file pointer moved by port A6, created on first use of Instance.
 */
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
        private static Port6 sm_Instance = null;

        public Port6()
            : base(DigitalIOPort.DIO1, (DigitalIOAccessMode)(DigitalIOAccessMode.GENERIC_READ | DigitalIOAccessMode.GENERIC_WRITE), DigitalIOPortA.PORTA6)
        {         
        }
    }
}
