/*
 * Decodes the payloads for one protocol token into an ordered list of IProcedureValue objects,
 * each taking its share of the bytes. A payload either arrives through the static
 * Procedure.Received event, where OnReceive handles only the matching token, or is pulled by
 * SyncRecv. SyncRecv sends a request through GaugePort and unwraps the framed answer with
 * extractBytesReceived. After a pushed payload is parsed, ValuesReceived subscribers learn whether
 * the consumed length matched. Sending is serialised on Globals.communicationSync, and SyncRecv
 * parses under Globals.commReceiveAnalyseSync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Telveren;
using Telveren.Core.Logging;
using Telveren.Setup;
using RENRIDOR.Core.Application.Hardware;

namespace RENRIDOR.Core.Application.Procedure
{
	public class ProcedureReceiver
	{
		/// <summary>
		/// ProcedureOk only mirrors LengthOk.
		/// </summary>
		public class ValuesReceivedEventArgs : EventArgs
		{
			private byte[] _rawData;
			private bool _lengthOk;

			public ValuesReceivedEventArgs()
			{
				RawData = new byte[0];
				LengthOk = false;
			}

			public ValuesReceivedEventArgs(byte[] rawData, bool lengthOk) : this()
			{
				RawData = rawData;
				LengthOk = lengthOk;
			}

			public byte[] RawData
			{
				get
				{
					return _rawData;
				}
				set
				{
					_rawData = value;
				}
			}

			public bool LengthOk
			{
				get
				{
					return _lengthOk;
				}
				set
				{
					_lengthOk = value;
				}
			}

            public bool ProcedureOk
            {
                get
                {
                    return LengthOk;
                }
            }
		}

		/// <summary>
		/// Subscription changes lock ValuesReceivedSyncObject, and the code that raises the event
		/// copies the delegate to a local first, so an unsubscribe during the call cannot null it.
		/// </summary>
		private EventHandler<ValuesReceivedEventArgs> valuesReceived;

		public event EventHandler<ValuesReceivedEventArgs> ValuesReceived
		{
			add
			{
				lock (ValuesReceivedSyncObject)
				{
					valuesReceived += value;
				}
			}
			remove
			{
				lock (ValuesReceivedSyncObject)
				{
					valuesReceived -= value;
				}
			}
		}
		
		public const byte READ = 0x00;

		private string _name = null;
		/// <summary>
		/// These flags make the "no values" and "short consumption" messages appear only once per
		/// instance.
		/// </summary>
		private bool _warningNoValues = false;
		private List<IProcedureValue> _values = null;
		private byte _recognitionId = READ;
		private readonly object _synclock = null;
		private readonly object ValuesReceivedSyncObject = new object();

        private bool _warningFalseLength = false;

        private ManualResetEvent mRE_ProcedureReceiver = new ManualResetEvent(false);
		/// <summary>
		/// Subscribes to the static Procedure.Received event, so every instance sees all procedure
		/// events and filters them by token in OnReceive. Exceptions are logged, not rethrown.
		/// </summary>
		private ProcedureReceiver()
		{
			try
			{
				_synclock = new object();
				Procedure.Received += new EventHandler<Procedure.ProcedureEventArgs>
					(OnReceive);
				_values = new List<IProcedureValue>();
				Name = "#Unnamed ProcedureReceiver#";
			}
			catch (Exception ex)
			{
				Globals.Logger.LogException(ex);
			}
		}

		/// <summary>
		/// Returns the offset just past the last consumed byte, which is the consumed count when
		/// starting at 0. Each Consume returns the number of bytes it took. Example: values taking
		/// 2 and 4 bytes, starting at 0, return 6. Values marked Ignore are skipped.
		/// </summary>
		public int ConsumeByteArray
			(byte[] byteArray, int offset)
		{
			if (!_warningNoValues)
			{
				if (Values.Count == 0)
				{
					Globals.Logger.Warn(
						"No Values Configured." +
						" ProcedureReceiver ID: 0x" +
						_recognitionId.
						ToString("X2"));
					_warningNoValues = true;
				}
			}
			// Both branches consume the non-ignored values in list order; the else branch also
			// skips null entries.
			if (_recognitionId == 4)
			{
				List<IProcedureValue> list = Values.Where(v => v.Ignore == false).ToList();
				for (int i = 0; i < list.Count; i++)
				{
					offset += list[i].Consume(byteArray, offset);
				}
			}
			else
			{
                List<IProcedureValue> list = Values.Where(v => v.Ignore == false).ToList();
				if(list != null){
                    foreach(IProcedureValue v in list){
                        if(v != null){
							offset += v.Consume(byteArray, offset);
						}
					}
				}
			}
			return offset;
		}

		public ProcedureReceiver(string name, byte recognitionId)
			: this()
		{
			RecognitionId = recognitionId;
			Name = name;
		}

		public ProcedureReceiver(string name,
			byte recognitionId, List<IProcedureValue> values)
			: this(name, recognitionId)
		{
			Values = values;
		}

		public List<IProcedureValue> Values
		{
			get
			{
				return _values;
			}
			set
			{
				_values = value;
			}
		}

		public byte RecognitionId
		{
			get
			{
				return _recognitionId;
			}
			set
			{
				_recognitionId = value;
			}
		}

		public void OnReceive(Object sender,
			Procedure.ProcedureEventArgs e)
		{
			try
			{
				if (e.Token == RecognitionId)
				{
					int receivedBytes =
						ConsumeByteArray(e.RawData, 0);
					// LengthOk is true only when the consumed count equals the payload length
					// exactly.
					ValuesReceivedEventArgs vritem =
						new ValuesReceivedEventArgs
							(e.RawData, receivedBytes == e.RawData.Length);
					EventHandler<ValuesReceivedEventArgs> handler = valuesReceived;
					if (handler != null)
					{
						handler.Invoke(this, vritem);
					}
                    
					// Consuming fewer bytes than received logs Info only once, while consuming
					// more logs Error every time.
					if (receivedBytes != e.RawData.Length)
					{

                        if (receivedBytes < e.RawData.Length)
                        {
                            if (!_warningFalseLength)
                            {
							    Globals.Logger.Info("Info Length Receiver(ID: 0x" + _recognitionId.ToString("X2") + "): Should " + receivedBytes.ToString() + " - Is " + e.RawData.Length.ToString());
                                _warningFalseLength = true;
                            }
                        }
                        else
                        {
                            Globals.Logger.Error("Error Length Receiver(ID: 0x" + _recognitionId.ToString("X2") + "): Should " + receivedBytes.ToString() + " - Is " + e.RawData.Length.ToString());
                        }
					}
				}
			}   
			catch (Exception ex)
			{
				Globals.Logger.LogException(ex);
			}
		}

		/// <summary>
		/// Frame layout: a token byte, a big-endian 16-bit payload length, the payload, then two
		/// more bytes. For example, 01 00 03 followed by three payload bytes and two more bytes is
		/// 8 bytes long and gives a 3-byte payload. Input shorter than 5 bytes, or shorter than its
		/// stated payload and the five frame bytes, gives an empty array.
		/// </summary>
		public static byte[] extractBytesReceived(byte[] data)
		{
			byte[] ret_array = new byte[0];

			int index = 0;
			int i = 0;
			int length = 0;
			byte token = 0;

			if (data.Length >= 5)
			{
				token = data[index++];
				length = (ushort)(data[index++] << 8);
				length += (ushort)(data[index]);
				index++;

				// The two bytes after the payload are neither checked nor returned.
				if (data.Length >= (length + 5))
				{
					ret_array = new byte[length];
					for (i = 0; i < length; i++, index++)
					{
						ret_array[i] = data[index];
					}
				}
			}


			return ret_array;
		}


		/// <summary>
		/// Sends a request for RecognitionId without waiting for an answer and returns at once; no
		/// reply is parsed here.
		/// </summary>
		public void ASyncRecv()
		{
			lock (Globals.communicationSync)
			{
				GaugePort.Instance.SendProtocol(RecognitionId, null, false);
			}
		}

		/// <summary>
		/// Returns the receiver's own Values list after parsing, not a copy. It returns null when
		/// there is no answer, the answer is empty, or an exception occurs.
		/// </summary>
		public List<IProcedureValue> SyncRecv(long maxWaitTime = 1000, bool waitForAnswer = true)
		{
			List<IProcedureValue> results = null;
		    
			try
			{
				byte[] sendback = null;
				// This lock is held only for the send, and parsing uses a different lock, so
				// another send can start while this answer is being parsed.
				lock (Globals.communicationSync)
				{
					if(Globals.LOGGING_Communication_Enabled) Globals.Logger.Debug("HW: Send Message: " + RecognitionId.ToString());
                    byte[] answer = GaugePort.Instance.SendProtocol(RecognitionId, null, waitForAnswer);
					if (answer != null && answer.Length > 0)
					{
						sendback = new byte[answer.Length];
						answer.CopyTo(sendback, 0);
					}
				}
                
				lock (Globals.commReceiveAnalyseSync)
				{
					byte[] data = null;
					if (sendback != null && sendback.Length > 0)
					{
						data = new byte[sendback.Length];
						sendback.CopyTo(data, 0);
					}

					if (data != null && data.Length > 0)
					{
						if(Globals.LOGGING_Communication_Enabled)
						{
							var hexString = new System.Text.StringBuilder();
							for (int i = 0; i < data.Length; i++)
							{
								hexString.AppendFormat("{0:x2}", data[i]);
							}

							Globals.Logger.Debug("HW: Receive Message: " + hexString.ToString());
						}

						// A frame that is too short becomes an empty array, and consumption still
						// runs on it.
						data = extractBytesReceived(data);

						if(Globals.LOGGING_Communication_Enabled)
						{
							var hexString = new System.Text.StringBuilder();
							for (int i = 0; i < data.Length; i++)
							{
								hexString.AppendFormat("{0:x2}", data[i]);
							}

							Globals.Logger.Debug("HW: Extracted Message: " + hexString.ToString());
						}

						// Unlike OnReceive, this path does not check the consumed count and does
						// not raise ValuesReceived.
						ConsumeByteArray(data, 0);
						results = Values; 
                    }
				}
			}
			catch (Exception ex)
			{
				Globals.Logger.LogException(ex);
			}

			return results;
		}

		/// <summary>
		/// Only when Globals.SimulateCe is set, raises ValuesReceived with an empty payload marked
		/// length-ok, without consuming anything.
		/// </summary>
		public void FakeReceive()
		{
			if (Globals.SimulateCe)
			{
				EventHandler<ValuesReceivedEventArgs> handler = valuesReceived;
				if (handler != null)
				{
					handler.Invoke(this, new ValuesReceivedEventArgs(new byte[0], true));
				}
			}
		}

		/// <summary>
		/// Restarts the port through GaugePort and does not touch Values.
		/// </summary>
		public void Reset()
		{
			GaugePort.RestartPortFast();
		}

		public override String ToString()
		{
			return Name;
		}

		public string Name
		{
			get
			{
				return _name;
			}

			set
			{
				_name = value;
			}
		}
	}
}
