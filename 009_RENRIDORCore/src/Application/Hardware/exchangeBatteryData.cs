/*
 * Carries a snapshot of battery state in ten string properties, with no parsing, checking or
 * defaults. Each value is null until assigned, so readers must convert the text and handle null
 * themselves.
 */
namespace RENRIDOR.Core.Application.Hardware
{
    public class exchangeBatteryData
    {
        private string _batteryCharge;

        private string _batteryVoltage;

        private string _batteryCurrent;

        /// <summary>
        /// OnBattery, charging, IsFull and IsEmpty are stored as text, not bool, so their format is
        /// whatever the writer supplies.
        /// </summary>
        private string _onBattery;

        private string _charging;

        private string _isFull;

        private string _isEmpty;

        private string _batteryCount;

        /// <summary>
        /// Kept apart from IsFull; nothing in this class links the two values.
        /// </summary>
        private string _akkuFull;

        private string _nennkapazitaet;

        public string BatteryCharge
        {
            get { return _batteryCharge; }
            set { _batteryCharge = value; }
        }

        public string BatteryVoltage
        {
            get { return _batteryVoltage; }
            set { _batteryVoltage = value; }
        }

        public string BatteryCurrent
        {
            get { return _batteryCurrent; }
            set { _batteryCurrent = value; }
        }

        public string OnBattery
        {
            get { return _onBattery; }
            set { _onBattery = value; }
        }

        /// <summary>
        /// The names charging and akku_full break the casing of the other members; any code that
        /// refers to them by name must use them as written.
        /// </summary>
        public string charging
        {
            get { return _charging; }
            set { _charging = value; }
        }

        public string IsFull
        {
            get { return _isFull; }
            set { _isFull = value; }
        }

        public string IsEmpty
        {
            get { return _isEmpty; }
            set { _isEmpty = value; }
        }

        public string BatteryCount
        {
            get { return _batteryCount; }
            set { _batteryCount = value; }
        }

        public string akku_full
        {
            get { return _akkuFull; }
            set { _akkuFull = value; }
        }

        public string Nennkapazitaet
        {
            get { return _nennkapazitaet; }
            set { _nennkapazitaet = value; }
        }
    }
}
