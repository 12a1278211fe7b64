/*
 * Holds one typed field of a procedure frame and converts it to and from bytes. Produce turns the
 * current Value into bytes: the array itself for byte[], one byte for byte, BitConverter.GetBytes
 * otherwise. Consume reads Size bytes at an offset back into Value, choosing a BitConverter call
 * by T. Initial keeps a reset value: Clear and SetToDefault copy it into Value, and SetInitial
 * copies Value into it. Accessors and these methods take a per-instance lock that is reentrant, so
 * their nested property calls do not deadlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using Telveren;

namespace RENRIDOR.Core.Application.Procedure
{
    public class ProcedureValue<T> : IProcedureValue
    {
        /// <summary>
        /// Value and Initial get the same argument; for a byte[] T this is one array object, so
        /// bytes that Consume writes into it are seen through Initial too.
        /// </summary>
        public ProcedureValue( T value )
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                Value = value;
                Initial = value;
                Name = "#unnamed#";
            }
            finally
            {
                if( lockTaken )
                    System.Threading.Monitor.Exit( ProcedureValueSyncObject );
            }
        }

        /// <summary>
        /// Per-instance lock guarding the backing fields; field initialisers run before any
        /// constructor body, so the constructors can already lock on it.
        /// </summary>
        readonly Object ProcedureValueSyncObject = new Object();

        public int CreateID { get; private set; }

        /// <summary>
        /// Static in a generic class, so each closed type such as ProcedureValue&lt;int&gt; and
        /// ProcedureValue&lt;float&gt; counts from 0 on its own. Only the named constructors take a
        /// number; the single-argument constructor leaves CreateID at 0.
        /// </summary>
        private static int CreatorID = 0;

        public ProcedureValue( T value, string name )
            : this( value )
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                Name = name;
                // Ident starts as a copy of the name and can later be set separately.
                Ident = name;
                this.CreateID = CreatorID++;
                Comment = "";
            }
            finally
            {
                if( lockTaken )
                    System.Threading.Monitor.Exit( ProcedureValueSyncObject );
            }
        }

        /// <summary>
        /// Ignore is set after the named constructor has run, so a value can be created already
        /// excluded from outgoing frames.
        /// </summary>
        public ProcedureValue( T value, string name, Boolean ignore )
            : this( value, name )
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                Ignore = ignore;
            }
            finally
            {
                if( lockTaken )
                    System.Threading.Monitor.Exit( ProcedureValueSyncObject );
            }
        }

        /// <summary>
        /// Untyped access for callers that do not know T. The setter unboxes with (T), so a boxed
        /// value of another type, for example a boxed int given to a ProcedureValue&lt;long&gt;,
        /// throws InvalidCastException, and null for a value-type T throws NullReferenceException.
        /// </summary>
        public Object Val
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    return Value;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    Value = (T) value;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
        }


        private T _Initial { get; set; }
        public T Initial
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    return _Initial;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    _Initial = value;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
        }

        /// <summary>
        /// Current field content: Produce sends it and Consume overwrites it; the _Value behind it
        /// is only touched under the lock.
        /// </summary>
        private T _Value { get; set; }
        public T Value
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    return _Value;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    _Value = value;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
        }

        /// <summary>
        /// When true, ProcedureSender.ProduceByteArray leaves this value out of the outgoing bytes.
        /// </summary>
        private Boolean _Ignore = false;
        public Boolean Ignore
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    return _Ignore;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    _Ignore = value;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
        }

        private string name = "";
        public string Name
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    return name;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    name = value;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
        }

        private string _Ident { get; set; }
        public string Ident
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    return _Ident;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                    _Ident = value;
                }
                finally
                {
                    if( lockTaken )
                        System.Threading.Monitor.Exit( ProcedureValueSyncObject );
                }
            }
        }

        public string Comment { get; set; }

        /// <summary>
        /// Returns Size whether or not anything was read, so a caller advancing its offset by the
        /// result moves past this field even when the buffer was too short or the type unsupported.
        /// Example: a ushort at offset 2 in {0x00,0x00,0x34,0x12} reads 0x1234 on a little-endian
        /// machine and returns 2.
        /// </summary>
        public int Consume( byte[] bytes, int offset )
        {
            bool consumed = false;
            int size = Size;

            // A buffer too short for this field leaves Value unchanged.
            if( bytes.Length >= size + offset ) //is there enough data to consume?
            {
                //convert bytes into some type using BitConverter
                var converterType = typeof( System.BitConverter );

                // Float
                if( typeof( T ) == typeof( float ) || typeof( T ) == typeof( Single ) || typeof( T ) == typeof( float ) )
                {
                    // The (T)(object) cast stores the concrete BitConverter result in the generic
                    // Value; it succeeds because the condition above checked that T is exactly
                    // that type.
                    Value = (T) (object) System.BitConverter.ToSingle( bytes, offset );
                    consumed = true;
                }
                // Double
                else if( typeof( T ) == typeof( double ) || typeof( T ) == typeof( Double ) )
                {
                    Value = (T) (object) System.BitConverter.ToDouble( bytes, offset );
                    consumed = true;
                }
                // Int16
                else if( typeof( T ) == typeof( short ) || typeof( T ) == typeof( Int16 ) || typeof( T ) == typeof( short ) )
                {
                    Value = (T) (object) System.BitConverter.ToInt16( bytes, offset );
                    consumed = true;
                }
                // Int32
                else if( typeof( T ) == typeof( int ) || typeof( T ) == typeof( Int32 ) || typeof( T ) == typeof( int ) )
                {
                    Value = (T) (object) System.BitConverter.ToInt32( bytes, offset );
                    consumed = true;
                }
                // Int64
                else if( typeof( T ) == typeof( long ) || typeof( T ) == typeof( Int64 ) || typeof( T ) == typeof( long ) )
                {
                    Value = (T) (object) System.BitConverter.ToInt64( bytes, offset );
                    consumed = true;
                }
                // UInt16
                else if( typeof( T ) == typeof( ushort ) || typeof( T ) == typeof( UInt16 ) || typeof( T ) == typeof( ushort ) )
                {
                    Value = (T) (object) System.BitConverter.ToUInt16( bytes, offset );
                    consumed = true;
                }
                // UInt32
                else if( typeof( T ) == typeof( uint ) || typeof( T ) == typeof( UInt32 ) || typeof( T ) == typeof( uint ) )
                {
                    Value = (T) (object) System.BitConverter.ToUInt32( bytes, offset );
                    consumed = true;
                }
                // UInt64
                else if( typeof( T ) == typeof( ulong ) || typeof( T ) == typeof( UInt64 ) || typeof( T ) == typeof( ulong ) )
                {
                    Value = (T) (object) System.BitConverter.ToUInt64( bytes, offset );
                    consumed = true;
                }
                // byte[]
                else if( typeof( T ) == typeof( byte[] ) || typeof( T ) == typeof( Byte[] ) || typeof( T ) == typeof( byte[] ) )
                {
                    // The bytes are written into the array already held in Value, whose length is
                    // Size, so Value must be a preallocated array of the expected length; a null
                    // Value fails earlier, when Size reads its length.
                    for( int i = 0; i < size; i++ )
                    {
                        ( (byte[]) (object) Value )[ i ] = bytes[ i + offset ];
                    }
                    consumed = true;
                }
                //byte
                else if( typeof( T ) == typeof( byte ) || typeof( T ) == typeof( byte ) || typeof( T ) == typeof( byte ) )
                {
                    // A single byte needs no conversion; Size is 1 here, so only bytes[offset] is
                    // read.
                    Value = (T) (object) bytes[ offset ];
                    consumed = true;
                }
                else
                {
                    // Fallback for other types: takes the first public BitConverter method, in the
                    // order GetMethods returns them, whose return type is T and whose name starts
                    // with "To", and calls it with (bytes, offset).
                    MethodInfo[] methodInfos = converterType.GetMethods();
                    IEnumerable<MethodInfo> results = methodInfos.Where(
                        key => key.ReturnType == typeof( T ) );
                    foreach( var method in results )
                    {
                        if( method.Name.StartsWith( "To" ) )
                        {
                            Value = (T) method.Invoke( null, new object[] { bytes, offset } );
                            consumed = true;
                            break;
                        }
                    }
                }
            }

            // An unsupported type or a too-short buffer is logged only when communication logging
            // is enabled.
            if( !consumed && Globals.LOGGING_Communication_Enabled )
            { Globals.Logger.Debug( "Type " + typeof(T).FullName +" not found in Consume!" ); }

            return size;
        }

        /// <summary>
        /// For byte[] the returned array is Value itself, not a copy, so a caller changing it
        /// changes Value. Other types go through the BitConverter.GetBytes overload taking T; for
        /// example an int 258 gives {0x02,0x01,0x00,0x00} on a little-endian machine.
        /// </summary>
        public byte[] Produce()
        {
            byte[] result = null;

            if( Value is byte[] )
            {
                result = (byte[]) (object) Value;
            }
            else if( Value is byte )
            {
                result = new byte[ 1 ];
                result[ 0 ] = (byte) (object) Value;
            }
            else
            {
                var methodObj = typeof( BitConverter ).GetMethod( "GetBytes", new Type[] { typeof( T ) } );
                methodObj.Invoke( null, new object[] { Value } );

                result = (byte[]) methodObj.Invoke( null, new object[] { Value } );
            }

            // A null or empty result is still returned, after a warning.
            if( result == null || result.Length == 0 )
            {
                Globals.Logger.Warn( "Type " + typeof( T ).FullName + " produces invalid byte[]!" );
            }

            return result;
        }

        /// <summary>
        /// For byte[] the size is the current array length, so it follows whatever array Value
        /// holds; for other types it is the marshalled size of T, such as 4 for int. Consume uses
        /// it both to check the buffer length and as its return value.
        /// </summary>
        public virtual int Size
        {
            get
            {
                int result = 0;
                if( typeof( T ) == typeof( byte[] ) )
                {
                    result = ( (byte[]) (object) Value ).Length;
                }
                else
                {
                    result = System.Runtime.InteropServices.Marshal.SizeOf( typeof( T ) );
                }

                if( result <= 0 ) //size of valuetype return 0 when fails - and was most-proabbly not called correctly
                {
                    Globals.Logger.Warn( "Type " + typeof( T ).FullName + " with invalid Size (Type <= 0)" );
                }
                return result;
            }
        }

        #region ::Formatting::

        /// <summary>
        /// Clear and SetToDefault do the same thing; for byte[] they copy the array reference, not
        /// its contents.
        /// </summary>
        public void Clear()
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                Value = Initial;
            }
            finally
            {
                if( lockTaken )
                    System.Threading.Monitor.Exit( ProcedureValueSyncObject );
            }
        }

        public void SetToDefault()
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                Value = Initial;
            }
            finally
            {
                if( lockTaken )
                    System.Threading.Monitor.Exit( ProcedureValueSyncObject );
            }
        }

        /// <summary>
        /// Makes the current Value the one that Clear and SetToDefault later restore.
        /// </summary>
        public void SetInitial()
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter( ProcedureValueSyncObject, ref lockTaken );
                Initial = Value;
            }
            finally
            {
                if( lockTaken )
                    System.Threading.Monitor.Exit( ProcedureValueSyncObject );
            }
        }

        /// <summary>
        /// Floats print with three decimals; every other type, double included, prints its Produce
        /// bytes as hex, as 8-bit binary groups and as ASCII, with the name right-aligned in 40
        /// columns. Example: a byte 0x0A shows hex 0x0A, binary "b 00001010 " and ASCII "[0A]".
        /// </summary>
        public override string ToString()
        {
            string result = "";

            if( typeof( T ) == typeof( float ) )
            {
                result = String.Format( "{0,40}: {1,10}", Name, ((float)(object)Value).ToString( "0.000" ) );
            }
            else
            {
                byte[] res = Produce();

                string hex = "0x";
                string bin = "b ";
                string ascii = null;

                try
                {
                    ascii = new System.Text.ASCIIEncoding().GetString( res, 0, res.Length );
                    // Control characters such as CR or LF are replaced by their hex code in
                    // brackets so the text stays on one line; ASCIIEncoding has already turned
                    // bytes above 0x7F into '?'.
                    ascii = System.Text.RegularExpressions.Regex.Replace( ascii, @"\p{Cc}", a => String.Format( "[{0:X2}]", (byte) a.Value[ 0 ] ) );
                }
                catch( Exception ex ) { Globals.Logger.LogException( ex ); }

                for( int i = 0; i < res.Length; i++ )
                {
                    hex += res[ i ].ToString( "X2" );
                    bin += Convert.ToString( res[ i ], 2 ).PadLeft( 8, '0' ) + " ";
                }

                result = String.Format( "{0,40}: {1,10} - {2} - '{3}'", Name, hex, bin, ascii != null ? ascii : "" );
            }

            return result;
        }

        #endregion
    }
}
