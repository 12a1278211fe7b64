/*
 * Serializes and parses message objects by reflection. Each subclass's layout is an ordered set of
 * property parts, described by a MessageType built once per runtime type and kept in the static
 * Types cache. Size sums the byte length of every part. The ByteStream getter concatenates the
 * parts in that same order, and the setter walks the input with a running offset, consuming each
 * part and advancing by its size. Nested MessageObject properties go through the same members
 * recursively. A failed parse restores the previous bytes where it can and surfaces as a
 * MessageObjectException prefixed with the failing property's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telveren.Gui.Forms;

namespace RENRIDOR.Core.Application.Message
{
    public class MessageObject
    {
        public class MessageObjectException : Exception
        {
            public MessageObjectException()
            { }

            public MessageObjectException(string message)
                : base(message)
            { }

            public MessageObjectException(string message, Exception innerException)
                : base(message, innerException)
            { }
        }

        /// <summary>
        /// Maps each runtime type to its layout; every read and write of it happens under lock
        /// (Types).
        /// </summary>
        internal static Dictionary<Type, MessageType> Types = new Dictionary<Type, MessageType>();

        private static MessageObject bo;
        public static MessageObject EmptyMessage { get { return bo; }private set { bo = value; } }

        /// <summary>
        /// Creating this first instance also caches the base MessageObject layout when the type is
        /// initialized.
        /// </summary>
        static MessageObject()
        {
            EmptyMessage = new MessageObject();
        }

        public static MessageType GetMessageType(Type t)
        {
            // If CacheType fails, the type stays absent and Types[t] throws KeyNotFoundException.
            EnsureCached(t);
            lock (Types)
            {
                return Types[t];
            }
        }

        /// <summary>
        /// Caches the type's layout unless it is cached already. The check and the cache call are
        /// not atomic.
        /// </summary>
        static void EnsureCached(Type t)
        {
            bool cached;
            lock (Types)
            {
                cached = Types.ContainsKey(t);
            }
            if (!cached)
            {
                CacheType(t);
            }
        }

        /// <summary>
        /// Locks on the Type object, so concurrent callers build one type's layout one at a time; a
        /// caller that passed the unlocked check still builds it again and overwrites the entry.
        /// Construction errors are logged and shown, not rethrown, so a MessageObject constructor
        /// still completes.
        /// </summary>
        internal static void CacheType(Type t)
        {
            lock (t)
            {
                try
                {
                    MessageType ret = new MessageType(t);
                    lock (Types)
                    {
                        Types[t] = ret;
                    }
                }
                catch (Exception e)
                {
                    try
                    {
                        Telveren.Globals.Logger.LogException(e);
                        // Shown inside its own try, so a failing log or dialog cannot escape
                        // CacheType.
                        ErrorForm.ShowError("Unable to cache type " + t.Name, e);
                    }
                    catch (Exception e1)
                    {
                        Telveren.Globals.Logger.LogException(e1);
                    }
                }
            }
        }

        /// <summary>
        /// Constructing any instance caches its runtime type's layout, so later Size and ByteStream
        /// calls find it.
        /// </summary>
        public MessageObject()
        {
            EnsureCached(GetType());
        }

        /// <summary>
        /// Returns the byte count of one part from the property's current value: a byte[] counts
        /// its present length, a nested MessageObject its own Size, and any other type its
        /// marshaled size, e.g. 4 for int and 2 for ushort.
        /// </summary>
        protected int GetObjectSize(System.Reflection.PropertyInfo info)
        {
            Type t = info.PropertyType;
            int ret = 0;
            if (t == typeof(byte[]))
            {
                ret = ((byte[])info.GetValue(this, null)).Length;
            }
            else if (t.IsSubclassOf(typeof(MessageObject)) || t == typeof(MessageObject))
            {
                ret = ((MessageObject)info.GetValue(this, null)).Size;
            }
            else
            {
                ret = System.Runtime.InteropServices.Marshal.SizeOf(t);
            }

            return ret;
        }

        /// <summary>
        /// Sums the part sizes in the order MsgParts enumerates them; e.g. a byte, a ushort and a
        /// 3-byte array give 1 + 2 + 3 = 6. Because byte[] parts count their current length, the
        /// total changes when those arrays are replaced.
        /// </summary>
        public virtual int Size
        {
            get
            {
                int ret = 0;
                Type t = GetType();
                foreach (System.Reflection.PropertyInfo info in GetMessageType(t).MsgParts.Keys)
                {
                    ret += GetObjectSize(info);
                }
                return ret;
            }
        }

        public byte[] ByteStream
        {
            get
            {
                // The buffer is sized by Size and each part is written at the running offset i, so
                // both must enumerate MsgParts in the same order.
                byte[] ret = new byte[Size];
                int i = 0;
                MessageType type = GetMessageType(GetType());
                foreach (System.Reflection.PropertyInfo info in type.MsgParts.Keys)
                {
                    MsgPart part = type.MsgParts[info];
                    int size = GetObjectSize(info);
                    if (info.PropertyType == typeof(byte[]))
                    {
                        Buffer.BlockCopy((byte[])info.GetValue(this, null), 0, ret, i, size);
                    }
                    else if (info.PropertyType == typeof(byte))
                    {
                        ret[i] = (byte)info.GetValue(this, null);
                    }
                    else if (info.PropertyType.IsSubclassOf(typeof(MessageObject)) || info.PropertyType == typeof(MessageObject))
                    {
                        Buffer.BlockCopy(((MessageObject)info.GetValue(this, null)).ByteStream, 0, ret, i, size);
                    }
                    else
                    {
                        // Other supported types are encoded by their SupportedTypes entry; on a
                        // little-endian host a part marked little-endian is copied as produced,
                        // otherwise the bytes are reversed, e.g. {0x34, 0x12} becomes {0x12,
                        // 0x34}. Only size bytes are copied.
                        byte[] tmp = MsgPart.SupportedTypes[info.PropertyType].Produce(info.GetValue(this, null));
                        Buffer.BlockCopy(BitConverter.IsLittleEndian && part.IsLittleEndian ? tmp : tmp.Reverse().ToArray(), 0, ret, i, size);
                    }
                    i += size;
                }
                return ret;
            }
            set
            {
                // Snapshot of the current encoding, taken before any property changes, so a failed
                // parse can be rolled back by assigning it again.
                byte[] old = ByteStream;
                string name = "";

                try
                {
                    System.Reflection.PropertyInfo info = null;
                    MsgPart part = null;
                    bool processed = false;

                    int i = 0;
                    if (value == null)
                    {
                        throw new Exception("Value is null");
                    }

                    foreach (KeyValuePair<System.Reflection.PropertyInfo, MsgPart> item in GetMessageType(GetType()).MsgParts)
                    {
                        info = item.Key;
                        part = item.Value;
                        processed = false;

                        // Kept outside the loop so the catch blocks can name the property that
                        // failed.
                        name = info.Name;

                        int size = 0;
                        // A part with CalcSizeMeth gets its length from the named method, which
                        // receives a copy of every byte from offset i to the end. Otherwise the
                        // current value's size is used, so a byte[] property must already hold an
                        // array of the expected length.
                        if (!string.IsNullOrEmpty(part.CalcSizeMeth))
                        {
                            System.Reflection.MethodInfo m = GetMethodInfo(GetType(), part.CalcSizeMeth);
                            byte[] bs = new byte[value.Length - i];
                            Buffer.BlockCopy(value, i, bs, 0, bs.Length);
                            size = (int)m.Invoke(this, new object[] {bs});
                        }
                        else
                        {
                            size = GetObjectSize(info);
                        }
                        
                        // Supported types are tried first; each consumes exactly size bytes with
                        // the getter's byte-order rule, and an out-of-range copy throws and
                        // triggers the rollback.
                        foreach (Type t in MsgPart.SupportedTypes.Keys)
                        {
                            if (info.PropertyType == t)
                            {
                                byte[] b = new byte[size];
                                Buffer.BlockCopy(value, i, b, 0, size);
                                info.SetValue(this, MsgPart.SupportedTypes[info.PropertyType].Consume(BitConverter.IsLittleEndian && part.IsLittleEndian ? b : b.Reverse().ToArray()), null);

                                processed = true;
                                break;
                            }
                        }

                        if (processed == false && info.PropertyType == typeof(byte[]))
                        {
                            if (size + i > value.Length)
                            {
                                throw new Exception("byte[] is too short");
                            }
                            byte[] b = new byte[size];
                            Buffer.BlockCopy(value, i, b, 0, size);

                            // This object's ToString() is compared against fixed names; on a match
                            // with the listed slice length the setter returns at once, leaving
                            // this property and every later part unchanged and skipping the
                            // rollback.
                            var typeName = this.ToString();
                            if (typeName.Equals("SetDateTime") && (b.Length == 10 || b.Length == 2))
                                return;
                            if (typeName.Equals("RENRIDOR.Core.Application.Remote.DateTimeTypePayload") && (b.Length == 10 || b.Length == 2))
                                return;
                            if (typeName.Equals("SetDisplayBrightness") && b.Length == 2)
                                return;
                            if (typeName.Equals("RENRIDOR.Core.Application.Remote.BrightnessMessage.BrightnessMessagePayload") && b.Length == 2)
                                return;
                            if (typeName.Equals("SetAccuCapacity") && b.Length == 2)
                                return;
                            if (typeName.Equals("RENRIDOR.Core.Application.Remote.AccuCapacityMessage.AccuCapacityMessagePayload") && b.Length == 2)
                                return;
                            if (typeName.Equals("SetSystemTypes") && b.Length == 2)
                                return;
                            if (typeName.Equals("RENRIDOR.Core.Application.Remote.SystemTypesMessage+SystemTypesMessagePayload") && b.Length == 2)
                                return;
                            if (typeName.Equals("SetSerialNumber") && b.Length == 2)
                                return;
                            if (typeName.Equals("RENRIDOR.Core.Application.Remote.SerialNumberMessage.SerialNumberMessagePayload") && b.Length == 2)
                                return;
                            if (typeName.Equals("GetRpeCalibration") && b.Length == 2)
                                return;
                            if (typeName.Equals("SetRpeCalibration") && b.Length == 2)
                                return;
                            if (typeName.Equals("RENRIDOR.Core.Application.Remote.CalibrateRpeMessage.CalibrateRpeMessagePayload") 
                                && (b.Length == 2 || b.Length == 52))
                                return;

                            info.SetValue(this, b, null);
                            processed = true;
                        }

                        // A byte part is taken directly from value[i], and the offset then moves
                        // by size, normally 1.
                        if (processed == false && info.PropertyType == typeof(byte))
                        {
                            if (size + i > value.Length)
                            {
                                throw new Exception("byte[] is too short");
                            }
                            info.SetValue(this, value[i], null);
                            processed = true;
                        }

                        // A nested object receives the whole remaining tail and parses what it
                        // needs; its Size after parsing decides how far the offset moves.
                        if (processed == false && (info.PropertyType.IsSubclassOf(typeof(MessageObject)) || info.PropertyType == typeof(MessageObject)))
                        {
                            byte[] b = new byte[value.Length - i];
                            Buffer.BlockCopy(value, i, b, 0, b.Length);
                            ((MessageObject)info.GetValue(this, null)).ByteStream = b;
                            size = ((MessageObject)info.GetValue(this, null)).Size;
                            processed = true;
                        }

                        // Any part not handled above aborts the parse. Bytes left after the last
                        // part are ignored, so a longer input is accepted.
                        if (processed)
                        {
                            i += size;
                        }
                        else
                        {
                            throw new Exception("Type " + info.PropertyType.FullName + " could not be consumed!");
                        }
                    }
                }
                catch (MessageObjectException e)
                {
                    // Raised by a nested object's setter; this level's property name is prepended,
                    // so a failure reads as Outer.Inner.message.
                    Telveren.Globals.Logger.Debug("MessageObject.BytestreamSetError1: " + name + "." + e.Message + ": " + BitConverter.ToString(value));
                    // backup in case of exception
                    if (!(Enumerable.SequenceEqual(old, value)))
                    {
                        // Restoring re-runs this setter on the snapshot; it is skipped when the
                        // snapshot equals the input, since parsing the same bytes again would
                        // repeat the failure.
                        ByteStream = old;
                    }
                    throw new MessageObjectException(name + "." + e.Message, e);
                }
                catch (Exception e)
                {
                    // Logging and rollback run in their own try, so a failing restore is only
                    // logged and the original exception is still wrapped and thrown.
                    try
                    {
                        Telveren.Globals.Logger.Debug("MessageObject.BytestreamSetError2: " + name + "." + e.Message + ": " + BitConverter.ToString(value));
                        Telveren.Globals.Logger.LogException(e);
                        // backup in case of exception
                        if (!(Enumerable.SequenceEqual(old, value)))
                        {
                            ByteStream = old;
                        }
                    }
                    catch (Exception e1)
                    {
                        Telveren.Globals.Logger.LogException(e1);
                    }
                    throw new MessageObjectException(name, e);
                }
            }
        }

        /// <summary>
        /// Looks up a public method by name on type and, if none is found, retries on the base type
        /// until the next base would be MessageObject; returns null when nothing matches.
        /// </summary>
        public System.Reflection.MethodInfo GetMethodInfo(Type type, string name)
        {
            System.Reflection.MethodInfo ret = type.GetMethod(name);
            if (ret == null && type.BaseType != typeof(MessageObject))
            {
                ret = GetMethodInfo(type.BaseType, name);
            }
            return ret;
        }
    }
}
