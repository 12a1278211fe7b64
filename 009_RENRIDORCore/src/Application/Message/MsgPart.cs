/*
 * Marks a property as one part of a message and holds the settings for that part, which
 * MessageType reads. A static table, filled once before the class is first used, maps nine numeric
 * primitive types to converters. Each instance takes a sequence number from a shared static
 * counter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RENRIDOR.Core.Application.Message
{
    [AttributeUsage( AttributeTargets.Property )]
    public class MsgPart : Attribute
    {
        /// <summary>
        /// Shared by all instances and advanced on each construction; nothing here resets it.
        /// </summary>
        public static int Counter = 0;

        public static Dictionary<Type, ITypeConverter> SupportedTypes { get; set; }

        static MsgPart()
        {
            Dictionary<Type, ITypeConverter> supportedTypes = new Dictionary<Type, ITypeConverter>();
            supportedTypes.Add( typeof( byte ), new ByteTypeConverter() );
            supportedTypes.Add( typeof( UInt16 ), new UInt16TypeConverter() );
            supportedTypes.Add( typeof( UInt32 ), new UInt32TypeConverter() );
            supportedTypes.Add( typeof( UInt64 ), new UInt64TypeConverter() );
            supportedTypes.Add( typeof( Int16 ), new Int16TypeConverter() );
            supportedTypes.Add( typeof( Int32 ), new Int32TypeConverter() );
            supportedTypes.Add( typeof( Int64 ), new Int64TypeConverter() );
            supportedTypes.Add( typeof( float ), new FloatTypeConverter() );
            supportedTypes.Add( typeof( double ), new DoubleTypeConverter() );
            SupportedTypes = supportedTypes;
        }

        private PropertyInfo _propertyInfo;
        /// <summary>
        /// Attribute usage does not set this; MessageType.Init assigns the property the attribute
        /// was found on.
        /// </summary>
        public PropertyInfo PropertyInfo
        {
            get { return _propertyInfo; }
            set { _propertyInfo = value; }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private String _calcSizeMeth;
        public String CalcSizeMeth
        {
            get { return _calcSizeMeth; }
            set { _calcSizeMeth = value; }
        }

        private bool _isLittleEndian;
        public bool IsLittleEndian
        {
            get { return _isLittleEndian; }
            set { _isLittleEndian = value; }
        }

        private int _id;
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public MsgPart()
        {
            // Post-increment: the first MsgPart built gets Id 0 and leaves Counter at 1, the next
            // gets Id 1, and so on.
            Id = Counter++;
            // These are only defaults; named arguments in an attribute usage are assigned after
            // this constructor runs and so override them.
            Name = null;
            CalcSizeMeth = null;
            IsLittleEndian = false;
        }
    }
}
