using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using Telveren;
using Telveren.Core;
using Telveren.Core.Data;
using Telveren.Core.IO;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Telveren.Gui.Forms.Popup;
using Telveren.IO;
using RENRIDOR.App.Forms.Settings.Database;
using RENRIDOR.App.Forms.Settings.Exchange;
using RENRIDOR.Core;
using RENRIDOR.Core.Application;
using RENRIDOR.Core.Gui.Forms.Popup;
using RENRIDOR.Core.IO;
using RENRIDOR.Core.Meter.TestUid;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.UserDB;
using RENRIDOR.Core.Tester;

namespace RENRIDOR.App.Forms.Tests.Auto
{
    public partial class AutoTestForm : TelverenMenuForm
    {
        private void editTelveren_Click(object sender, EventArgs e)
        {
            try
            {
                if (SelectedItem == DatabaseItem)
                {
                    try
                    {
                        if (Globals.Ask("Datenbankprüfung", "Für die Verwendung dieser Datenbank wird eine Datenbankprüfung empfohlen. Bei vielen Kunden oder Abteilungen kann die Prüfung lange dauern. Möchten Sie die Prüfung jetzt durchführen?"))
                        {
                            Globals.Loading = true;
                            Refresh();
                            Updater.DepartmentUpdate();
                            if (Customer != null) Customer.ResolveRelations();
                            if (Department != null) Department.ResolveRelations();
                            if (Device != null) Device.ResolveRelations();
                            Refresh();
                            telverenList.SelectedItem = CustomerInfoItem;
                            telverenList.SelectedItem = DatabaseItem;

                            Globals.Loading = false;
                            InformationPopup.Show("Die Datenbank wurde erfolgreich geprüft.");
                        }
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.LogException(ex);
                    }
                    finally
                    {
                        Globals.Loading = false;
                    }
                }
                else if (SelectedItem == CustomerItem)
                {
                    SwitchTo("Edit customer");
                    EditCustomerForm.Instance.Customer = Customer;
                }
                else if (SelectedItem == DepartmentItem)
                    KeyboardForm.GetValue<string>(delegate(string value)
                    {
                        Department.Name = value;
                        Department.Save();
                    }, "Abteilung", Department.Name);
                else if (SelectedItem == DeviceItem1 || SelectedItem == DeviceItem2 || SelectedItem == OverdueItem || SelectedItem == TestRunItem)
                {
                    if (Device != null)
                    {
                        Globals.Loading = true;
                        try
                        {
                            Device.Refresh();
                            if (!Device.Resolved)
                                Device.ResolveRelations();
                            SwitchTo("Edit device");
                            EditDeviceForm.Instance.Device = Device;
                        }
                        finally
                        {
                            Globals.Loading = false;
                        }
                    }
                }
                else
                {
                    SwitchTo("Edit device");
                    EditDeviceForm.Instance.Device = Device;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Globals.Logger.LogException(ex);
                    InformationPopup.ShowError(Globals.Translator._("Datenbankfehler"));

                }
                catch (Exception ex2)
                {
                    Globals.Logger.LogException(ex2);
                }
            }
        }

