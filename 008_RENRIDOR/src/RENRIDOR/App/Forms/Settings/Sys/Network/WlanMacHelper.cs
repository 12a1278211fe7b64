/*
 * Gets an adapter address from a native call, which fills an int array, and formats the first six
 * values as hyphen-separated uppercase hex pairs.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;


namespace RENRIDOR.App.Forms.Settings.Sys.Network
{
    class WlanMacHelper
    {
        [DllImport("WLANMACDLL1.dll", EntryPoint = "getAdaptMAC")]
        private static extern int getAdaptMAC(int[] len);
            

        public string MACAdresse
        {
            get
            {  
                // Starts as the builder's initial capacity, then is reused as the count of values
                // printed.
                int fNumMAC = 248;
                int[] numMAC = new int[20];
	            System.Text.StringBuilder strMAC = new System.Text.StringBuilder(fNumMAC);
	            getAdaptMAC(numMAC);

                fNumMAC = 6;

	            for(int i = 0; i < fNumMAC; ++i) 
	            {
		            // Each value prints as at least two uppercase hex digits, so 10 becomes 0A and
		            // 255 becomes FF.
		            String hex2 = String.Format("{0:X2}", numMAC[i]);
		            strMAC.Append(hex2);

		            if(i < fNumMAC - 1) strMAC.Append("-");
	            }

	            return strMAC.ToString();
            }
            set
            {
            }
            
        }
    }
}
