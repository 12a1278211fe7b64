/*
 * Drives a paged smart menu of template devices on the device editing form. smartMenuLevel picks a
 * menu block and smPage picks one of three pages; smartMenuLoadDevices turns those two values into
 * eight lookup IDs, fetches each with GetSmartMenuDevice and fills, empties or hides the eight
 * slot buttons. Footer button 1 cycles through the blocks and footer button 2 through the pages,
 * and both reload through smartMenuFooterRefresh or smartMenuLoadDevices; smartMenuLoadMain shows
 * the add entry instead of slots. smShowOnlyOneButton derives level and page from the edited
 * device's template ID. smartMenuButtonRefresh repaints every control once the state has changed.
 */
using System;
using static Telveren.Globals;
using System.Collections.Generic;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.Common;
using System.Linq;

namespace RENRIDOR.App.Forms.Settings.Database
{
    public partial class EditDeviceForm : Telveren.Gui.Forms.TelverenMenuForm
    {
        // footer button refresh
        private void smFooterButtonRef(TelverenButtonSmall butt, string text, bool visible)
        {
            butt.Text = text;
            // A line break anywhere in the text means a multi-line label, so it is top aligned;
            // single-line text stays vertically centred.
            if (butt.Text.Contains("\n") || butt.Text.Contains("\r"))
                butt.TextVAlign = TelverenTextVerticalAlign.Top;
            else
                butt.TextVAlign = TelverenTextVerticalAlign.Middle;

            butt.Visible = visible;
            butt.Refresh();
        }

        // footer button actualizing
        private void smartMenuFooterRefresh()
        {
            Device temp;
            switch (smartMenuLevel)
            {
                case SM0701:
                    // Each device block takes its footer label from the first text line of the
                    // device stored at the block's own ID; when no such device is found, a fixed
                    // label is used instead.
                    temp = GetSmartMenuDevice(SM0701, false);
                    if (temp != null)
                    {
                        // Footer 1 referenced to Level 701/2
                        smFooterButtonRef(this.smartMenuFooterButton1, temp.Geraete_VorlButtZeile1, true);
                    }
                    else
                        smFooterButtonRef(smartMenuFooterButton1, "701/702", true);

                    // Footer 2 shows the one-based page number, so smPage 0 reads "1>>"; the
                    // central smartMenuButton is hidden in every device block.
                    smFooterButtonRef(this.smartMenuFooterButton2, (smPage + 1).ToString() + ">>", true);
                    smFooterButtonRef(smartMenuButton, " ", false);
                    break;
                case SM0751:
                    temp = GetSmartMenuDevice(SM0751, false);
                    if (temp != null)
                    {
                        // Footer 1 referenced to Level 751
                        smFooterButtonRef(this.smartMenuFooterButton1, temp.Geraete_VorlButtZeile1, true);
                    }
                    else
                        smFooterButtonRef(smartMenuFooterButton1, "0751", true);

                    smFooterButtonRef(this.smartMenuFooterButton2, (smPage + 1).ToString() + ">>", true);
                    smFooterButtonRef(smartMenuButton, " ", false);
                    break;
                case SM0544:
                    temp = GetSmartMenuDevice(SM0544, false);
                    if (temp != null)
                    {
                        // Footer 1 referenced to Level 544
                        smFooterButtonRef(this.smartMenuFooterButton1, temp.Geraete_VorlButtZeile1, true);
                    }
                    else
                        smFooterButtonRef(smartMenuFooterButton1, "0544", true);

                    smFooterButtonRef(this.smartMenuFooterButton2, (smPage + 1).ToString() + ">>", true);
                    smFooterButtonRef(smartMenuButton, " ", false);
                    break;

                case SMMAIN:
                case SMFAVO:
                // Main, favourites and any unknown level hide all three buttons; their texts are
                // still set so they are ready when shown again.
                default:
                    // all footer buttons hidden
                    smFooterButtonRef(this.smartMenuFooterButton1, "701/702", false);
                    smFooterButtonRef(this.smartMenuFooterButton2, (smPage + 1).ToString() + ">>", false);
                    smFooterButtonRef(this.smartMenuButton, "Taste zeigen", false);
                    break;
            }

            // The main level shows the add entry instead of device slots; every other level,
            // favourites included, loads the eight device slots of the current page.
            if (smartMenuLevel == SMMAIN)
                smartMenuLoadMain();
            else 
                smartMenuLoadDevices();

            smartMenuButtonRefresh();
        }

