/*
 * Passes Rebex log messages to the Globals Logger only while doLog is true.
 */
using Rebex;
using static Telveren.Globals;

namespace RENRIDOR_Cloud_Connection.Classes
{
  public class MyRebexLogWriter : Rebex.LogWriterBase
  {
    public bool doLog = false;
    protected override void WriteMessage(string message)
    {
      //write to log
      if(doLog)Logger.Info(message);
    }
  }
}
