/*
 * Beeps by starting the external Beeper.exe with the repetition count and duration as its two
 * arguments, and only while beeping is switched on in the active system data. The shared instance
 * is created on first use and can be replaced through the setter.
 */
using System.Diagnostics;
using Telveren;
using RENRIDOR.Core.Model.UserDB;

namespace RENRIDOR.Core.Application.Hardware
{
    public class Beeper
    {
                       
        static private Beeper sm_Instance = null;
        
        
        public static Beeper Instance
        {
            get
            {
                if (sm_Instance == null)
                {
                    sm_Instance = new Beeper();
                }

                return sm_Instance;
            }
            set
            {
                sm_Instance = value;
            }
        }

        public Beeper()
        {           
        }

        /// <summary>
        /// With the defaults, repetitions is 0 and time is 500, so the program is started with the
        /// arguments "0 500".
        /// </summary>
        public void DoBeep(int repetitions = 0, int time = 500)
        {
            if (SystemData.Active.Beep) Process.Start("/FFSDISK/startup/Programm/Beeper.exe", repetitions.ToString() + " " + time.ToString());  
        }

        public void DoBeep(Telveren.Core.Sound.SoundType sound, int time)
        {
            // A passed test beeps once, a failed one three times.
            DoBeep(sound == Telveren.Core.Sound.SoundType.Pass ? 1 : 3, time);
        }
    }
}