        //footer button clicked
        private void smartMenuFooterButton1_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Each click moves main to 701/702, 701/702 to 751, 751 to 544 and 544 back to
                // main; favourites and unknown levels fall back to main.
                switch (smartMenuLevel)
                {
                    case SMMAIN:
                        smartMenuLevel = SM0701;  // Smartmenu 701/702
                        break;
                    case SM0701:
                        smartMenuLevel = SM0751;  // Smartmenu 0751
                        break;
                    case SM0751:
                        smartMenuLevel = SM0544;  // Smartmenu 0544
                        break;
                    case SM0544:
                        smartMenuLevel = SMMAIN;  // Smartmenu Overview
                        break;
                    case SMFAVO:
                        smartMenuLevel = SMMAIN;  // Smartmenu Overview
                        break;
                    default:
                        smartMenuLevel = SMMAIN;  // Smartmenu Overview
                        break;
                }

                // Every block change starts on the first page; the check below then skips main
                // when the form is not editing a template device, so the cycle goes from 544
                // straight to 701/702.
                smPage = 0;

                // can't choose template or create new from template
                if (isSmartMenuTemplateDevice == false && smartMenuLevel == SMMAIN)
                    smartMenuLevel = SM0701;  // Smartmenu 701/702

                smartMenuFooterRefresh();

                if (smartMenuLevel == SMMAIN)
                    smartMenuLoadMain();
                else
                    smartMenuLoadDevices();

