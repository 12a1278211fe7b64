/*
 * Builds an outgoing frame from an ordered list of procedure values, sends it through the shared
 * gauge port and reports whether a payload came back. SyncSend takes the global communication
 * lock, concatenates the bytes of the non-ignored values through ProduceByteArray, and passes them
 * with the recognition id to GaugePort.Instance.SendProtocol. It then strips the reply frame with
 * extractBytesReceived. Separately, each instance subscribes to the static Procedure.Received
 * event and, when a token equals its own id, raises OkReceived with the raw data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Telveren;
using RENRIDOR.Core.Application.Protocol;
using RENRIDOR.Core.Application.Protocol.Protocols;
using RENRIDOR.Core.Application.Hardware;

namespace RENRIDOR.Core.Application.Procedure
{
    public class ProcedureSender
    {
        /// <summary>
        /// Bit OR-ed into every recognition id, so a stored or returned id always has its high bit
        /// set; for example id 0x12 becomes 0x92.
        /// </summary>
        public const byte WRITE = 0x80;

        /// <summary>
        /// Passed to OkReceived subscribers; ProcedureOk simply mirrors LengthOk, which OnReceive
        /// sets to true only when the raw reply is exactly one byte long.
        /// </summary>
        public class OkReceivedEventArgs : EventArgs
        {
            public OkReceivedEventArgs( byte[] rawData, bool lengthOk )
            {
                RawData = rawData;
                LengthOk = lengthOk;
            }

            public byte[] RawData { get; set; }
            public bool LengthOk { get; set; }
            public bool ProcedureOk { get { return LengthOk; } }
        }

        /// <summary>
        /// Set after the first empty-Values warning so ProduceByteArray logs it once per instance
        /// rather than on every send.
        /// </summary>
        private bool _warningNoValues = false;

        //revcieved-indicator
        private byte recognitionId = 0;
        /// <summary>
        /// Backing delegate for OkReceived; it is read and changed only while holding
        /// OkReceivedSyncObject.
        /// </summary>
        private EventHandler<OkReceivedEventArgs> okReceived;
        private readonly Object _synclock = null;
        private readonly Object OkReceivedSyncObject = new Object();
        /// <summary>
        /// Set after the first wrong-length reply so OnReceive logs that info message once per
        /// instance.
        /// </summary>
        private bool _warningFalseLength = false;

        public string Name { get; set; }

        /// <summary>
        /// Every public constructor chains here, so each instance subscribes OnReceive to the
        /// static Procedure.Received event and starts with an empty Values list; an exception here
        /// is logged, not thrown.
        /// </summary>
        private ProcedureSender() //Hide Constructor
        {
            try
            {
                _synclock = new object();
                Procedure.Received += new System.EventHandler<RENRIDOR.Core.Application.Procedure.Procedure.ProcedureEventArgs>( OnReceive );

                Values = new List<IProcedureValue>();
                Name = "#Unnamed ProcedureSender#";
            }
            catch( Exception ex ) { Globals.Logger.LogException( ex ); }
        }

        /// <summary>
        /// Values are concatenated in list order, skipping those with Ignore set. For example, a
        /// byte 0x05 followed by a ushort 0x0102 yields {0x05,0x02,0x01} on a little-endian
        /// machine, because ProcedureValue.Produce uses BitConverter for non-byte types. With no
        /// values the result is an empty array.
        /// </summary>
        public byte[] ProduceByteArray()
        {
            if( _warningNoValues == false && Values.Count == 0 )
            {
                Globals.Logger.Warn( "No Values Configured. ProcedureSender ID: " + recognitionId.ToString("X2"));
                _warningNoValues = true;
            }

            //alle byte[] zusammenfügen
            byte[] result = new byte[ 0 ];
            Values.Where( v => !v.Ignore ).ToList().ForEach( value => result = result.Concat( value.Produce() ).ToArray() );

            return result;
        }

        /// <summary>
        /// The id passes through the RecognitionId setter, so the WRITE bit is added before it is
        /// stored.
        /// </summary>
        public ProcedureSender( string name, byte recognitionId )
            : this()
        {
            this.RecognitionId = recognitionId;
            Name = name;
        }

        /// <summary>
        /// The given list replaces the empty one from the private constructor; it is the caller's
        /// list object itself, so later changes to that list change what this sender produces.
        /// </summary>
        public ProcedureSender( string name, byte recognitionId, List<IProcedureValue> values )
            : this( name, recognitionId )
        {
            Values = values;
        }

        public List<IProcedureValue> Values { get; set; }

        /// <summary>
        /// Both setter and getter OR in WRITE, so reading back always returns the id with 0x80 set;
        /// that value is what incoming tokens are compared against and what SyncSend sends.
        /// </summary>
        public byte RecognitionId
        {
            get { return (byte) (recognitionId | WRITE); }
            set { recognitionId = (byte)(value | WRITE); }
        }

        /// <summary>
        /// Add and remove take the same lock that OnReceive holds while invoking, so a subscription
        /// change from another thread waits until a running notification finishes.
        /// </summary>
        public event EventHandler<OkReceivedEventArgs> OkReceived
        {
            add
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( OkReceivedSyncObject, ref lockTaken );
                    okReceived += value;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( OkReceivedSyncObject );
                }

            }
            remove
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( OkReceivedSyncObject, ref lockTaken );
                    okReceived -= value;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( OkReceivedSyncObject );
                }
            }
        }

        ManualResetEvent mRE_ProcedureSender = new ManualResetEvent( false );

        /// <summary>
        /// Runs for every Procedure.Received event and ignores those whose token differs from this
        /// sender's id, high bit included. Subscribers are called while the lock is held; Monitor
        /// is reentrant, so a handler may unsubscribe itself on the same thread. Exceptions from
        /// handlers are caught and logged by the outer catch.
        /// </summary>
        public void OnReceive( object sender, RENRIDOR.Core.Application.Procedure.Procedure.ProcedureEventArgs e )
        {
            try
            {
                // Okay, Receiver id the same => we received the answer
                if( e.Token == RecognitionId )
                {
                    EventHandler<OkReceivedEventArgs> handler;
                    bool lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter( OkReceivedSyncObject, ref lockTaken );
                        handler = okReceived;
                        if( handler != null )
                        {
                            handler( this, new OkReceivedEventArgs( e.RawData, e.RawData.Length == 1 ) );
                        }
                    }
                    finally
                    {
                        if( lockTaken )
                            System.Threading.Monitor.Exit( OkReceivedSyncObject );
                    }

                    // If length does not match the expected one (1 Byte), warning bit is set
                    if( ( ( 1 != e.RawData.Length )&& (_warningFalseLength == false) ))
                    {
                        Globals.Logger.Info( "Info Length Sender(ID: 0x" + recognitionId.ToString( "X2" ) + "): Should 1 - Is " + e.RawData.Length.ToString() );
                        _warningFalseLength = true;
                    }
                }
            }
            catch( Exception ex ) { Globals.Logger.LogException( ex ); }
        }

        /// <summary>
        /// Frame layout: byte 0 is the recognition id, bytes 1-2 are the payload length (high byte
        /// first), then the payload, then two trailing bytes that are not read. For example,
        /// {0x92,0x00,0x01,0x06,c,c} gives len 1 and returns {0x06}. Fewer than 5 bytes, or fewer
        /// than the stated payload and the five frame bytes, returns an empty array.
        /// </summary>
        public static byte[] extractBytesReceived( byte[] data )
        {
            byte[] resultArray = new byte[ 0 ];

            int dataPointer = 0;
            int resultPointer = 0;
            int len = 0;
            byte recognitionRead = 0;

            // Five bytes is the smallest possible frame: three header bytes and the two trailing
            // bytes around an empty payload.
            if( data.Length < 5 )
                return resultArray;

            recognitionRead = data[ dataPointer++ ];
            // The length is big-endian: header bytes 0x01,0x02 give len 258.
            len += data[ dataPointer++ ] << 8;
            len += data[ dataPointer++ ];

            if( data.Length < len + 5 ) //recognitionRead + length (3 Bytes)
                return resultArray;

            resultArray = new byte[ len ];

            // CRC is ignored

            for( resultPointer = 0; resultPointer < len; resultPointer++, dataPointer++ )
            {
                // The payload starts at index 3, right after the id and the two length bytes.
                resultArray[ resultPointer ] = data[ dataPointer ];
            }

            return resultArray;
        }

        /// <summary>
        /// Holds Globals.communicationSync for the whole send and receive, so exchanges that use
        /// that lock never overlap. Returns true only when the reply frame carries at least one
        /// payload byte; a short or malformed reply, or any exception, gives false and a debug log
        /// line.
        /// </summary>
        public bool SyncSend( long maxWaitTime = 1000, bool waitForAnswer = true )
        {
            bool result = false;

            try
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( Globals.communicationSync, ref lockTaken );
                    // ProduceByteArray runs inside the lock, so the Values are read at the moment
                    // of sending.
                    var receivedData = GaugePort.Instance.SendProtocol( RecognitionId, ProduceByteArray(), waitForAnswer );
                    receivedData = extractBytesReceived( receivedData );
                    result = receivedData.Length > 0;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( Globals.communicationSync );
                }
            }
            catch( Exception ex ) { Globals.Logger.LogException( ex ); }

            if( result == false )
                Globals.Logger.Debug( "No answer in ProcedureSender" );

            return result;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
