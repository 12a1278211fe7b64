/*
 * Handles the eight smart-menu buttons of the auto test form. Each click handler passes its button
 * number to smButtonPressed, which uses the current smartMenuLevel to route it to device creation,
 * the favourites menu or the main menu. Device buttons clone a template device for the selected
 * customer, give it an automatic ID when enabled, check and save it, and make it the form's
 * current device. Main-menu buttons change the menu level, edit the auto-ID seed, or upload,
 * download or manage the database through the cloud client, with cloudAccess.cloudActive set while
 * those cloud actions run and bTecCallback handed to the upload to rebind loaded objects to
 * Program.AppDb.
 */
using RENRIDOR.Core.Data;
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Telveren;
using Telveren.Core.Data;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Telveren.Gui.Forms.Popup;
using Newtonsoft.Json;
using RENRIDOR.App.Forms.Input;
using RENRIDOR.App.Forms.Settings.Database;
using RENRIDOR.App.Forms.Settings.Enduser;
using RENRIDOR.App.Forms.Settings.Expert.SmartMenu;
using RENRIDOR.App.Forms.Settings.Sys;
using RENRIDOR.Core;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.UserDB;
using RENRIDOR_Cloud_Connection.Classes;
using RENRIDOR_Cloud_Connection.Classes.Btec;

#endregion