                smartMenuButtonRefresh();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failing lookup leaves the menu in
                // whatever state it had reached.
                Logger.LogException(ex);
            }
        }

        private void smartMenuFooterButton2_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Pages run 0, 1 and 2 and wrap from the third back to the first, matching the
                // three ten-ID pages per block that smartMenuLoadDevices addresses; for example
                // smPage 2 is labelled "3>>".
                if (smPage >= 2)
                    smPage = 0;
                else
                    smPage++;

                this.smartMenuFooterButton2.Text = (smPage + 1).ToString() + ">>";

                // Only the device slots are reloaded; the block level stays unchanged.
                smartMenuLoadDevices();
                smartMenuButtonRefresh();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }


        /// <summary>
        /// Switches the panel to the main overview: all eight slots and both footers are hidden,
        /// and only the add button and the central smartMenuButton remain.
        /// </summary>
        private void smartMenuLoadMain()
        {
            // Add + Create new Template
            this.smartMenuButton1.Visible = false;

            // Smartmenu main categories
            this.smartMenuButton2.Visible = false;
            this.smartMenuButton3.Visible = false;
            this.smartMenuButton4.Visible = false;
            this.smartMenuButton5.Visible = false;
            this.smartMenuButton6.Visible = false;
            this.smartMenuButton7.Visible = false;
            this.smartMenuButton8.Visible = false;

            this.smartMenuButtonAdd.Visible = true;
            this.smartMenuButton.Visible = true;

            this.smartMenuFooterButton1.Visible = false;
            this.smartMenuFooterButton2.Visible = false;

            // Clearing this flag lets later empty slots show as placeholders again for template
            // devices instead of being hidden.
            smShowThisDeviceOnly = false;
        }

        private string smBuildButtonText(Device temp)
        {
            // Joins the four stored text lines with line breaks, including one after the fourth,
            // so the label always counts as multi-line and is shown top aligned.
            string buttonText = temp.Geraete_VorlButtZeile1 + "\n" +
                                temp.Geraete_VorlButtZeile2 + "\n" +
                                temp.Geraete_VorlButtZeile3 + "\n" +
                                temp.Geraete_VorlButtZeile4 + "\n";
            return buttonText;
        }

        public void smShowOnlyOneButton()
        {
            // Without a device there is no template ID to locate, so the menu is left as it is.
            if (this.Device == null)
                return;

            // Convert.ToInt16 throws an OverflowException for an ID outside the Int16 range, and
            // nothing here catches it.
            int buttonId = System.Convert.ToInt16(this.Device.Geraete_Vorlagen_ID);

            // IDs above SMFAVO are not reduced and keep the current level; only the page is
            // derived from them below.
            if (buttonId <= SMFAVO)
            {
                Device temp;

                // The blocks are tested from SM0544 down to SM0701 and the first bound the ID
                // exceeds wins; the ID is reduced to its offset within that block, and the footer
                // label is read from the block's own device, with a fixed fallback.
                if (buttonId > SM0544)
                {
                    // Value are bigger than 544 - load the 544 menu and footer button
                    buttonId = buttonId - SM0544;
                    smartMenuLevel = SM0544;
                    temp = GetSmartMenuDevice(SM0544, false);
                    smartMenuFooterButton1.Text = (temp != null) ? temp.Geraete_VorlButtZeile1 : "0544";
                }
                else if (buttonId > SM0751)
                {
                    // Value are bigger than 751 - load the 751 menu and footer button
                    buttonId = buttonId - SM0751;
                    smartMenuLevel = SM0751;
                    temp = GetSmartMenuDevice(SM0751, false);
                    smartMenuFooterButton1.Text = (temp != null) ? temp.Geraete_VorlButtZeile1 : "0751";
                }
                else if (buttonId > SM0701)
                {
                    // Value are bigger than 701 - load the 701 menu and footer button
                    buttonId = buttonId - SM0701;
                    smartMenuLevel = SM0701;
                    temp = GetSmartMenuDevice(SM0701, false);
                    smartMenuFooterButton1.Text = (temp != null) ? temp.Geraete_VorlButtZeile1 : "0701";
                }
            }

            // The offset picks the page: below SMMAIN gives page 0, above SMMAIN and below 20
            // gives page 1, and anything else, SMMAIN itself included, gives page 2.
            if (buttonId < SMMAIN)
                smPage = 0;
            else if (buttonId > SMMAIN && buttonId < 20)
                smPage = 1;
            else
                smPage = 2;

            // Reloads the slots for the derived level and page, but repaints neither the footer
            // nor the other controls through smartMenuButtonRefresh.
            smartMenuLoadDevices();
        }

        private void smShowButton(TelverenButtonBig butt, string text, TelverenTextVerticalAlign mod)
        {
            // Used for filled slots, which are top aligned, and for template placeholders, which
            // are middle aligned; a slot hidden earlier becomes visible again.
            butt.Visible = true;
            butt.Text = text;
            butt.TextVAlign = mod;
            butt.Refresh();
        }

        private void smEmptyOrHideButton(TelverenButtonBig butt)
        {
            // An empty slot is hidden when only this device is shown, is shown as a translated
            // placeholder when a template device is edited, and is hidden otherwise.
            if (smShowThisDeviceOnly)
            {
                butt.Visible = false;
                butt.Refresh();
            }
            else if (isSmartMenuTemplateDevice)
            {
                smShowButton(butt, Translator._(emptyButton), TelverenTextVerticalAlign.Middle);
            }
            else
            {
                butt.Visible = false;
                butt.Refresh();
            }
        }

        private void smartMenuLoadDevices()
        {
            int n = 0;
            int id = 0; 

            // The list is cleared and reused rather than replaced, so after the loop it holds only
            // devices of the current level and page.
            if (smDeviceList != null)
                smDeviceList.Clear();
            else
                smDeviceList = new List<Device>();

            // Only slots 1 to 8 are queried, so IDs at positions 9 and 10 of a page are never
            // shown.
            for (n = 1; n < 9; n++) 
            {
               // Example: level L, page 1, slot 3 gives ID 3 + 10 + L, and page 2, slot 8 gives 28
               // + L; each page covers ten IDs above the level.
               id = (n + (smPage * 10)) + smartMenuLevel;
               Device temp = GetSmartMenuDevice(id, false);

                if (temp != null)
                {
                    switch (n)
                    {
                        case 1: // Devices / Services 701/702
                            smShowButton(this.smartMenuButton1, smBuildButtonText(temp), TelverenTextVerticalAlign.Top);
                            break;
                        case 2: // Devices / Services 701/702
                            smShowButton(this.smartMenuButton2, smBuildButtonText(temp), TelverenTextVerticalAlign.Top);
                            break;
                        case 3: // Devices / Services 701/702
                            smShowButton(this.smartMenuButton3, smBuildButtonText(temp), TelverenTextVerticalAlign.Top);
                            break;
                        case 4: // Devices / Services 701/702
                            smShowButton(this.smartMenuButton4, smBuildButtonText(temp), TelverenTextVerticalAlign.Top);
                            break;
                        case 5: // Devices / Services 701/702
                            smShowButton(this.smartMenuButton5, smBuildButtonText(temp), TelverenTextVerticalAlign.Top);
                            break;
                        case 6: // Devices / Services 701/702
                            smShowButton(this.smartMenuButton6, smBuildButtonText(temp), TelverenTextVerticalAlign.Top);
                            break;
                        case 7: // Devices / Services 701/702
                            smShowButton(this.smartMenuButton7, smBuildButtonText(temp), TelverenTextVerticalAlign.Top);
                            break;
                        case 8: // Devices / Services 701/702
                            smShowButton(this.smartMenuButton8, smBuildButtonText(temp), TelverenTextVerticalAlign.Top);
                            break;
                    }

                    // Only found devices are appended, so list positions match slot numbers only
                    // when no earlier slot on the page is empty.
                    smDeviceList.Add(temp);
                }
                else
                {
                    switch (n)
                    {
                        case 1: // empty button for Devices / Services 701/702
                            smEmptyOrHideButton(this.smartMenuButton1);
                            break;
                        case 2: 
                            smEmptyOrHideButton(this.smartMenuButton2);
                            break;
                        case 3: // empty button for Devices / Services 701/702
                            smEmptyOrHideButton(this.smartMenuButton3);
                            break;
                        case 4: // empty button for Devices / Services 701/702
                            smEmptyOrHideButton(this.smartMenuButton4);
                            break;
                        case 5: // empty button for Devices / Services 701/702
                            smEmptyOrHideButton(this.smartMenuButton5);
                            break;
                        case 6: // empty button for Devices / Services 701/702
                            smEmptyOrHideButton(this.smartMenuButton6);
                            break;
                        case 7: // empty button for Devices / Services 701/702
                            smEmptyOrHideButton(this.smartMenuButton7);
                            break;
                        case 8: // empty button for Devices / Services 701/702
                            smEmptyOrHideButton(this.smartMenuButton8);
                            break;
                    }
                }
            }
        }

        // Smartmenu Button ADD
        private void smartMenuButtonAdd_Click(object sender, EventArgs e)
        {
            // Adding starts on the first page of the 701/702 block with all eight slots made
            // visible; smartMenuLoadDevices below then fills, empties or hides each one.
            smartMenuLevel = SM0701;
            smPage = 0;

            this.smartMenuButton1.Visible = true;
            this.smartMenuButton2.Visible = true;
            this.smartMenuButton3.Visible = true;
            this.smartMenuButton4.Visible = true;
            this.smartMenuButton5.Visible = true;
            this.smartMenuButton6.Visible = true;
            this.smartMenuButton7.Visible = true;
            this.smartMenuButton8.Visible = true;

            this.smartMenuButtonAdd.Visible = false;
            this.smartMenuButton.Visible = false;

            // Unlike the other lookups in this file, this call passes true as the second argument;
            // a missing device falls back to the fixed 701/702 label.
            Device temp = GetSmartMenuDevice(SM0701, true);
            if (temp != null)
                smFooterButtonRef(this.smartMenuFooterButton1, temp.Geraete_VorlButtZeile1, true);
            else
                smFooterButtonRef(this.smartMenuFooterButton1, "701/702", true);

            this.smartMenuFooterButton2.Visible = true;
            this.smartMenuFooterButton2.Text = (smPage + 1).ToString() + ">>";

            this.smartMenuLoadDevices();
            this.smartMenuButtonRefresh();
        }

        // after all changes
        private void smartMenuButtonRefresh()
        {
            // Repaints all twelve smart menu controls, so visibility and text changes made by the
            // callers appear together.
            this.smartMenuButton1.Refresh();
            this.smartMenuButton2.Refresh();
            this.smartMenuButton3.Refresh();
            this.smartMenuButton4.Refresh();
            this.smartMenuButton5.Refresh();
            this.smartMenuButton6.Refresh();
            this.smartMenuButton7.Refresh();
            this.smartMenuButton8.Refresh();

            this.smartMenuButtonAdd.Refresh();
            this.smartMenuButton.Refresh();
            this.smartMenuFooterButton1.Refresh();
            this.smartMenuFooterButton2.Refresh();
        }

        /// <summary>
        /// Sets the device ID using the automatic testing framework.
        /// </summary>
        private void DEBUG_SetId()
        {
            try
            {
                // Only in automatic test mode is the complete counter written into the code box
                // and the step counter advanced; otherwise nothing changes, and any error is only
                // logged.
                if (TelverenForm.DEBUG_AUTOMATIC_TEST_MODE)
                {
                    CodeTextBox.Value = TelverenForm.DEBUG_AUTOMATIC_TEST_Complete_Counter;
                    CodeTextBox.Refresh();
                    TelverenForm.DEBUG_AUTOMATIC_TEST_STEP_Counter++;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed only on explicit disposal, while the base class
            // dispose runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
