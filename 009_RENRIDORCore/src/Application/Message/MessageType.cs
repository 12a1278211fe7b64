/*
 * Builds a map of the properties on one type that carry a MsgPart attribute, keyed by property.
 * The constructor stores the type, creates an empty map and runs Init at once, so MsgParts is
 * already filled when construction returns. Each attribute found is also linked back to its
 * property.
 */
using Telveren;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RENRIDOR.Core.Application.Message
{
    public class MessageType
    {
        private Type _type;
        public Type Type
        {
            get { return _type; }
            private set { _type = value; }
        }

        private Dictionary<PropertyInfo, MsgPart> _msgParts;
        public Dictionary<PropertyInfo, MsgPart> MsgParts
        {
            get { return _msgParts; }
            private set { _msgParts = value; }
        }

        public MessageType( Type type )
        {
            Type = type;
            MsgParts = new Dictionary<PropertyInfo, MsgPart>();

            Init();
        }

        /// <summary>
        /// Scans public and non-public instance properties, with inherited attributes included. A
        /// failure on any property is logged and rethrown, wrapped with that property's name.
        /// Calling Init a second time adds keys that are already present, which Dictionary.Add
        /// rejects, so that call fails through the same path.
        /// </summary>
        public void Init()
        {
            PropertyInfo[] infos = Type.GetProperties( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );
            foreach ( var info in infos )
            {
                try
                {
                    foreach ( Attribute attrib in info.GetCustomAttributes( true ) )
                        if ( attrib is MsgPart )
                        {
                            ( attrib as MsgPart ).PropertyInfo = info;
                            MsgParts.Add( info, attrib as MsgPart );
                        }
                }
                catch ( Exception e )
                {
                    Globals.Logger.LogException( e );
                    throw new Exception( Globals.Translator.Translate( "Unable to parse property ${prop}!", new Dictionary<String, Object>( 1 ) { { "prop", info.Name } } ), e );
                }
            }
        }
    }
}