namespace RENRIDOR.App.Forms.Tests.Auto
{
    public partial class AutoTestForm : TelverenMenuForm
    {
        /// <summary>
        /// Creates a device for the selected customer from the smart-menu template behind the
        /// pressed button. Early returns (no customer, no template, auto IDs off, no free ID) close
        /// the wait indicator themselves, because the CloseWait at the end of the method runs only
        /// after the normal path or the outer catch.
        /// </summary>
        private void smDeviceButtonPressed(int buttNumber)
        {
            try
            {
                // The counter increases on every press, including presses that end early, and tags
                // the debug log lines of this attempt.
                DeviceCreatedLoggerSinceReboot++;
                Globals.Logger.Debug("Start Smart Menu Save Device " + DeviceCreatedLoggerSinceReboot);
                Globals.ShowWait(Globals.Translator._("Daten werden gespeichert..."));
                // Without a customer there is nothing to attach the device to, so the press ends
                // here with a notice.
                if (Customer == null)
                {
                    Globals.CloseWait();
                    InformationPopup.Show(Globals.Translator._("Achtung"),
                        Globals.Translator._("Bitte wählen Sie zunächst einen Kunden"));
                    return;
                }

                // The template number combines button, page and menu level: button 3 on page 2
                // looks up 3 + 2*SMMAIN + smartMenuLevel, so the same physical button maps to a
                // different template on each page and level.
                var buttNr = buttNumber + smPage*SMMAIN + smartMenuLevel;
                var smDeviceItem = GetSmartMenuDevice(buttNr);
                if (smDeviceItem == null)
                {
                    Globals.CloseWait();
                    Globals.Logger.Debug("Das Gerät mit der Button-Nummer " + buttNr + " wurde nicht gefunden.");
                    InformationPopup.Show(Globals.Translator._("Achtung"),
                        Globals.Translator._("Kein Gerät gefunden"));
                    return;
                }
                // Relations are resolved on the template before Clone, and only the clone is
                // changed and saved below.
                smDeviceItem.ResolveRelations();
                var device = smDeviceItem.Clone();
                // The Geraete_Vorlagen_* fields and Geraete_VorlButtZeile1 to 4 are cleared so the
                // saved device does not carry the template's values for them.
                device.Geraete_Vorlagen_ID = null;
                device.Geraete_VorlButtZeile1 = null;
                device.Geraete_VorlButtZeile2 = null;
                device.Geraete_VorlButtZeile3 = null;
                device.Geraete_VorlButtZeile4 = null;
                device.Geraete_Vorlagen_Farbe = null;
                device.Customer = Customer;
                // The device takes the form's current department when one is selected; otherwise
                // both department name and ID are cleared so no template value remains.
                if (Department != null)
                {
                    device.Geraete_Abteilung = Department.Name;
                    device.DepartmentId = (int)Department.Id;
                }
                else
                {
                    device.Geraete_Abteilung = null;
                    device.DepartmentId = null;
                }
                // With auto IDs disabled the unsaved clone goes to the edit device form and this
                // method saves nothing; the form is switched first and then given the device.
                if (!SystemData.Active.AutoIDEnable)
                {
                    Globals.CloseWait();

                    SwitchTo("Edit device");
                    EditDeviceForm.Instance.Device = device;
                    return;
                }
                else
                {
                    // When the current AutoID is already used by one of the customer's devices,
                    // new IDs are computed until SystemData.Active.AutoID matches none of them,
                    // and the device keeps the last value returned by CalculateNextAutoID;
                    // otherwise the current AutoID is used as is.
                    if (Customer.Devices.Exists(p => p.Geraete_ID == SystemData.Active.AutoID))
                    {
                        try
                        {
                            do
                            {
                                device.Geraete_ID = SystemData.CalculateNextAutoID();
                            } while (Customer.Devices.Exists(p => p.Geraete_ID == SystemData.Active.AutoID));
                        }
                        catch (Exception exinner)
                        {
                            // If computing the next ID fails, the user is told no auto ID is free
                            // and the method returns without saving; the one-second wait blocks
                            // the UI thread before the wait indicator closes. If showing the
                            // notice itself throws, the exception is logged and execution carries
                            // on to CheckSave.
                            try
                            {
                                Globals.Logger.LogException(exinner);
                                new ManualResetEvent(false).WaitOne(1000);
                                Globals.CloseWait();
                                Globals.Logger.Debug("Stop Save Device");
                                InformationPopup.Show(Globals.Translator._("Achtung"),
                                    Globals.Translator._("Keine freie Auto-ID"));
                                return;
                            }
                            catch (Exception exinner2)
                            {
                                Globals.Logger.LogException(exinner2);
                            }
                        }
                    }
                    else
                    {
                        device.Geraete_ID = SystemData.Active.AutoID;
                    }

                    try
                    {
                        // CheckSave runs before Save; an exception here starts the recovery below
                        // instead of ending the press.
                        device.CheckSave();
                    }
                    catch (Exception ex)
                    {
                        // Recovery after a failed CheckSave: the counter is re-seeded from the
                        // customer's device with the highest Geraete_Index, so the next computed
                        // ID follows the newest record rather than a stale counter value.
                        try
                        {
                            Globals.Logger.LogException(ex);
                            var selectedOrderedDevices =
                                Customer._Devices.OrderBy(snum => snum.Geraete_Index).ToList();
                            // With no devices at the customer the counter is left unchanged and
                            // only the retry below runs.
                            if (selectedOrderedDevices.Count >= 1)
                            {
                                var lastDevice =
                                    selectedOrderedDevices.Last();
                                SystemData.Active.AutoID = lastDevice.Geraete_ID;
                                try
                                {
                                    // An AutoID that CalculateAutoID rejects ends the press with a
                                    // notice that no free or valid auto ID exists, and nothing is
                                    // saved.
                                    SystemData.CalculateAutoID();
                                }
                                catch (Exception exinner)
                                {
                                    Globals.Logger.LogException(exinner);
                                    new ManualResetEvent(false).WaitOne(1000);
                                    Globals.CloseWait();
                                    Globals.Logger.Debug("Stop Save Device");
                                    InformationPopup.Show(Globals.Translator._("Achtung"),
                                        Globals.Translator._("Keine freie Auto-ID oder die Auto-ID hat ein ungültiges Format"));
                                    return;
                                }
                            }
                        }
                        catch (Exception exinner)
                        {
                            Globals.Logger.LogException(exinner);
                        }

                        // Second and last attempt: a fresh ID is taken and checked again; a second
                        // failure ends the press with the 'no free auto ID' notice and no save,
                        // unless showing that notice throws, in which case execution continues to
                        // Save.
                        try
                        {

                            device.Geraete_ID = SystemData.CalculateNextAutoID();
                            device.CheckSave();
                        }
                        catch (Exception exinner)
                        {

                            try
                            {
                                Globals.Logger.LogException(exinner);
                                new ManualResetEvent(false).WaitOne(1000);
                                Globals.CloseWait();
                                Globals.Logger.Debug("Stop Save Device");
                                InformationPopup.Show(Globals.Translator._("Achtung"),
                                    Globals.Translator._("Keine freie Auto-ID"));
                                return;
                            }
                            catch (Exception exinner2)
                            {
                                Globals.Logger.LogException(exinner2);
                            }

                        }

                    }

                    // A 100 ms pause on the UI thread before the device is written.
                    new ManualResetEvent(false).WaitOne(100);

                    Globals.Logger.Debug("Middle Smart Menu Save Device4");
                    // Save is reached after CheckSave passed on the first or second attempt, or
                    // after a failure whose notice could not be shown.
                    device.Save();
                    Globals.Logger.Debug("Middle Smart Menu Save Device4.1");
                    if (!device.Resolved)
                        device.ResolveRelations();

                    // After saving, the customer's relations are resolved again, the new device
                    // becomes the form's current Device, the department, if any, is refreshed and
                    // the form redraws.
                    Customer.ResolveRelations();
                    Device = device;
                    if (!Device.Resolved)
                        Device.ResolveRelations();
                    Department?.Refresh();
                    Globals.Logger.Debug("Middle Smart Menu Save Device5");
                    Refresh();
                }
            }
            catch (Exception ex)
            {
                // Any other exception during the press, whatever its cause, is logged and reported
                // with the 'no free auto ID' notice.
                try
                {
                    Globals.Logger.LogException(ex);
                    Globals.CloseWait();
                    Globals.Logger.Debug("Stop Smart Menu Save Device with Exception");
                    InformationPopup.Show(Globals.Translator._("Achtung"),
                        Globals.Translator._("Keine freie Auto-ID"));
                }
                catch (Exception exinner)
                {
                    Globals.Logger.LogException(exinner);
                }
            }

            // Reached after a completed save or after the outer catch; the early returns above
            // skip it.
            Globals.CloseWait();
            Globals.Logger.Debug("Stop Smart Menu Save Device");
        }

