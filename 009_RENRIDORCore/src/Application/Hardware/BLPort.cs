/*
 * Drives a serial-connected printer by extending SerialPort with fixed port settings, opening the
 * port on a helper thread with a timeout and then sending setup commands. Text is passed through
 * Sanitize, which turns each character into one byte, before it is written, and each write pauses
 * afterwards. A column counter, reset by Open and PrintNewLine, lets SetPosition pad with spaces
 * so WriteLine and SideAlign can place a second text at a column within a 32-character line.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace RENRIDOR.Core.Application.Hardware
{
	public class BLPort : SerialPort
	{
		public const string PORT_NAME = "COM7";
		public const int BAUD_RATE = 9600;
		public const byte DATA_BIT = 8;
		public const Parity PARITY_BIT = Parity.None;
		public const StopBits STOP_BIT = StopBits.One;
		public const int TIMEOUT = 150;
		private static object sync = new object();
		public static BLPort Instance { get { return _Instance; } set { _Instance = value; } }
		private static BLPort _Instance = null;

		public bool disposed = false;

		/// <summary>
		/// Characters written on the current line; only WriteText advances it and only SetPosition
		/// pads it forward.
		/// </summary>
		int position = 0;

		#region Printer
		bool _Underlined = false;

		public const int MaxWidth = 32;


		public BLPort() : base(PORT_NAME, BAUD_RATE, PARITY_BIT, DATA_BIT, STOP_BIT)
		{
			DataReceived += BLPort_DataReceived;
			PinChanged += BLPort_PinChanged;
			ErrorReceived += BLPort_ErrorReceived;
			ReadTimeout = TIMEOUT;
			WriteTimeout = TIMEOUT;
			disposed = false;
		}

		/// <summary>
		/// Closes the port if open before disposing the base, and the disposed flag makes repeated
		/// calls do nothing.
		/// </summary>
		public void Dispose() {
			if(!disposed) {
				if(IsOpen)
					Close();
				base.Dispose();
				Briberen.BluetoothPort.Close();
				disposed = true;
			}
		}

		/// <summary>
		/// After logging, both buffers are discarded; any exception from discarding is swallowed so
		/// the event handler never throws.
		/// </summary>
		private void BLPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
		{
			Telveren.Globals.Logger.Error($"BLPort Error {e.EventType}");
			try
			{
				DiscardInBuffer();
				DiscardOutBuffer();
			}
			catch { }
		}

		private void BLPort_PinChanged(object sender, SerialPinChangedEventArgs e)
		{
			Telveren.Globals.Logger.Warn($"BLPort Pin-Change with {e}");
		}

		private void BLPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			
		}

		public void Open()
		{
			// base.Open runs on a separate thread so a hanging open can be abandoned after 5000
			// ms; an exception there is captured and rethrown here as the inner exception.
			var mre = new ManualResetEvent(false);
			Exception openError = null;
			var thread = new Thread(new ThreadStart(new System.Action(() =>
			{
				try
				{
					base.Open();
				}
				catch (Exception ex)
				{
					openError = ex;
				}
				mre.Set();
			}
			)));
			thread.Name = $"Serialport Helper";
			thread.Start();
			if (!mre.WaitOne(5000) /*5 secs*/)
			{
				thread.Abort();
				throw new Exception($"Failed to open Port");
			}
			if (openError != null)
				throw new Exception($"Failed to open Port", openError);
			Telveren.SerialReceiver.Start(this);
			Thread.Sleep(500);
			Write("\x1B@");//Initialize
			// With the constants this sends the settings text "9600,N,8,1", since
			// (int)StopBits.One is 1.
			Write("\x1BX" + Convert.ToChar(4) + $"{BAUD_RATE},N,{DATA_BIT},{(int)STOP_BIT}");
			Write("\x1BX\x0B´\x00");
			position = 0;
			Underlined = false;
		}

		public byte[] Sanitize(string text) {
			byte[] toPrint = new byte[text.Length];

			// The output always has one byte per input character, so its length equals
			// text.Length.
			for (int i = 0; i < text.Length; i++) {
				int nr = Convert.ToChar(text[i]);
				//Daten mit ÄÖÜäöü und ß korrigieren
				switch (nr) {
					case 196:// = Ä
						toPrint[i] = 142;
						break;
					case 228:// = ä
						toPrint[i] = 132;
						break;
					case 214:// = Ö
						toPrint[i] = 153;
						break;
					case 246:// = ö
						toPrint[i] = 148;
						break;
					case 220:// = Ü
						toPrint[i] = 154;
						break;
					case 252:// = ü
						toPrint[i] = 129;
						break;
					case 223:// = ß
						toPrint[i] = 225;
						break;
					case 937:// = Ω Ohm Zeichen
						toPrint[i] = 234;
						break;
					case 176:// = ° Grad Zeichen
						toPrint[i] = 248;
						break;
					default:
						// Unlisted characters keep only their low byte, e.g. 'A' (65) becomes 65.
						toPrint[i] = (byte)text[i];
						break;
				}
			}
			return toPrint;
		}

		public bool Underlined {
			get { return _Underlined; }
			set {
				// Sends a three-byte command whose last byte is 1 to enable and 0 to disable, then
				// waits 250 ms.
				byte[] x = { 27, 45, (byte)(value ? 1 : 0) };
				base.Write(x, 0, x.Length);
				_Underlined = value;
				Thread.Sleep(250);
			}
		}

		void Write(string text) {
			var toPrint = Sanitize(text);
			base.Write(toPrint, 0, toPrint.Length);
			Thread.Sleep(100);
		}
		#endregion Printer

		public void SetPosition(int position) {
			var spaces = "";
			// If the counter is already at or past the target nothing is padded and an empty write
			// still happens.
			for (; this.position < position; this.position++) {
				spaces += " ";
			}
			Write(spaces);
		}

		public void PrintNewLine() {
			Write("\r\n");
			position = 0;
		}

		public void WriteText(string text) {
			Write(text);
			position += text.Length;
		}

		public void WriteLine(string text, int? pos2 = null, string secondText = null, bool? underline = null) {
			try {
				if (underline != null && (bool)underline) {
					Underlined = true;
				}
				WriteText(text);
				if (underline != null && (bool)underline) {
					Underlined = true;
				}
				if (pos2 != null) {
					SetPosition((int)pos2);
				}
				if (secondText != null) {
					if (underline != null && (bool)underline) {
						Underlined = false;
					}
					WriteText(secondText);
					if (underline != null && (bool)underline) {
						Underlined = false;
					}
				}
				PrintNewLine();
			}
			catch { throw new Exception("Unable to send data to printer"); }
		}

		public void WriteLine(int pos1, string text, int? pos2 = null, string secondText = null) {
			SetPosition(pos1);
			WriteLine(text, pos2, secondText);
		}

		public void SideAlign(string left, string right = "") {
			// Right text ends at column 32: left "Sum" with right "12,50" pads to column 27; too
			// long a pair puts right on its own line instead.
			if (left.Length + right.Length < MaxWidth) {
				WriteLine(left, MaxWidth - right.Length, right);
			}
			else {
				WriteLine(left);
				WriteLine(MaxWidth - right.Length, right);
			}
		}
	}
}
