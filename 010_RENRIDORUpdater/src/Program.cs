/*
 * Runs an on-device update by showing a form on the UI thread while a worker thread waits, starts
 * the unpacked installer and keeps pulling the form to the front until it exits. The worker and
 * Main each end by waiting five seconds and requesting a reboot through ndcucfg.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using RENRIDOR.Updater.Forms;

namespace RENRIDOR.Updater
{
    public class Program
    {
        [MTAThread]
        public static void Main()
        {
            try
            {
                var form = new OnUpdateForm();
                // Application.Run blocks this thread until the form closes, so the worker must be
                // started before it.
                var update = new Thread(() =>
                {
                    try
                    {
                        form.GetFocus();
                        Thread.Sleep(1000 * 10);
                        var proc = Process.Start(@"/Update/Unzipped/efusA9x/AutoStart.exe", "");
                        // Polling every 100 ms instead of one blocking wait lets the form be
                        // refocused while the installer runs.
                        while (!proc.WaitForExit(100)) { form.GetFocus(); }
                        Thread.Sleep(1000 * 1);
                        form.GetFocus();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            System.Diagnostics.Debug.WriteLine(ex.ToString());
                        }
                        catch (Exception)
                        {
                            System.Diagnostics.Debug.WriteLine("Programm.Main Failure during logging Error.");
                        }
                    }
                    finally
                    {
                        Thread.Sleep(5000);
                        // Because this is in finally, a reboot is requested even when the
                        // installer cannot be started or throws.
                        Process.Start("ndcucfg.exe", "-c \"reboot\"");
                    }
                })
                { Name = "Updater" };
                update.Start();
                Application.Run(form);
            }
            catch (Exception ex)
            {
                try
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                }
                catch (Exception)
                {
                    System.Diagnostics.Debug.WriteLine("Programm.Main Failure during logging Error in Application.");
                }

            }
            finally
            {
                Thread.Sleep(5000);
                Process.Start("ndcucfg.exe", "-c \"reboot\"");
            }
        }
    }
}
