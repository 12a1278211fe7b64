/*
 * Edits the failure-test selections of a TestBitMask through a list of checkboxes that a
 * TelverenList maps onto the BitMask. OnSwitchTo needs BitMask to be set first: it snapshots
 * BitMask_Fehlertest and then rebuilds the list, and which entries appear depends on bits in
 * EV_MODE_2. Each "with timing" checkbox and its "without timing" partner exclude each other
 * through paired ValueChanged handlers. Save passes the value to the previous form when that form
 * is the bit-mask editor, raises OnSave and pops the form. Back restores the snapshot and pops the
 * form.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Telveren;
using Telveren.Gui.Forms;
using Telveren.Gui.Controls;

using BBL.Briberen;

using RENRIDOR.Core;
using RENRIDOR.Core.Tools;
using RENRIDOR.Core.DeviceInterface;
using RENRIDOR.Core.DeviceData;
using RENRIDOR.Core.Configuration;
using RENRIDOR.Core.Extension;
using RENRIDOR.App.Forms.MeasureForm;

namespace RENRIDOR.App.Forms.Settings
{
    public class EditEVFailureTestBitMaskForm : TelverenMenuForm
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed form and lets
        /// other forms reach it without holding a reference.
        /// </summary>
        public static EditEVFailureTestBitMaskForm Instance { get; set; }

        private TelverenButtonSmallDark saveButton;
        private TelverenList telverenList;
        private TelverenButtonSmallDark backButton;
        private TelverenButtonSmallDark renameButton;
        private TelverenButtonSmallDark thresholdButton;

        private TestBitMask _bitMask = null;
        public bool isDeviceList = false;

        /// <summary>
        /// Backing delegate for the OnSave event; it stays null until a handler is added.
        /// </summary>
        private EventHandler _OnSave = null;

        /// <summary>
        /// These checkbox properties are reassigned on every RefreshList, and those that belong to
        /// an unselected EV_MODE_2 variant may be null.
        /// </summary>
        public TelverenMapCheckBox EV_Error_MODE_E_discon { get; set; }
        public TelverenMapCheckBox EV_Error_PE_OPEN_discon { get; set; }
        public TelverenMapCheckBox EV_Mode_Error_DI_discon { get; set; }
        public TelverenMapCheckBox EV_Error_MODE_E_time { get; set; }
        public TelverenMapCheckBox EV_Error_PE_OPEN_time { get; set; }
        public TelverenMapCheckBox EV_Mode_Error_DI_time { get; set; }

        public TelverenMapCheckBox EV_ERROR_L1_disconnect { get; set; }
        public TelverenMapCheckBox EV_ERROR_L2_disconnect { get; set; }
        public TelverenMapCheckBox EV_ERROR_L3_disconnect { get; set; }
        public TelverenMapCheckBox EV_ERROR_N_disconnect { get; set; }
        public TelverenMapCheckBox EV_ERROR_PE_disconnect { get; set; }


        public TelverenMapCheckBox EV_ERROR_L_Schuko_disconnect { get; set; }
        public TelverenMapCheckBox EV_ERROR_N_Schuko_disconnect { get; set; }

        public TelverenMapCheckBox EV_ERROR_L_PE_PRIM_SHORT { get; set; }
        public TelverenMapCheckBox EV_ERROR_L_PE_PRIM_SHORT_IN_OP { get; set; }

        /// <summary>
        /// Copy of BitMask_Fehlertest taken when the form is switched to, so that Back can undo
        /// changes made while the form was open.
        /// </summary>
        private Int64 temp_Fehlertest = 0;

        public EditEVFailureTestBitMaskForm()
        {
            this.InitializeComponent();

            EditEVFailureTestBitMaskForm.Instance = this;
        }

        public Core.Tools.TestBitMask BitMask
        {
            get { return _bitMask; }
            set { _bitMask = value; }
        }

        public override void OnSwitchTo()
        {
            base.OnSwitchTo();
            // Throws if BitMask was not assigned before the form is shown.
            temp_Fehlertest = this.BitMask.BitMask_Fehlertest;
            this.RefreshList();
        }

        public void RefreshList()
        {
            try
            {
                // The list is cleared and rebuilt on every switch, and the new checkbox objects
                // get fresh ValueChanged handlers.
                this.telverenList.Clear();
                // The list is bound to the BitMask before any MapCheckBox call, and each checkbox
                // is mapped through its key string against this object.
                this.telverenList.PersistentObject = this.BitMask;
                // Both buttons are hidden on every refresh, so the footer offers only Save and
                // Back.
                this.thresholdButton.Visible = false;
                this.renameButton.Visible = false;

                EV_Error_MODE_E_discon = this.telverenList.MapCheckBox("HasEVErrorModeEDiscon", "CP Short ohne Zeitmessung", false);
                EV_Error_MODE_E_discon.ValueChanged += new EventHandler(EV_Error_MODE_E_discon_ValueChanged);

                EV_Error_PE_OPEN_discon = this.telverenList.MapCheckBox("HasEVErrorPEOpenDiscon", "PE Open ohne Zeitmessung", false);
                EV_Error_PE_OPEN_discon.ValueChanged += new EventHandler(EV_Error_PE_OPEN_discon_ValueChanged);

                EV_Mode_Error_DI_discon = this.telverenList.MapCheckBox("HasEVErrorDIDiscon", "Diode Short ohne Zeitmessung", false);
                EV_Mode_Error_DI_discon.ValueChanged += new EventHandler(EV_Mode_Error_DI_discon_ValueChanged);

                this.telverenList.AddSpacer(false);

                EV_Error_MODE_E_time = this.telverenList.MapCheckBox("HasEVErrorModeETime", "CP Short mit Zeitmessung", false);
                EV_Error_MODE_E_time.ValueChanged += new EventHandler(EV_Error_MODE_E_time_ValueChanged);

                EV_Error_PE_OPEN_time = this.telverenList.MapCheckBox("HasEVErrorPEOpenTime", "PE Open mit Zeitmessung", false);
                EV_Error_PE_OPEN_time.ValueChanged += new EventHandler(EV_Error_PE_OPEN_time_ValueChanged);

                EV_Mode_Error_DI_time = this.telverenList.MapCheckBox("HasEVErrorDITime", "Diode Short mit Zeitmessung", false);
                EV_Mode_Error_DI_time.ValueChanged += new EventHandler(EV_Mode_Error_DI_time_ValueChanged);

                this.telverenList.AddSpacer(false);

                // For example, Bit = 64 or 65 makes 64 & 64 nonzero and shows the L1, L2, L3, N
                // and PE entries. Bit = 48 leaves this block out and enters the next one instead.
                if ((BitMask.EV_MODE_2.Bit & 64L) > 0)
                {
                    EV_ERROR_L1_disconnect = this.telverenList.MapCheckBox("HasEVErrorL1Discon", "L1 getrennt", false);
                    EV_ERROR_L2_disconnect = this.telverenList.MapCheckBox("HasEVErrorL2Discon", "L2 getrennt", false);
                    EV_ERROR_L3_disconnect = this.telverenList.MapCheckBox("HasEVErrorL3Discon", "L3 getrennt", false);
                    EV_ERROR_N_disconnect = this.telverenList.MapCheckBox("HasEVError3Ph_N_Discon", "N getrennt", false);
                    EV_ERROR_PE_disconnect = this.telverenList.MapCheckBox("HasEVErrorPEDiscon", "PE getrennt", false);

                    this.telverenList.AddSpacer(false);

                    EV_ERROR_L_PE_PRIM_SHORT = this.telverenList.MapCheckBox("HasEVErrorLPEPrimShort", "Spg. auf PE vor dem Einschalten", false);
                    EV_ERROR_L_PE_PRIM_SHORT_IN_OP = this.telverenList.MapCheckBox("HasEVErrorLPEPrimShortInOp", "Spg. auf PE im Betrieb", false);

                    EV_ERROR_L_Schuko_disconnect = null;
                    EV_ERROR_N_Schuko_disconnect = null;
                }

                // Bit 16 or bit 32 selects the L/N/PE variant. If bit 64 is also set, as in Bit =
                // 80, both blocks run, the PE and voltage-on-PE entries are added a second time,
                // and this block sets the L1 to N properties to null.
                if ((BitMask.EV_MODE_2.Bit & 16L) > 0 ||
                    (BitMask.EV_MODE_2.Bit & 32L) > 0)
                {
                    EV_ERROR_L_Schuko_disconnect = this.telverenList.MapCheckBox("HasEVErrorLSchukoDiscon", "L getrennt", false);
                    EV_ERROR_N_Schuko_disconnect = this.telverenList.MapCheckBox("HasEVErrorNSchukoDiscon", "N getrennt", false);
                    EV_ERROR_PE_disconnect = this.telverenList.MapCheckBox("HasEVErrorPEDiscon", "PE getrennt", false);

                    this.telverenList.AddSpacer(false);

                    EV_ERROR_L_PE_PRIM_SHORT = this.telverenList.MapCheckBox("HasEVErrorLPEPrimShort", "Spg. auf PE vor dem Einschalten", false);
                    EV_ERROR_L_PE_PRIM_SHORT_IN_OP = this.telverenList.MapCheckBox("HasEVErrorLPEPrimShortInOp", "Spg. auf PE im Betrieb", false);

                    EV_ERROR_L1_disconnect = null;
                    EV_ERROR_L2_disconnect = null;
                    EV_ERROR_L3_disconnect = null;
                    EV_ERROR_N_disconnect = null;
                }

                // Redraws the list once, after all entries have been added.
                this.telverenList.FullRefresh();
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so a failure partway through leaves the list with
                // the entries added up to that point.
                Globals.Logger.LogException(ex);
            }
        }



        /// <summary>
        /// Only a true value clears the partner. If setting the partner to false raises its own
        /// handler, that handler sees false and does nothing, so the two handlers never re-trigger
        /// each other.
        /// </summary>
        void EV_Mode_Error_DI_time_ValueChanged(object sender, EventArgs e)
        {
            // The cast assumes Value holds a bool and throws otherwise.
            if ((bool)EV_Mode_Error_DI_time.Value)
            {
                EV_Mode_Error_DI_discon.Value = false;
                // Refresh redraws the partner so that the cleared state shows at once.
                EV_Mode_Error_DI_discon.Refresh();
            }
        }

        void EV_Error_PE_OPEN_time_ValueChanged(object sender, EventArgs e)
        {
            if ((bool)EV_Error_PE_OPEN_time.Value)
            {
                EV_Error_PE_OPEN_discon.Value = false;
                EV_Error_PE_OPEN_discon.Refresh();
            }
        }

        void EV_Error_MODE_E_time_ValueChanged(object sender, EventArgs e)
        {
            if ((bool)EV_Error_MODE_E_time.Value)
            {
                EV_Error_MODE_E_discon.Value = false;
                EV_Error_MODE_E_discon.Refresh();
            }
        }

        void EV_Mode_Error_DI_discon_ValueChanged(object sender, EventArgs e)
        {
            if ((bool)EV_Mode_Error_DI_discon.Value)
            {
                EV_Mode_Error_DI_time.Value = false;
                EV_Mode_Error_DI_time.Refresh();
            }
        }

        void EV_Error_PE_OPEN_discon_ValueChanged(object sender, EventArgs e)
        {
            if ((bool)EV_Error_PE_OPEN_discon.Value)
            {
                EV_Error_PE_OPEN_time.Value = false;
                EV_Error_PE_OPEN_time.Refresh();
            }
        }

        void EV_Error_MODE_E_discon_ValueChanged(object sender, EventArgs e)
        {
            if ((bool)EV_Error_MODE_E_discon.Value)
            {
                EV_Error_MODE_E_time.Value = false;
                EV_Error_MODE_E_time.Refresh();
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // Compares the Name of the last form on the stack with this exact string. If it
            // matches, the edited value is copied into the mask held by the EditTestBitMaskForm
            // instance.
            if (TelverenForm.formStack.LastOrDefault().Name.Equals("EditTestBitMaskFrom") == true)
            {
                EditTestBitMaskForm.Instance.BitMask.BitMask_Fehlertest = this.BitMask.BitMask_Fehlertest;
            }

            if (this._OnSave != null)
            {
                // Subscribers run before Pop, while this form is still on the form stack.
                this._OnSave(this, EventArgs.Empty);
            }

            this.Pop(1);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Writing back the snapshot from OnSwitchTo discards any change to
                // BitMask_Fehlertest made while the form was open, and no OnSave is raised.
                this.BitMask.BitMask_Fehlertest = temp_Fehlertest;
                this.Pop(1);

            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Explicit accessors route subscriptions to the private _OnSave delegate, which
        /// saveButton_Click invokes.
        /// </summary>
        public event EventHandler OnSave
        {
            add
            {
                this._OnSave += value;
            }
            remove
            {
                this._OnSave -= value;
            }
        }

        private void renameButton_Click(object sender, EventArgs e)
        {

        }

        private void thresholdButton_Click(object sender, EventArgs e)
        {

        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only when disposing is true, that is on an explicit
            // Dispose, and not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RENRIDOR.App.Forms.Settings.EditTestBitMaskForm));
            this.saveButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.backButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.telverenList = new Telveren.Gui.Controls.TelverenList();
            this.renameButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.thresholdButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.telverenList, 0);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.thresholdButton);
            this.footerPanel.Controls.Add(this.renameButton);
            this.footerPanel.Controls.Add(this.saveButton);
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // saveButton
            // 
            this.saveButton.AlignDivisor = 1.5F;
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.saveButton.Angle = 90;
            this.saveButton.AutoTranslate = true;
            this.saveButton.BackColor2 = null;
            this.saveButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("saveButton.BackgroundImage")));
            this.saveButton.Border = false;
            this.saveButton.BorderColor = System.Drawing.Color.Black;
            this.saveButton.BorderWidth = 0;
            this.saveButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Image;
            this.saveButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.saveButton.DoubleBuffered = false;
            this.saveButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.saveButton.ForeColor = System.Drawing.Color.White;
            this.saveButton.IgnoreClickEvent = false;
            this.saveButton.Image = null;
            this.saveButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.saveButton.IsVisible = true;
            this.saveButton.Location = new System.Drawing.Point(336, 6);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(120, 44);
            this.saveButton.StyleClass = null;
            this.saveButton.StyleId = "button";
            this.saveButton.TabIndex = 14;
            this.saveButton.Text = "Speichern";
            this.saveButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.saveButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Bottom;
            this.saveButton.Transparent = false;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // backButton
            // 
            this.backButton.AlignDivisor = 1.5F;
            this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.backButton.Angle = 90;
            this.backButton.AutoTranslate = true;
            this.backButton.BackColor2 = null;
            this.backButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("backButton.BackgroundImage")));
            this.backButton.Border = false;
            this.backButton.BorderColor = System.Drawing.Color.Black;
            this.backButton.BorderWidth = 0;
            this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.SlideLeft;
            this.backButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.backButton.DoubleBuffered = false;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.IgnoreClickEvent = false;
            this.backButton.Image = null;
            this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            this.backButton.IsVisible = true;
            this.backButton.Location = new System.Drawing.Point(488, 6);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.StyleClass = null;
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 13;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Bottom;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // telverenList
            // 
            this.telverenList.Angle = 90;
            this.telverenList.AutoTranslate = false;
            this.telverenList.BackColor2 = null;
            this.telverenList.BackgroundImage = null;
            this.telverenList.Border = false;
            this.telverenList.BorderColor = System.Drawing.Color.Black;
            this.telverenList.BorderWidth = 0;
            this.telverenList.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.telverenList.DisabledRefresh = false;
            this.telverenList.DoubleBuffered = false;
            this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telverenList.IgnoreClickEvent = false;
            this.telverenList.ImagePath = null;
            this.telverenList.IsVisible = true;
            this.telverenList.Location = new System.Drawing.Point(0, 0);
            this.telverenList.Maximum = null;
            this.telverenList.Minimum = null;
            this.telverenList.MinWidth = 0;
            this.telverenList.Name = "telverenList";
            this.telverenList.PerformClickEvent = true;
            this.telverenList.PersistentObject = null;
            this.telverenList.ReadOnly = false;
            this.telverenList.Scrollable = true;
            this.telverenList.SelectableItems = false;
            this.telverenList.SelectedItem = null;
            this.telverenList.SelectedItemsValue = null;
            this.telverenList.SelectedObject = null;
            this.telverenList.SelectedObject2 = null;
            this.telverenList.Size = new System.Drawing.Size(800, 339);
            this.telverenList.SoftBorder = false;
            this.telverenList.StyleClass = null;
            this.telverenList.StyleId = null;
            this.telverenList.TabIndex = 1;
            this.telverenList.Text = "telverenList";
            this.telverenList.Transparent = true;
            // 
            // renameButton
            // 
            this.renameButton.AlignDivisor = 1.5F;
            this.renameButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.renameButton.Angle = 90;
            this.renameButton.AutoTranslate = true;
            this.renameButton.BackColor2 = null;
            this.renameButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("renameButton.BackgroundImage")));
            this.renameButton.Border = false;
            this.renameButton.BorderColor = System.Drawing.Color.Black;
            this.renameButton.BorderWidth = 0;
            this.renameButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Image;
            this.renameButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.renameButton.DoubleBuffered = false;
            this.renameButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.renameButton.ForeColor = System.Drawing.Color.White;
            this.renameButton.IgnoreClickEvent = false;
            this.renameButton.Image = null;
            this.renameButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.renameButton.IsVisible = true;
            this.renameButton.Location = new System.Drawing.Point(184, 6);
            this.renameButton.Name = "renameButton";
            this.renameButton.Size = new System.Drawing.Size(120, 44);
            this.renameButton.StyleClass = null;
            this.renameButton.StyleId = "button";
            this.renameButton.TabIndex = 15;
            this.renameButton.Text = "Umbenennen";
            this.renameButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.renameButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Bottom;
            this.renameButton.Transparent = false;
            this.renameButton.Click += new System.EventHandler(this.renameButton_Click);
            // 
            // thresholdButton
            // 
            this.thresholdButton.AlignDivisor = 1.5F;
            this.thresholdButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.thresholdButton.Angle = 90;
            this.thresholdButton.AutoTranslate = true;
            this.thresholdButton.BackColor2 = null;
            this.thresholdButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("thresholdButton.BackgroundImage")));
            this.thresholdButton.Border = false;
            this.thresholdButton.BorderColor = System.Drawing.Color.Black;
            this.thresholdButton.BorderWidth = 0;
            this.thresholdButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Image;
            this.thresholdButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.thresholdButton.DoubleBuffered = false;
            this.thresholdButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.thresholdButton.ForeColor = System.Drawing.Color.White;
            this.thresholdButton.IgnoreClickEvent = false;
            this.thresholdButton.Image = null;
            this.thresholdButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.thresholdButton.IsVisible = true;
            this.thresholdButton.Location = new System.Drawing.Point(32, 6);
            this.thresholdButton.Name = "thresholdButton";
            this.thresholdButton.Size = new System.Drawing.Size(120, 44);
            this.thresholdButton.StyleClass = null;
            this.thresholdButton.StyleId = "button";
            this.thresholdButton.TabIndex = 16;
            this.thresholdButton.Text = "Grenzwerte";
            this.thresholdButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.thresholdButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Bottom;
            this.thresholdButton.Transparent = false;
            this.thresholdButton.Click += new System.EventHandler(this.thresholdButton_Click);
            // 
            // EditEVFailureTestBitMaskForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Database.png";
            this.Ident = "EditEVFailureTestBitMaskForm";
            this.Name = "EditEVFailureTestBitMaskForm";
            this.Text = "Fehlertests";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