        private void collapseLastTest()
        {
            try
            {
                if (LastTestItems != null)
                {
                    foreach (TelverenListItem lti in LastTestItems)
                    {
                        telverenList.RemoveItem(lti);
                    }
                    telverenList.ScrollToPosition(0);
                }
                telverenList.Refresh();
                LastTestExpanded = false;
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        public void toggleLastTest(object sender, EventArgs e)
        {
            try
            {
                if (Device != null)
                {
                    Sequence sequence = null;
                    if (Device.Sequences == null || Device.Sequences.Count == 0)
                    {
                        Device.ResolveRelations();
                    }
                    var tr = TelverenComboBoxOptionsForm.GetValue<TestResult>(Globals.Translator._("Prüfungen"), Device.TestResults.OrderByDescending(l => l.Datum));

                    if (tr != null)
                    {
                        sequence = Device.Sequences.FirstOrDefault(l => l.TestResult != null && l.TestResult.Id == tr.Id);
                        if (sequence == null)
                        {
                            try
                            {
                                foreach (Sequence s in Device.Sequences)
                                {
                                    if (s.TestResult == null || !s.TestResult.Resolved)
                                    {
                                        s.ResolveRelations();
                                        s.Refresh();
                                    }
                                    if (s != null && s.TestResult != null && s.TestResult.Id == tr.Id)
                                    {
                                        sequence = s;
                                        break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Globals.Logger.LogException(ex);
                            }
                        }

                        if (sequence == null)
                        {
                            sequence = Sequence.Create(Device);
                            sequence.TestResult = tr;
                            sequence.StartDate = tr.Datum;
                            sequence.Remark = tr.Bemerkung == null ? "" : tr.Bemerkung;
                            sequence.MissingInformation = true;
                        }
                        else
                        {
                            if (!sequence.Resolved)
                            {
                                sequence.ResolveRelations();
                            }

                        }
                        if (sequence != null)
                        {
                            if (!tr.Resolved)
                            {
                                tr.ResolveRelations();
                            }
                            sequence.ViewTest = sequence.TestResult.SynthesizeQuestions();
                            sequence.Procedures = sequence.TestResult.SynthesizeProcedures(sequence);


                            #region Prüfablauf interpretieren


                            sequence.DeviceConnectionTestDone = ((sequence.TestResult.Pruefablauf_getestet & 2) > 0);
                            // Prüfungsverbindung-OK-Kriterium ist, wenn überhaupt nichts falsch ist, also 0x0002 nicht gesetzt.

                            sequence.IsDeviceConnectionOk = ((sequence.TestResult.Pruefablauf_ok & 2) <= 0);
                            #endregion

                            Program.ActiveSequence = sequence;
                            TestCompletedForm testCompletedForm = (TestCompletedForm)TelverenForm.RegisteredForms["Test completed"].Form;
                            testCompletedForm.IsReview = true;
                            SwitchTo("Test completed");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }
        public string GetNextAutoId()
        {
            string autoId = null;


            if (Customer == null)
            {
                return null;
            }

            if (Customer.Devices == null)
            {
                return SystemData.Active.AutoID;
            }


            if (Customer.Devices.Exists(d => d.Geraete_ID == SystemData.Active.AutoID))
            {
                try
                {
                    do
                    {
                        autoId = SystemData.CalculateNextAutoID();
                    } while (Customer.Devices.Exists(d => d.Geraete_ID == SystemData.Active.AutoID));
                }
                catch (Exception ex)
                {
                    try
                    {
                        Globals.Logger.LogException(ex);
                        InformationPopup.Show(Globals.Translator._("Achtung"), Globals.Translator._("Keine freie Auto-ID"));

                        return null;
                    }
                    catch (Exception ex2)
                    {
                        Globals.Logger.LogException(ex2);
                    }
                }
            }
            else
            {
                autoId = SystemData.Active.AutoID;
            }

            return autoId;
        }

        public Device GetSmartMenuDevice(int number)
        {
            Device dvc = null;

            try
            {
                DataManager db = DataManager.GetInstance("app");
                if (db != null)
                {
                    dvc = db.GetEntityWhere<Device>("Geraete_Vorlagen_ID = '"+number.ToString()+"'");
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Globals.Logger.LogException(ex);
                    dvc = null;
                }
                catch (Exception ex2)
                {
                    Globals.Logger.LogException(ex2);
                }
            }
            return dvc;
        }

        void smFooter()
        {
            Device dvc;
            switch (smartMenuLevel)
            {
                case SM0701:
                    dvc = GetSmartMenuDevice(SM0701);
                    if (dvc != null)
                    {
                        smFooterButtonRef(smartMenuFooterButton1, dvc.Geraete_VorlButtZeile1, true, true);
                    }
                    else
                        smFooterButtonRef(smartMenuFooterButton1, "701/702", true, true);

                    smFooterButtonRef(smartMenuFooterButton2, (smPage + 1).ToString() + ">>", true, true);
                    break;
                case SM0751:
                    dvc = GetSmartMenuDevice(SM0751);
                    if (dvc != null)
                    {
                        smFooterButtonRef(smartMenuFooterButton1, dvc.Geraete_VorlButtZeile1, true, true);
                    }
                    else
                        smFooterButtonRef(smartMenuFooterButton1, "0751", true, true);
                    smFooterButtonRef(smartMenuFooterButton2, (smPage + 1).ToString() + ">>", true, true);
                    break;
                case SM0544:
                    dvc = GetSmartMenuDevice(SM0544);
                    if (dvc != null)
                    {
                        smFooterButtonRef(smartMenuFooterButton1, dvc.Geraete_VorlButtZeile1, true, true);
                    }
                    else
                        smFooterButtonRef(smartMenuFooterButton1, "0544", true, true);
                    smFooterButtonRef(smartMenuFooterButton2, (smPage + 1).ToString() + ">>", true, true);
                    break;
                case SMMAIN+120:
                    smFooterButtonRef(smartMenuFooterButton1, "Zurück", true, true);
                    smFooterButtonRef(smartMenuFooterButton2, (smPage + 1).ToString() + ">>", false, true);
                    break;
                case SMMAIN:
                default:
                    smFooterButtonRef(smartMenuFooterButton1, "Geräte", false, true);
                    smFooterButtonRef(smartMenuFooterButton2, (smPage + 1).ToString() + ">>", false, true);
                    break;

            }

        }
        void smMainMenu()
        {
            smButtonRef(smartMenuButton1, "Geräte-vorlage", true, true);
            smButtonRef(smartMenuButton2, "Geräte-daten", true, true);
            smButtonRef(smartMenuButton3, "Favoriten", true, true);
            if (SystemData.Active.AutoIDEnable)
                smButtonRef(smartMenuButton4, "Auto-ID", true, true);
            else
                smButtonRef(smartMenuButton4, "", false, false);

            bool debugG = false;
#if DEBUG
            debugG = true;
#endif
            if (debugG)
            {
                smButtonRef(smartMenuButton5, "BTEC Upload aktuelle Datenbank", true, true);
                smButtonRef(smartMenuButton6, "BTEC Datenbank aus Projekt erzeugen", true, true);
                smButtonRef(smartMenuButton7, "BTEC Dateien", true, true);
            }
            else
            {
                smButtonRef(smartMenuButton5, "", false, false);
                smButtonRef(smartMenuButton6, "", false, false);
                smButtonRef(smartMenuButton7, "", false, false);
            }


            smButtonRef(smartMenuButton8, "Einstell.", false, false);

        }

        void smFavorite()
        {
            smButtonRef(smartMenuButton1, "Einstell.", true, true);
            smButtonRef(smartMenuButton2, "Datenbank", true, true);
            smButtonRef(smartMenuButton3, "Experten-einstell.", User.ActiveUser.Role.AccessExpertSettings, true);
            smButtonRef(smartMenuButton4, "System-daten", true, true);
            smButtonRef(smartMenuButton5, "VDE0701 Manuell", true, true);
            smButtonRef(smartMenuButton6, "VDE0751 Manuell", true, true);
            smButtonRef(smartMenuButton7, "VDE0544 Manuell", Config.WeldingCard, true);
            smButtonRef(smartMenuButton8, "Blue-tooth", true, true);
        }
        string smBuildButtonText(Device temp)
        {
            string retVal = temp.Geraete_VorlButtZeile1 + "\n" +
                            temp.Geraete_VorlButtZeile2 + "\n" +
                            temp.Geraete_VorlButtZeile3 + "\n" +
                            temp.Geraete_VorlButtZeile4 + "\n";

            return retVal;
        }
        void smartMenuLoadDevices()
        {
            int cnt = 0;
            int number = 0;

            if (smDeviceList != null)
                smDeviceList.Clear();
            else
                smDeviceList = new List<Device>();

            for(cnt = 1; cnt < 9; cnt++)
            {
                number = cnt + smPage*SMMAIN + smartMenuLevel;
                Device dvc = GetSmartMenuDevice(number);
                if(dvc!=null)
                {
                    switch (cnt)
                    {
                        case 1:
                            smartMenuButton1.Text = smBuildButtonText(dvc);
                            smartMenuButton1.TextVAlign = TelverenTextVerticalAlign.Top;
                            smartMenuButton1.Visible = true;
                            smartMenuButton1.Refresh();
                            break;
                        case 2:
                            smartMenuButton2.Text = smBuildButtonText(dvc);
                            smartMenuButton2.TextVAlign = TelverenTextVerticalAlign.Top;
                            smartMenuButton2.Visible = true;
                            smartMenuButton2.Refresh();
                            break;
                        case 3:
                            smartMenuButton3.Text = smBuildButtonText(dvc);
                            smartMenuButton3.TextVAlign = TelverenTextVerticalAlign.Top;
                            smartMenuButton3.Visible = true;
                            smartMenuButton3.Refresh();
                            break;
                        case 4:
                            smartMenuButton4.Text = smBuildButtonText(dvc);
                            smartMenuButton4.TextVAlign = TelverenTextVerticalAlign.Top;
                            smartMenuButton4.Visible = true;
                            smartMenuButton4.Refresh();
                            break;
                        case 5:
                            smartMenuButton5.Text = smBuildButtonText(dvc);
                            smartMenuButton5.TextVAlign = TelverenTextVerticalAlign.Top;
                            smartMenuButton5.Visible = true;
                            smartMenuButton5.Refresh();
                            break;
                        case 6:
                            smartMenuButton6.Text = smBuildButtonText(dvc);
                            smartMenuButton6.TextVAlign = TelverenTextVerticalAlign.Top;
                            smartMenuButton6.Visible = true;
                            smartMenuButton6.Refresh();
                            break;
                        case 7:
                            smartMenuButton7.Text = smBuildButtonText(dvc);
                            smartMenuButton7.TextVAlign = TelverenTextVerticalAlign.Top;
                            smartMenuButton7.Visible = true;
                            smartMenuButton7.Refresh();
                            break;
                        case 8:
                            smartMenuButton8.Text = smBuildButtonText(dvc);
                            smartMenuButton8.TextVAlign = TelverenTextVerticalAlign.Top;
                            smartMenuButton8.Visible = true;
                            smartMenuButton8.Refresh();
                            break;
                    }

                    smDeviceList.Add(dvc);
                }
                else
                {
                    switch (cnt)
                    {
                        case 1:
                            smartMenuButton1.Visible = false;
                            smartMenuButton1.Refresh();
                            break;
                        case 2:
                            smartMenuButton2.Visible = false;
                            smartMenuButton2.Refresh();
                            break;
                        case 3:
                            smartMenuButton3.Visible = false;
                            smartMenuButton3.Refresh();
                            break;
                        case 4:
                            smartMenuButton4.Visible = false;
                            smartMenuButton4.Refresh();
                            break;
                        case 5:
                            smartMenuButton5.Visible = false;
                            smartMenuButton5.Refresh();
                            break;
                        case 6:
                            smartMenuButton6.Visible = false;
                            smartMenuButton6.Refresh();
                            break;
                        case 7:
                            smartMenuButton7.Visible = false;
                            smartMenuButton7.Refresh();
                            break;
                        case 8:
                            smartMenuButton8.Visible = false;
                            smartMenuButton8.Refresh();
                            break;
                    }

                }
            }
        }

        void smButtonRef(TelverenButtonBig butt, string text, bool visible, bool translate = true)
        {
            butt.Text = translate ? Globals.Translator._(text) : text;
            string rt = butt.Text;
            if (rt.Count(c=>c=='\n')>1)
                butt.TextVAlign = TelverenTextVerticalAlign.Top;
            else
                butt.TextVAlign = TelverenTextVerticalAlign.Middle;

            butt.Visible = visible;
            butt.Refresh();
        }
        void smFooterButtonRef(TelverenButtonSmall butt, string text, bool visible, bool translate=true)
        {
            butt.Text = translate ? Globals.Translator._(text) : text;
            if (butt.Text.Contains("\n") || butt.Text.Contains("\r"))
                butt.TextVAlign = TelverenTextVerticalAlign.Top;
            else
                butt.TextVAlign = TelverenTextVerticalAlign.Middle;
            butt.Visible = visible;
            butt.Refresh();
        }
        void smRefresh()
        {
            if (SetupObject.Instance.AllowSmartMenu)
            {
                switch (smartMenuLevel)
                {
                    case SM0701:
                    case SM0751:
                    case SM0544:
                        smartMenuLoadDevices();
                        break;
                    case SMMAIN + 120:
                        smFavorite();
                        break;
                    case SMMAIN:
                    default:
                        smMainMenu();
                        break;

                }
                smFooter();
            }
        }

        private void burgerMenu_Click(object sender, EventArgs e)
        {
            try
            {
                smartMenuLevel = SMMAIN;
                smRefresh();
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        private void smartMenuFooterButton1_Click(object sender, EventArgs e)
        {
            try
            {
                switch (smartMenuLevel)
                {
                    case SMMAIN:
                        smartMenuLevel = SM0701;
                        break;
                    case SM0701:
                        smartMenuLevel = SM0751;
                        break;
                    case SM0751:
                        smartMenuLevel = SM0544;
                        break;
                    case SM0544:
                        smartMenuLevel = SMMAIN;
                        break;
                    case SMMAIN+120:
                        smartMenuLevel = SMMAIN;
                        break;
                    default:
                        smartMenuLevel = SMMAIN;
                        break;

                }
                smPage = 0;
                smRefresh();
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }

        }

        private void smartMenuFooterButton2_Click(object sender, EventArgs e)
        {

            try
            {
               
                switch (smartMenuLevel)
                {
                    
                    default:
                        if (smPage < 2)
                            smPage++;
                        else
                            smPage = 0;
                        break;

                }
                    
                smRefresh();
                
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }
        
    }
}
