/*
 * Groups eleven message objects (system values, thresholds and timings) into one message and
 * checks that the gauge reports them consistently. The constructor copies each part's static
 * Instance, so every part must be constructed before this object, or the matching property stays
 * null. InitialThresholds then sends each part's DefaultThreshold read request one at a time and
 * concatenates the parts' byte streams. It then makes one combined read through this object's own
 * socket. The combined bytes must equal the concatenation exactly; any failed send or difference
 * throws.
 */
using System;
using System.Linq;
using RENRIDOR.Core.Application.Message;

namespace RENRIDOR.Core.Application.GaugeMessage
{
    public class AllThresholds : MessageObject
    {
        /// <summary>
        /// Holds the most recently constructed AllThresholds. Each constructor call overwrites it,
        /// so a second instance replaces the first for every caller of Instance.
        /// </summary>
        private static AllThresholds _Instance;

        public static AllThresholds Instance
        {
            get { return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>
        /// Socket for the combined read in InitialThresholds. The constructor creates it with this
        /// object as its owner.
        /// </summary>
        STSocket _Socket;
        public STSocket Socket
        {
            get { return _Socket; }
            set { _Socket = value; }
        }

        private SystemValues _SystemValues;
        /// <summary>
        /// Each [MsgPart] property below is one component of this message. InitialThresholds
        /// expects this object's ByteStream, after the combined read, to match the parts' streams
        /// concatenated in the order used there.
        /// </summary>
        [MsgPart]
        public SystemValues SystemValues
        {
            get { return _SystemValues; }
            set { _SystemValues = value; }
        }

        private RPEThreshold _RPE;
        [MsgPart]
        public RPEThreshold RPE
        {
            get { return _RPE; }
            set { _RPE = value; }
        }

        private RISOThreshold _RISO;
        [MsgPart]
        public RISOThreshold RISO
        {
            get { return _RISO; }
            set { _RISO = value; }
        }

        private IABLThreshold _IAbl;
        [MsgPart]
        public IABLThreshold IAbl
        {
            get { return _IAbl; }
            set { _IAbl = value; }
        }

        private IBERThreshold _IBer;
        [MsgPart]
        public IBERThreshold IBer
        {
            get { return _IBer; }
            set { _IBer = value; }
        }

        private UAThreshold _UA;
        [MsgPart]
        public UAThreshold UA
        {
            get { return _UA; }
            set { _UA = value; }
        }


        private KabelThreshold _Kabel;
        [MsgPart]
        public KabelThreshold Kabel
        {
            get { return _Kabel; }
            set { _Kabel = value; }
        }

        private PRCDThreshold _PRCD;
        [MsgPart]
        public PRCDThreshold PRCD
        {
            get { return _PRCD; }
            set { _PRCD = value; }
        }

        private Timings _Timings;
        [MsgPart]
        public Timings Timings
        {
            get { return _Timings; }
            set { _Timings = value; }
        }

        private PRCDDCThreshold _PRCDDC;
        [MsgPart]
        public PRCDDCThreshold PRCDDC
        {
            get { return _PRCDDC; }
            set { _PRCDDC = value; }
        }

        private EVThreshold _EV;
        [MsgPart]
        public EVThreshold EV
        {
            get { return _EV; }
            set { _EV = value; }
        }

        /// <summary>
        /// Registers itself as Instance, then copies each part's current singleton. A part that has
        /// not been constructed yet is captured as null, and InitialThresholds then fails with a
        /// null reference when it reaches that part.
        /// </summary>
        public AllThresholds()
        {
            Instance = this;


            this.SystemValues = SystemValues.Instance;
            this.RPE = RPEThreshold.Instance;
            this.RISO = RISOThreshold.Instance;
            this.IAbl = IABLThreshold.Instance;
            this.IBer = IBERThreshold.Instance;
            this.UA = UAThreshold.Instance;
            this.Kabel = KabelThreshold.Instance;
            this.PRCD = PRCDThreshold.Instance;
            this.Timings = Timings.Instance;
            this.PRCDDC = PRCDDCThreshold.Instance;
            this.EV = EVThreshold.Instance;

            // The numeric argument is passed to STSocket as given, together with this object.
            this.Socket = new STSocket(29, this);
        }

        /// <summary>
        /// Returns normally only when every read succeeds and the combined bytes agree with the
        /// individual ones. Otherwise it throws at the first failure, and no further requests are
        /// sent after that point.
        /// </summary>
        public void InitialThresholds()
        {
            byte[] txsent = null;
            byte[] rxrec = null;

            // Each SyncSend is given 1000, and a false result aborts with a bare Exception. The
            // exception has no message, so the part that failed can only be told from the stack
            // trace.
            if (!SystemValues.DefaultThreshold.ReadRequest.SyncSend(1000)) throw new Exception();
            // A newly created, never-signalled event always times out, so this is a fixed 10 ms
            // pause between consecutive requests.
            new System.Threading.ManualResetEvent(false).WaitOne(10);
            if (!RPE.DefaultThreshold.ReadRequest.SyncSend(1000)) throw new Exception();
            new System.Threading.ManualResetEvent(false).WaitOne(10);
            if (!RISO.DefaultThreshold.ReadRequest.SyncSend(1000)) throw new Exception();
            new System.Threading.ManualResetEvent(false).WaitOne(10);
            if (!IAbl.DefaultThreshold.ReadRequest.SyncSend(1000)) throw new Exception();
            new System.Threading.ManualResetEvent(false).WaitOne(10);
            if (!IBer.DefaultThreshold.ReadRequest.SyncSend(1000)) throw new Exception();
            new System.Threading.ManualResetEvent(false).WaitOne(10);
            if (!UA.DefaultThreshold.ReadRequest.SyncSend(1000)) throw new Exception();
            new System.Threading.ManualResetEvent(false).WaitOne(10);
            if (!Kabel.DefaultThreshold.ReadRequest.SyncSend(1000)) throw new Exception();
            new System.Threading.ManualResetEvent(false).WaitOne(10);
            if (!PRCD.DefaultThreshold.ReadRequest.SyncSend(1000)) throw new Exception();
            new System.Threading.ManualResetEvent(false).WaitOne(10);
            if (!Timings.DefaultThreshold.ReadRequest.SyncSend(1000)) throw new Exception();
            new System.Threading.ManualResetEvent(false).WaitOne(10);
            if (!PRCDDC.DefaultThreshold.ReadRequest.SyncSend(1000)) throw new Exception();
            new System.Threading.ManualResetEvent(false).WaitOne(10);
            if (!EV.DefaultThreshold.ReadRequest.SyncSend(1000)) throw new Exception();
            new System.Threading.ManualResetEvent(false).WaitOne(10);

            // Builds the expected bytes from the individually read parts before the combined read.
            // The order here must match the order in which the combined message lays them out.
            txsent = SystemValues.ByteStream
                .Concat(RPE.ByteStream)
                .Concat(RISO.ByteStream)
                .Concat(IAbl.ByteStream)
                .Concat(IBer.ByteStream)
                .Concat(UA.ByteStream)
                .Concat(Kabel.ByteStream)
                .Concat(PRCD.ByteStream)
                .Concat(Timings.ByteStream)
                .Concat(PRCDDC.ByteStream)
                .Concat(EV.ByteStream)
                .ToArray();


            // The single combined read. After it succeeds, this object's ByteStream is compared
            // against txsent.
            if (!Socket.ReadRequest.SyncSend(1000))
                throw new Exception();


            rxrec = this.ByteStream;

            // A length mismatch throws before the loop, which also keeps every index in range for
            // rxrec.
            if (txsent.Length != rxrec.Length) throw new Exception();

            int length = txsent.Length;
            for (int i = 0; i < txsent.Length; i++)
            {
                // Reports the first differing index. For example, it reports a[3] = 5; b[3] = 7
                // when byte 3 was 5 in the concatenated parts and 7 in the combined reply.
                if (txsent[i] != rxrec[i]) throw new Exception("Byte is not Equal -> a[" + i + "] = " + txsent[i] + "; b[" + i + "] = " + rxrec[i]);
            }
        }
    }
}
