/*
 * Wraps one ASCII remote command: a command prefix, a data payload and a CR LF terminator, each
 * marked as a message part. Each instance subscribes to the shared RemotePort when constructed.
 * For every incoming buffer it validates the buffer against its own command and, if valid, strips
 * separators and hands the bytes to its handlers. Send writes the instance's ByteStream to the
 * same port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENRIDOR.Core.Application.Message;
using RENRIDOR.Core.Application.Hardware;

namespace RENRIDOR.Core.Application.Remote
{
    public class RemoteBase : MessageObject
    {
        #region MemberValues
        private byte[] _CMD;
        [MsgPart]
        public byte[] CMD
        {
            get { return _CMD; }
            set
            {
                // The setter stores nothing: it only checks that the incoming bytes start with the
                // current command, and throws otherwise, including when the command is absent
                // (-1).
                if (SearchBytes(value, CMD) != 0)
                    throw new Exception("CMD not equal");
            }
        }
        MessageObject _Data;
        [MsgPart]
        public MessageObject Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        [MsgPart]
        public byte[] CRLF
        {
            get { return new byte[] { 0x0d, 0x0a }; }
            set
            {
                // As with CMD, nothing is stored; the value must begin with CR LF or an exception
                // is thrown.
                if (SearchBytes(value, CRLF) != 0)
                    throw new Exception("End not equal");
            }
        }


        #endregion

        private EventHandler _OnReceive = null;

        #region Static Functions

        public static byte[] ToBytes(string data)
        {
            return Encoding.ASCII.GetBytes(data);
        }
        public static string ToString(byte[] data)
        {
            return Encoding.ASCII.GetString(data, 0, data.Length);
        }
        /// <summary>
        /// Naive byte search returning the first index of needle in haystack, or -1. A needle
        /// longer than the haystack gives a negative limit and returns -1; an empty needle returns
        /// 0.
        /// </summary>
        public static int SearchBytes(byte[] haystack, byte[] needle)
        {
            int len = needle.Length;
            int limit = haystack.Length - len;

            for (int i = 0; i <= limit; i++)
            {
                int k = 0;
                while (k < len)
                {
                    if (needle[k] != haystack[i + k]) break;
                    k++;
                }
                if (k == len) return i;
            }
            return -1;
        }
        #endregion

        #region Constructors

        public RemoteBase(string cmd, MessageObject data = null)
        {
            _CMD = ToBytes(cmd);
            Data = (data == null) ? MessageObject.EmptyMessage : data;
            // Every instance stays subscribed to the shared port, so each received buffer is
            // offered to all constructed commands.
            RemotePort.Instance.OnReceive += new RemotePort.TryParseHandler(Instance_OnReceive);
            
        }
        
        #endregion

        #region EventHandler
        public bool IsReceivable
        {
            get { return _OnReceive != null; }
        }
        /// <summary>
        /// Returns true only if a handler is attached and Validate accepts the data. The result
        /// stays true even when parsing or the handler later throws.
        /// </summary>
        private bool Instance_OnReceive(byte[] data)
        {
            bool parsingOk = false;
            EventHandler handler = _OnReceive;
            try
            {
                if (handler != null)
                {
                    if (Validate(data))
                    {
                        parsingOk = true;
                        if (RemoteController.Instance.Remote_Debug)
                        {
                            // The debug text stops at the first 0x00 byte, so trailing zero
                            // padding is not logged.
                            int endIndex = 0;
                            endIndex = 0;
                            for (; endIndex < data.Length; endIndex++)
                            {
                                if (data[endIndex] == 0x00)
                                    break;
                            }
                            Telveren.Globals.Logger.Debug("REMOTE Data received:" + Encoding.ASCII.GetString(data, 0, endIndex));
                        }

                        Boolean contained = false;
                        
                        List<Byte> newDataStream = new List<Byte>(data.Length);
                        
                        // Drops semicolons outside braces but keeps the braces and everything
                        // inside them, e.g. "CMD;1;{a;b}\r\n" becomes "CMD1{a;b}\r\n".
                        for (int i = 0; i < data.Length; i++) //Saves Input Datatream without {/;/}'s and any }/{
                        {
                            Byte atI = data[i];                            
                            if (atI == (byte)'{'){contained = true;}
                                
                            else if (contained && atI == (byte)'}'){contained = false;}
                                                        
                            if (!contained && atI == (byte)';'){continue;}
                            newDataStream.Add(atI);
                        }
                        data = newDataStream.ToArray();
                        try
                        {
                            // The cleaned bytes are assigned to ByteStream before the handlers
                            // run, so handlers read the parsed values.
                            ByteStream = data;
                            handler(this, EventArgs.Empty);
                        }
                        catch (MessageObjectException me)
                        {
                            // Parse failures are reported back over the remote protocol together
                            // with the command name.
                            RemoteProtocol.Error.Send(" Unable to set " + System.Text.Encoding.ASCII.GetString(CMD, 0, CMD.Length) + "." + me.Message);
                        }
                        catch (Exception e)
                        {
                            Telveren.Globals.Logger.LogException(e);
                            RemoteProtocol.Error.Send("An error occured while executing command.\n" + e.Message);
                        }
                       
                    }
                }
            }
            catch (Exception e)
            {
                Telveren.Globals.Logger.LogException(e);
            }
            return parsingOk;
        }
       

        /// <summary>
        /// The debug log shows the command followed by the payload bytes, or only the command when
        /// the payload is empty.
        /// </summary>
        public virtual void Send()
        {
            try
            {
                RemotePort.Instance.Write(ByteStream);
                if (RemoteController.Instance.Remote_Debug)
                {
                    if (Data != null && Data.ByteStream != null && Data.ByteStream.Length > 0)
                        Telveren.Globals.Logger.Debug("REMOTE Data send:" + System.Text.Encoding.ASCII.GetString(CMD, 0, CMD.Length) + System.Text.Encoding.ASCII.GetString(Data.ByteStream, 0, Data.ByteStream.Length));
                    else
                        Telveren.Globals.Logger.Debug("REMOTE Data send:" + System.Text.Encoding.ASCII.GetString(CMD, 0, CMD.Length));
                }
            }

            catch (Exception e)
            {
                Telveren.Globals.Logger.LogException(e);
            }
        }

        public event EventHandler OnReceive
        {
            add
            {
                _OnReceive += value;
            }
            remove
            {
                _OnReceive -= value;
            }
        }
        #endregion

        public override string ToString()
        {
              return ToString(CMD);
        }

        /// <summary>
        /// The buffer must contain CR LF somewhere. If it contains a ';', the text before the first
        /// ';' must equal the command exactly: for command "GET", "GET;5\r\n" passes and
        /// "GETX;5\r\n" fails. Without a ';', the buffer only has to start with the command bytes,
        /// so "GETX\r\n" passes.
        /// </summary>
        public virtual bool Validate(byte[] data)
        {
            string temp = ToString(data);
            string[] split = temp.Split(';');
            var containsCRLF = SearchBytes(data, CRLF) != -1;
            if (!containsCRLF)
                return false;

            if (split.Length > 1)
            {
                return ToString(CMD) == split[0];
            }
            else
                return SearchBytes(data, CMD) == 0;

        }

        /// <summary>
        /// Changing the command affects both later Validate checks and Send logging.
        /// </summary>
        public void SetCMD(string cmd)
        {
            _CMD = ToBytes(cmd);
        }
    }
}
