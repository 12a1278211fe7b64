/*
 * Runs a battery test server. A background thread recalibrates the battery singleton and stores it
 * as JSON, while Main serves one TCP client on port 9998. Each request is text of the form
 * "capacity;flag". A flag containing "true" or "True" stops the battery thread and ends the loop;
 * otherwise the capacity is applied and fresh JSON is sent back. Both threads write jsonBattery.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Threading;
using System.Timers;
using System.Diagnostics;


namespace RENRIDOR_Cloud_Test
{
	static class Program
	{
		static DateTime _start = DateTime.Now;
		static int _startTick = Environment.TickCount;
		static string jsonBattery = "";
		static Thread thread;

		/// <summary>
		/// The time of day is the start time plus the elapsed tick count, which gives millisecond
		/// steps; the date part comes from DateTime.Now.
		/// </summary>
		static string actualTime() {
			DateTime t = _start.AddMilliseconds(Environment.TickCount - _startTick);
			return DateTime.Now.ToString("dd.MM.yyyy") + " " + t.ToString("HH:mm:ss:fff");
		}
		
		static void save2File(string fileName, string text)
        {
            StreamWriter file;
        }
		
		static void batteryThread() {
			const int ms_min = 2000;
			Stopwatch stopWatch = new Stopwatch();
			stopWatch.Start();
			// Forces a calibration on the first pass without waiting the two seconds.
			bool first = true;

			while(true) {
				if(first || (stopWatch.ElapsedMilliseconds > ms_min)) {
					try {
						first = false;
						RENRIDOR.Core.Application.Hardware.Battery.Instance.DoCalibration();
						jsonBattery = Newtonsoft.Json.JsonConvert.SerializeObject(RENRIDOR.Core.Application.Hardware.Battery.Instance);
						// The stopwatch is reset only after success, so after an exception the
						// next pass is still due and retries at once without sleeping.
						stopWatch.Reset();
						stopWatch.Start();
					} catch(Exception e) {
						System.Diagnostics.Debug.WriteLine("Fehler im BatteryThread..." + e.ToString());
					} 
				} else {
					Thread.Sleep(1000);
				}
			}
		}
		
		
		
		[MTAThread]
		static void Main()
		{
			bool status = true;

			thread = new Thread(new ThreadStart(batteryThread));
			thread.Name = "batteryThread";
            thread.Start();

			// Data buffer for incoming data.
			byte[] bytes = new byte[2048];
            Encoding ascii = Encoding.ASCII;

            TcpListener server = new TcpListener(IPAddress.Any, 9998);
            server.Start();
            
			Debug.WriteLine("--- Waiting for a connection...");
            // Only one client is accepted, and the loop below serves that connection alone.
            TcpClient client = server.AcceptTcpClient();
            NetworkStream nwStream = client.GetStream();
			Debug.WriteLine("--- Connection established...");
            while (status)
			{

                // Polling DataAvailable every 5 ms keeps Read from blocking when no request is
                // pending.
                if(nwStream.DataAvailable)
				{
                    save2File("BatteryThread.txt", "New request available");
                    try
                    {
                        int bytesRead = nwStream.Read(bytes, 0, bytes.Length);
                        string message = Encoding.Default.GetString(bytes, 0, bytesRead);
                        save2File("BatteryThread.txt", "Message: " + message + "\n");
                        string[] splitMessage = message.Split(';');
                        if (splitMessage.Length > 0 && (splitMessage[1].Contains("true") || splitMessage[1].Contains("True")))
                        {
                            save2File("BatteryThread.txt", "Battery abort Preparing Update... \n");
                            thread.Abort();
                            status = false;
                        }
                        else
                        {
							// Example: "2250;false" sets Nennkapazitaet to 2250, serializes the
							// battery again and writes that JSON to the client as ASCII bytes.
							RENRIDOR.Core.Application.Hardware.Battery.Instance.Nennkapazitaet = Convert.ToSingle(splitMessage[0]);
							jsonBattery = Newtonsoft.Json.JsonConvert.SerializeObject(RENRIDOR.Core.Application.Hardware.Battery.Instance);
                            byte[] msg = Encoding.ASCII.GetBytes(jsonBattery);
                            nwStream.Write(msg, 0, msg.Length);
                        }
                    }
                    catch (Exception) { }
				}
				Thread.Sleep(5);
			}
		}


	}
}