        /// <summary>
        /// Favourites menu: buttons 1 to 4 and 8 open other forms, 5 to 7 start a test sequence,
        /// and any other number does nothing.
        /// </summary>
        private void smFavoritButtonPressed(int buttNumber)
        {
            switch (buttNumber)
            {
                case 1:
                    SwitchTo("SettingsMenu");
                    break;
                case 2:
                    SwitchTo("Manage Database");
                    break;
                case 3:
                    SwitchTo("ExpertSettingsMenu");
                    break;
                case 4:
                    SwitchTo("SystemData");
                    // The form is switched first and then given the active system data record.
                    SystemDataForm.Instance.SystemData = SystemData.Active;
                    break;
                case 5:
                    try
                    {
                        // Buttons 5, 6 and 7 create sequence 1, 2 and 3 respectively, restore the
                        // threshold session from its backup and reset to it, then open the VDE
                        // menu; a failure is logged and the form stays on the favourites menu.
                        Program.ActiveSequence = Sequence.Create(1);
                        ThresholdList.RestoreSessionFromBackup();
                        ThresholdList.ResetToSession();
                        SwitchTo("VDEMenu");
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.LogException(ex);
                    }
                    break;
                case 6:
                    try
                    {
                        Program.ActiveSequence = Sequence.Create(2);
                        ThresholdList.RestoreSessionFromBackup();
                        ThresholdList.ResetToSession();
                        SwitchTo("VDEMenu");
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.LogException(ex);
                    }
                    break;
                case 7:
                    try
                    {
                        Program.ActiveSequence = Sequence.Create(3);
                        ThresholdList.RestoreSessionFromBackup();
                        ThresholdList.ResetToSession();
                        SwitchTo("VDEMenu");
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.LogException(ex);
                    }
                    break;
                case 8:
                    SwitchTo("Bluetooth");
                    break;
                default:
                    break;
            }
        }

