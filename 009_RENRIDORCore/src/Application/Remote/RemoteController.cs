namespace RENRIDOR.Core.Application.Remote
{
    /// <summary>
    /// Steuerung über die serielle Fernbedienung (PC). Die Startphase fragt nur IsRemote ab:
    /// Fehler gehen dann an die Gegenstelle statt auf den Bildschirm.
    /// </summary>
    public class RemoteController
    {
        private static RemoteController _Instance;
        public static RemoteController Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new RemoteController();
                return _Instance;
            }
        }

        /// <summary>
        /// true, solange eine Fernsteuerung aktiv ist.
        /// </summary>
        public bool Active { get; set; }

        public bool IsRemote()
        {
            return Active;
        }

        /// <summary>
        /// Remote lines sent and received are logged (command RemoteDebug).
        /// </summary>
        public bool Remote_Debug { get; set; }

        /// <summary>
        /// Remote control by the production (command RemoteSuperUserTelverenProduction): the
        /// procedures then skip their questions to the user.
        /// </summary>
        public bool SuperUser { get; set; }

        public bool IsRemoteSuperUser()
        {
            return Active && SuperUser;
        }
    }
}
