/*
 * Stores named integer counters as settings, under keys made of Prefix followed by the name.
 */
using System;

namespace RENRIDOR.Core.Model.UserDB
{
	public class Counter
	{
		public static string Prefix = "COUNTER_";

		public static int GetCounter(string name)
		{
			string value = Config.GetSettingsValue(Prefix + name);
			int count = 0;

			try 
			{
				// A missing setting gives 0, and an unparsable one is logged below and also gives
				// 0.
				if (value != null) count = int.Parse(value);
			}
			catch (Exception ex)
			{
				Telveren.Globals.Logger.LogException(ex);
			}

			return count;
		}

		public static void SetCounter(string name, int count)
		{
			Config.SetSetting(Prefix + name, count.ToString());
		}
	}
}