        //////////////////////////////////////////////////////////////////////////////////////////////
        /// BTEC - SMART Menu 
        //////////////////////////////////////////////////////////////////////////////////////////////
        private void smMainMenuButtonPressed(int buttNumber)
        {
            switch (buttNumber)
            {
                // Buttons 1 and 3 change the menu level and reset smPage to 0 before redrawing, so
                // the template numbers computed in smDeviceButtonPressed start again from the
                // first page.
                case 1:
                    smartMenuLevel = SM0701;
                    smPage = 0;
                    smRefresh();
                    break;
                case 2:
                    SwitchTo("DeviceDataForm");
                    break;
                case 3:
                    smartMenuLevel = SMFAVO;
                    smPage = 0;
                    smRefresh();
                    break;
                case 4:
                    // Button 4 opens the keyboard prefilled with the current AutoID; the callback
                    // receives the entered text and logs the thread it runs on before changing
                    // anything.
                    Action<string> callback = t =>
                    {
                        try
                        {
                            var current = Thread.CurrentThread;
                            Globals.Logger.Debug(
                                $"{current.Name} AutoTestForm9 thread information " +
                                $"   Background: {current.IsBackground} " +
                                $"   Thread ID: {current.ManagedThreadId} ");

                            Globals.Logger.Debug(Name + "Thread ID: " + Thread.CurrentThread.ManagedThreadId);
                            // An empty entry keeps the current AutoID, but CalculateAutoID still
                            // runs on it; a value it rejects produces the 'no valid format' notice
                            // and is logged.
                            if( !string.IsNullOrEmpty(t) )
                                SystemData.Active.AutoID = t;
                            try
                            {
                                SystemData.CalculateAutoID();
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    Globals.Logger.LogException(ex);
                                    InformationPopup.Show(Globals.Translator._("Auto-ID hat kein gültiges Format"));
                                }
                                catch (Exception exinner)
                                {
                                    Globals.Logger.LogException(exinner);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Globals.Logger.LogException(ex);
                        }
                    };

                    KeyboardForm.GetValue(callback, "Auto-ID",
                        SystemData.Active.AutoID, null, null,
                        SystemData.Active.AutoID, true, false, false, null, false, null, null, false, true, true);
                    break;
                // Button 5 uploads the local database file to the cloud; without a stored cloud
                // user name and password the info form opens instead.
                case 5:
                    if (string.IsNullOrEmpty(User.ActiveUser.CloudUserName) || string.IsNullOrEmpty(User.ActiveUser.cloudPassword))
                    {
                        SwitchTo("BtecInfoForm");
                        return;
                    }
                    try
                    {
                        // cloudActive is set before contacting the cloud; if creating the client,
                        // reading the user or parsing it fails, handleCloudException reports it
                        // and the flag is cleared again.
                        cloudAccess.cloudActive = true;
                        cloudAccess client;
                        String data;
                        btecUser CloudUser;
                        try
                        {
                            client = createCloudAccess();
                            data = client.getData(btecCommands.rdBtecUser);
                            CloudUser = JsonConvert.DeserializeObject<btecUser>(data);
                        }
                        catch (Exception e)
                        {
                            Globals.Loading = false;
                            cloudAccess.handleCloudException(e);
                            cloudAccess.cloudActive = false;
                            return;
                        }

                        string projectId = "";
                        // A company with projects enabled needs a last project; with projects
                        // disabled last_project may be null, and the check below never reads it
                        // because company_enable_projects is false first.
                        if (CloudUser.last_project == null && CloudUser.company_enable_projects )    
                        {
                            InformationPopup.ShowError( Globals.Translator._( "Bitte zuerst ein Projekt auswählen" ) );
                            cloudAccess.cloudActive = false;
                            return;
                        }

                        // projectId stays empty unless projects are enabled and the last project's
                        // id is not -1; for example last_project.id 42 gives "42".
                        if (CloudUser.company_enable_projects && CloudUser.last_project.id != -1)
                            projectId = CloudUser.last_project.id.ToString();

                        Refresh();
                         
                        // The upload sends the file behind the current Program.AppDb; Loading is
                        // reset in the finally whether the call returns or throws, and an
                        // exception from the upload reaches the log in smButtonPressed.
                        var localFile = ((IFileDB)Program.AppDb).FullName;
                        Globals.Loading = true;
                        try
                        {
                            client.uploadBtecFile(this, localFile, projectId, progress, overlay,
                                bTecCallback);
                        }
                        finally
                        {
                            Globals.Loading = false;
                        }
                    }
                    finally
                    {

                    }                       
                    break;
                // Button 6 downloads a database from the cloud, through a project selection when
                // the company uses projects and a customer selection otherwise; the finally below
                // clears cloudActive on every exit, including a cancelled dialog.
                case 6:
                    if (string.IsNullOrEmpty(User.ActiveUser.CloudUserName) || string.IsNullOrEmpty(User.ActiveUser.cloudPassword))
                    {
                        SwitchTo("BtecInfoForm");
                        return;
                    }
                    try
                    {
                        cloudAccess.cloudActive = true;
                        try
                        {
                            Globals.Loading = true;
                            cloudAccess client;
                            String data;
                            btecUser CloudUser;
                            client = createCloudAccess();

                            data = client.getData(btecCommands.rdBtecUser);
                            CloudUser = JsonConvert.DeserializeObject<btecUser>(data);
                            if (CloudUser.company_enable_projects)
                            {
                                List<string> args = new List<string>();
                                args.Add("limit=1");
                                // The project dictionary maps id strings to names; each key goes
                                // through Convert.ToInt32, so a non-numeric key throws and is
                                // handled by handleCloudException below.
                                data = client.getData(btecCommands.rdBtecProjectDict);
                                Dictionary<string, string> rd = JsonConvert.DeserializeObject<Dictionary<string, string>>(data);
                                var sortedProjects = rd.Select(p => new btcProjectData() { id = Convert.ToInt32(p.Key), name = p.Value }).ToList();
                                btecProjects projects = new btecProjects();
                                projects.count = sortedProjects.Count;
                                projects.results = sortedProjects;

                                string projectName = CloudUser.actualProject;
                                // -1 stands for no last project; id and the name taken from
                                // actualProject are passed by ref to the dialog.
                                int projectId = -1;
                                if (CloudUser.last_project != null)
                                    projectId = CloudUser.last_project.id;


                                // Loading is cleared before the dialog opens; Cancel leaves the
                                // current database active.
                                Globals.Loading = false;
                                var dr = SelectBtecProject.selectBtecProject(projects, ref projectName, ref projectId, client, false, true);
                                if (dr == DialogResult.Cancel)
                                {
                                    return;
                                }
                                // An empty lastCreatedBtecFile means no file was produced, and the
                                // current database stays active.
                                if (client.lastCreatedBtecFile != "")
                                {
                                    try
                                    {
                                        // The downloaded file becomes Program.AppDb; when an
                                        // AppManager exists, manufacturers and departments are
                                        // loaded, and setNewAppDB gets true on this branch and
                                        // false on the customer branch.
                                        Program.AppDb = new SqlLiteDb(client.lastCreatedBtecFile);
                                        if (Program.AppManager != null)
                                        {
                                            Program.AppManager.GetAll<Manufacturer>();
                                            Program.AppManager.GetAll<Department>();
                                        }
                                        setNewAppDB(true);
                                        var fi = new System.IO.FileInfo(client.lastCreatedBtecFile);
                                        // Config is updated only after the new database opened, so
                                        // in the catch Config.GetDB() still returns the previously
                                        // configured database, which then replaces the one that
                                        // failed.
                                        Config.DB_DIR = fi.DirectoryName;
                                        Config.DB_NAME = fi.Name;
                                    }
                                    catch (Exception e)
                                    {
                                        Program.AppDb = Config.GetDB();
                                        Globals.Logger.LogException(e);
                                        Globals.Loading = false;
                                        string fileName = System.IO.Path.GetFileName(client.lastCreatedBtecFile);

                                        InformationPopup.ShowError(Globals.Translator._(
                                            "Die Datenbank ${file} konnte nicht gelesen werden.",
                                            new Dictionary<string, object>() {{"file", fileName}}));
                                    }
                                }
                            }
                            else
                            {
                                // Without projects the file is created from a customer chosen
                                // through SelectBtecCustomer; the result is handled like in the
                                // project branch except that setNewAppDB receives false.
                                var dr = SelectBtecCustomer.createFileFromCustomer(CloudUser, client);
                                if (dr == DialogResult.Cancel)
                                {
                                    return;
                                }
                                if (client.lastCreatedBtecFile != "")
                                {
                                    try
                                    {
                                        Program.AppDb = new SqlLiteDb(client.lastCreatedBtecFile);
                                        if (Program.AppManager != null)
                                        {
                                            Program.AppManager.GetAll<Manufacturer>();
                                            Program.AppManager.GetAll<Department>();
                                        }
                                        setNewAppDB(false);
                                        var fi = new System.IO.FileInfo(client.lastCreatedBtecFile);
                                        Config.DB_DIR = fi.DirectoryName;
                                        Config.DB_NAME = fi.Name;
                                    }
                                    catch (Exception e)
                                    {
                                        Program.AppDb = Config.GetDB();
                                        Globals.Logger.LogException(e);
                                        Globals.Loading = false;
                                        string fileName = System.IO.Path.GetFileName(client.lastCreatedBtecFile);

                                        InformationPopup.ShowError(Globals.Translator._(
                                            "Die Datenbank ${file} konnte nicht gelesen werden.",
                                            new Dictionary<string, object>() {{"file", fileName}}));
                                    }

                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Globals.Loading = false;
                            cloudAccess.handleCloudException(e);
                        }
                    }
                    finally
                    {
                           // Cleared here for downloads; for uploads bTecCallback clears it when
                           // the upload reports back.
                           cloudAccess.cloudActive = false;
                    }
                    break;
                // Button 7 shows BtecDBForm modally, with TelverenForm.Current pointing to it
                // while open and back to this form after it closes; cloudActive is cleared in the
                // finally on every exit.
                case 7:
                    if (string.IsNullOrEmpty(User.ActiveUser.CloudUserName) || string.IsNullOrEmpty(User.ActiveUser.cloudPassword))
                    {
                        SwitchTo("BtecInfoForm");
                        return;
                    }
                    try
                    {
                        cloudAccess.cloudActive = true;
                        Globals.Loading = false;
                        BtecDBForm f = new BtecDBForm();
                        try
                        {
                            f.InitForm();


                            TelverenForm.Current = f;
                            f.ShowDialog();
                            TelverenForm.Current = this;
                        }
                        catch (Exception e)
                        {
                            cloudAccess.handleCloudException(e);
                        }                        
                    }
                    finally
                    {
                        cloudAccess.cloudActive = false;
                    }
                    break;
                // Button 8 and unknown numbers do nothing.
                case 8:
                    break;

                default:
                    break;
            }

        }

        /// <summary>
        /// Builds the cloud client from the active user's name, password and token; proxy address
        /// and port come from the registry settings when the proxy is enabled, otherwise an empty
        /// address with port 8080 is passed. Exceptions reach the caller unchanged.
        /// </summary>
        private cloudAccess createCloudAccess()
        {
            try
            {
                Globals.Loading = false;
                if (Registry.PROXY.Instance.EnableProxy == true)
                    return new cloudAccess(User.ActiveUser.CloudUserName, User.ActiveUser.cloudPassword, User.ActiveUser.CloudToken, Registry.PROXY.Instance.ProxyAddress, Registry.PROXY.Instance.ProxyPort);
                else
                    return new cloudAccess(User.ActiveUser.CloudUserName, User.ActiveUser.cloudPassword, User.ActiveUser.CloudToken, "", 8080);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Upload completion: points the DataManager of each loaded object (department, customer,
        /// the device and its test run, the active test run item) at the current Program.AppDb,
        /// whether the upload succeeded or not.
        /// </summary>
        private void bTecCallback(bool success)
        {
            if (this.Department != null)
                this.Department.DataManager.Db = Program.AppDb;
            if (this.Customer != null)
                this.Customer.DataManager.Db = Program.AppDb;
            if (this.Device != null)
                if (this.Device.TestRun != null)
                    this.Device.TestRun.DataManager.Db = Program.AppDb;
            if (this.TestRunItem != null)
                if (this.TestRunItem.ActiveItem != null)
                    this.TestRunItem.ActiveItem.DataManager.Db = Program.AppDb;
            if (this.Device != null)
                this.Device.DataManager.Db = Program.AppDb;

            Globals.Loading = false;
            // On failure only the rebinding happens and cloudAccess.cloudActive is cleared.
            if (!success)
            {
                cloudAccess.cloudActive = false;
                return;
            }
            // On success a non-blocking notice is shown and kept for five seconds while messages
            // are pumped every 250 ms, about 20 rounds, so the UI keeps processing events; then
            // the popup is closed and cloudActive cleared.
            Thread.Sleep(250);
            Application.DoEvents();
            InformationPopup.ShowInformationAsync(Globals.Translator.Translate("Information"), Globals.Translator.Translate("Datei erfolgreich hochgeladen", new object[0]));

            DateTime endTime = DateTime.Now.AddSeconds(5);
            while (DateTime.Now < endTime)
            {
                Thread.Sleep(250);
                Application.DoEvents();
            }
            InformationPopup.ClosePopup();
            Thread.Sleep(250);
            Application.DoEvents();
            cloudAccess.cloudActive = false;
        }

        /// <summary>
        /// Routes a button number by the current menu level: SM0701, 70 and SM0544 go to device
        /// creation, SMFAVO to the favourites, every other level to the main menu. Exceptions from
        /// any of them are logged here, so none leaves the click handler.
        /// </summary>
        private void smButtonPressed(int buttNum)
        {
            try
            {
                switch (smartMenuLevel)
                {
                    case SM0701:
                    case 70:
                    case SM0544:
                        smDeviceButtonPressed(buttNum);
                        break;
                    case SMFAVO:
                        smFavoritButtonPressed(buttNum);
                        break;
                    default:
                        smMainMenuButtonPressed(buttNum);
                        break;
                }
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Each of the eight click handlers passes its fixed button number, 1 to 8, to
        /// smButtonPressed.
        /// </summary>
        private void smartMenuButton1_Click(object sender, EventArgs e)
        {
            smButtonPressed(1);
        }

        private void smartMenuButton2_Click(object sender, EventArgs e)
        {
            smButtonPressed(2);
        }

        private void smartMenuButton3_Click(object sender, EventArgs e)
        {
            smButtonPressed(3);
        }

        private void smartMenuButton4_Click(object sender, EventArgs e)
        {
            smButtonPressed(4);
        }

        private void smartMenuButton5_Click(object sender, EventArgs e)
        {
            smButtonPressed(5);
        }

        private void smartMenuButton6_Click(object sender, EventArgs e)
        {
            smButtonPressed(6);
        }

        private void smartMenuButton7_Click(object sender, EventArgs e)
        {
            smButtonPressed(7);
        }

        private void smartMenuButton8_Click(object sender, EventArgs e)
        {
            smButtonPressed(8);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true and the container exists;
            // base.Dispose runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
