/*
 * Pairs a title with a property path on a Procedure and reads that property whenever it is asked
 * for, optionally formatting it with a format string. Value passes the Procedure and Property to
 * ClassTools.Resolve on every read and caches nothing. ValueStr builds on Value: it calls the
 * ToString overload that takes a format string when Format is set, and the plain ToString
 * otherwise. Construction, Value and ValueStr each lock a different object.
 */
using System;
using Telveren.Tools;

namespace RENRIDOR.Core.Application.Procedure
{
    public class InfoValue
    {
        /// <summary>
        /// These lock objects are public, so outside code can synchronise on the same objects.
        /// </summary>
        public readonly object InfoValueSyncObject = new object();
        public readonly object ValueSyncObject = new object();
        public readonly object ValueStrSyncObject = new object();

        private Procedure _procedure;
        private string _title;
        private string _property;
        private string _format;

        /// <summary>
        /// A null format, the default, makes ValueStr fall back to the plain ToString.
        /// </summary>
        public InfoValue(Procedure proc, string title, string property, string format = null)
        {
            lock (InfoValueSyncObject)
            {
                Procedure = proc;
                Title = title;
                Property = property;
                Format = format;
            }

        }

        public Procedure Procedure
        {
            get { return _procedure; }
            set { _procedure = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string Property
        {
            get { return _property; }
            set { _property = value; }

        }

        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public object Value
        {
            get
            {
                lock (ValueSyncObject)
                {
                    if (Property != null)
                    {
                        return ClassTools.Resolve(Procedure, Property);
                    }

                    return null;
                }
            }
        }

        public string ValueStr
        {
            get
            {
                lock (ValueStrSyncObject)
                {
                    // Value is read again at each use here, so each read resolves Property anew
                    // under ValueSyncObject while ValueStrSyncObject is still held.
                    if (Value != null)
                    {
                        if (Format != null)
                        {
                            // The cast assumes that the invoked method returns a string.
                            return (string)ClassTools.InvokeMethod(Value, "ToString", new Type[] { typeof(string) },
                                new object[] { Format });
                        }

                        return Value.ToString();
                    }

                    return null;
                }
            }
        }
    }
}
