/*
 * Holds process-wide settings in static members: the develop and production flag, timeout
 * shortening, the style provider and the resource path. The static constructor resets both flags
 * and creates a BasicStyleProvider. If that throws, the error is logged through Globals.Logger and
 * creation is tried once more. StyleSheet and OEM are read-only views: one is a fixed name, the
 * other is delegated to the provider.
 */
using System;
using Telveren.Gui.Styles;

namespace Telveren
{
    public class Environment
    {
        /// <summary>
        /// Flag for environment
        /// 	true: Develop
        /// 	false: Production
        /// </summary>
        public static bool IsDevelop = true;

        /// <summary>
        /// shorten timeouts for thgeir own device status (as emulation/development on bad device
        /// </summary>
        public static bool ShortenTimeouts = false;

		private static IStyleProvider _StyleProvider;
		public static IStyleProvider StyleProvider
		{
			get { return _StyleProvider; }
			set { _StyleProvider = value; }
		}

	    private static string _resourcePath;

	    public static string ResourcePath
	    {
		    get { return _resourcePath; }
		    set { _resourcePath = value; }
	    }
        public static string StyleSheet
        {
            get
            {
                // A fixed relative name; ResourcePath is not combined with it here.
                return @"style.css";
            }
        }

        [Obsolete("Superseded by setup.ini")]
        public static string OEM
        {
            get
            {
                // Delegates to StyleProvider; the private setter discards any value.
                return StyleProvider.OEM;
            }
            private set
            {
            }
        }

        static Environment()
        {
            // Runs on first use of the type and assigns the same values as the field initializers.
            IsDevelop = true;
            ShortenTimeouts = false;
            try
            {
                StyleProvider = new BasicStyleProvider();
            }
            catch (Exception ex)
            {
                // Touching Globals here runs its static constructor if it has not run yet, which
                // creates Logger.
                Globals.Logger.LogException(ex);
                StyleProvider = new BasicStyleProvider();
            }
        }
    }
}
