/*
 * Edits one customer record held as the PersistentObject of a TelverenList. Init maps each
 * customer property to a labelled row. When Enter is pressed on a row, an on-screen keyboard
 * opens, and its callback writes the entered text back onto the Customer and refreshes that row.
 * Saving trims and checks the name, saves the record, hands the saved customer to other open forms
 * and runs a database integrity check. Failures are logged and shown as a missing SD card, a
 * missing USB stick, a missing name or a generic data error. The Customer must be assigned before
 * any row is edited or saved.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Telveren;
using Telveren.Core.BBjLinq;
using Telveren.Core.Data;
using Telveren.Core.Finders;
using Telveren.Core.Interfaces.Input;
using Telveren.Core.Printing;
using Telveren.Core.Util;
using Telveren.Core.Wincall;
using Telveren.Core.Wincon;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Imagetask;
using Telveren.Gui.Forms.Popup;
using RENRIDOR.App.Forms.Tests.Auto;
using RENRIDOR.Core.Model.App;
using Telveren.Gui.Forms.Input;
using RENRIDOR.Core;
using RENRIDOR.App.Forms.Input;

namespace RENRIDOR.App.Forms.Settings.Database
{
	/// <summary>
	/// Screen form that uses the shared okButton, backButton and panels of ControlForm and fills
	/// mainPanel with a single scrollable list.
	/// </summary>
	public class EditCustomerForm : ControlForm
	{
		/// <summary>
		/// Holds every row and the bound Customer, and its SelectedItem drives both editing and Tab
		/// navigation.
		/// </summary>
		private TelverenList telverenList;

		/// <summary>
		/// Set by each constructor call, so it refers to the most recently created
		/// EditCustomerForm.
		/// </summary>
		private static EditCustomerForm instance;

		public static EditCustomerForm Instance
		{
			get
			{ return instance; }
			set
			{ instance = value; }
		}

		/// <summary>
		/// Row references kept from Init so that KeyPress can tell, by reference comparison, which
		/// property the selected row edits.
		/// </summary>
		private TelverenMapTextBox custNameTextBox { get; set; }

		private TelverenMapTextBox custNumberTextBox { get; set; }

		private TelverenMapTextBox custStrasseTextBox { get; set; }

		private TelverenMapTextBox custPLZTextBox { get; set; }

		private TelverenMapTextBox custWohnortTextBox { get; set; }

		private TelverenMapTextBox custRufnummerTextBox { get; set; }

		private TelverenMapTextBox custFaxTextBox { get; set; }

		private TelverenMapTextBox custEMailTextBox { get; set; }

		private TelverenMapTextBox AnsprechNameTextBox { get; set; }

		private TelverenMapTextBox AnsprechAbteilTextBox { get; set; }

		private TelverenMapTextBox AnsprechRufnummerTextBox { get; set; }

		private TelverenMapTextBox AnsprechEMailTextBox { get; set; }

		private TelverenMapTextArea custBemerkungTextBox { get; set; }

		/// <summary>
		/// Casts the list's PersistentObject, so anything other than a Customer or null stored
		/// there throws on read.
		/// </summary>
		public Customer Customer
		{
			get
			{
				return (Customer)this.telverenList.PersistentObject;
			}
			set
			{
				this.telverenList.PersistentObject = value;
			}
		}

		public TelverenListItem SelectedItem
		{
			get
			{
				return this.telverenList.SelectedItem;
			}
		}

		private System.ComponentModel.IContainer components = null;

		#region State methods

		/// <summary>
		/// Show form
		/// </summary>
		public EditCustomerForm()
		{
			// InitializeComponent must run first so that telverenList exists before anything
			// touches the list.
			this.InitializeComponent();
			EditCustomerForm.Instance = this;
			// KeyPreview lets the form see key presses before the focused child control, so the
			// KeyPress handler works wherever focus is.
			this.KeyPreview = true;
			this.KeyPress += new KeyPressEventHandler(this.EditCustomerForm_KeyPress);
		}

		public override void OnSwitchTo()
		{
			base.OnSwitchTo();
			// Returning to this screen resets the scroll to the top and selects the name row,
			// which is also the first row.
			this.telverenList.ScrollToPosition(0);
			this.telverenList.SelectedItem = custNameTextBox as TelverenListItem;
			this.Refresh();
		}

		public override void Init()
        {
			base.Init();

			// Each call binds a Customer property name to a row label, and the order of these
			// calls sets both the display order and the Tab order.
			custNameTextBox = telverenList.MapTextBox("Kunden_Name", "Name");
			custNumberTextBox = telverenList.MapTextBox("Kunden_Nummer", "Kundennummer");
			custStrasseTextBox = telverenList.MapTextBox("Kunden_Strasse", "Straße");
			custPLZTextBox = telverenList.MapTextBox("Kunden_PLZ", "PLZ");
			custWohnortTextBox = telverenList.MapTextBox("Kunden_Wohnort", "Ort");
			custRufnummerTextBox = telverenList.MapTextBox("Kunden_Rufnummer", "Telefon");
			custFaxTextBox = telverenList.MapTextBox("Kunden_Fax", "Fax");
			custEMailTextBox = telverenList.MapTextBox("Kunden_Email", "E-Mail");
			// The remark is a multi-line text area, which KeyPress handles in its own branch.
			custBemerkungTextBox = telverenList.MapTextArea("Kunden_Bemerkung", "Bemerkung");

			telverenList.AddSpacer();
			telverenList.AddLabel("Kontakt", true, 16);
			AnsprechNameTextBox = telverenList.MapTextBox("Kunden_Ansprechpartner", "Name");
			AnsprechAbteilTextBox = telverenList.MapTextBox("Ansprechpartner_Abteilung", "Abteilung");
			AnsprechRufnummerTextBox = telverenList.MapTextBox("Ansprechpartner_Rufnummer", "Telefon");
			AnsprechEMailTextBox = telverenList.MapTextBox("Ansprechpartner_Email", "E-Mail");

			// Repaints the list once, after all rows have been added.
			telverenList.FullRefresh();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
				// The wait indicator opens before validation, so every path below has to close it
				// again.
				Globals.ShowWait(Globals.Translator._("Daten werden gespeichert..."));
				// The first empty-name check runs before trimming and leaves the user on the form
				// with the name row selected.
				if (string.IsNullOrEmpty(Customer.Kunden_Name))
				{
					Globals.CloseWait();
					InformationPopup.ShowError(Globals.Translator._("Es muss ein Kundenname vergeben werden!"));
					this.telverenList.SelectedItem = this.custNameTextBox as TelverenListItem;
				}
				else
				{
                    try
                    {
                        
						// Only spaces are trimmed, so "  Meyer " becomes "Meyer". A name made only
						// of spaces becomes empty and raises the same message the catch block
						// tests for.
						Customer.Kunden_Name = Customer.Kunden_Name.Trim(' ');
						if (Customer.Kunden_Name.Length > 0)
							Customer.Save();
						else
                        {
							throw new System.Exception("Es muss ein Kundenname vergeben werden!");
						}
							
						// Pushes the saved customer into the other forms that have a live
						// Instance, so they show the current record.
						if (ManageDatabase.Instance != null)
						{
							ManageDatabase.Instance.Customer = Customer;
						}

						if (AutoTestForm.Instance != null)
						{
							AutoTestForm.Instance.Customer = Customer;
						}

						if (SelectDeviceForm.Instance != null)
						{
							SelectDeviceForm.Instance.Customer = Customer;
						}

						Updater.checkIntegrityOfAppDb(true);
					}
					catch (System.Exception ex)
					{
						try
						{
							Globals.Logger.LogException(ex);
                            
                            // Waiting on an event that is never signalled just pauses for 1000 ms
                            // before the wait indicator closes.
                            System.Threading.ManualResetEvent evt = new System.Threading.ManualResetEvent(false);
                            evt.WaitOne(1000);
							Globals.CloseWait();
							// A save failure is blamed on a missing SD card only when the app
							// database needs one, no SD drive is present and the default folder is
							// "SD-Karte" or contains "SDCARD".
							if (Program.AppDbNeedsSDCard() && !Core.Runtime.HasSDCardDrive() && (Core.Model.UserDB.SystemData.Active.DBStandardFolder.Equals("SD-Karte") || Core.Model.UserDB.SystemData.Active.DBStandardFolder.Contains("SDCARD")))
							{
								InformationPopup.ShowError(Globals.Translator._("Fehler beim Abspeichern! Die SD-Karte ist nicht gesteckt."));
							}
							else if (Program.AppDbNeedsUsbStick() && !Core.Runtime.HasUsbStickDrive() && (Core.Model.UserDB.SystemData.Active.DBStandardFolder.Equals("USB-Stick") || Core.Model.UserDB.SystemData.Active.DBStandardFolder.Contains("Hard Disk")))
							{
								InformationPopup.ShowError(Globals.Translator._("Fehler beim Abspeichern! Der USB-Stick ist nicht gesteckt."));
							}
							else
							{
                                // This string must stay identical to the message thrown above, or
                                // a blank name falls through to the generic data error.
                                if(ex.Message.Equals("Es muss ein Kundenname vergeben werden!" ))
                                {
									InformationPopup.ShowError(Globals.Translator._("Es muss ein Kundenname vergeben werden!"));
									this.telverenList.SelectedItem = this.custNameTextBox as TelverenListItem;
									// Returning skips Pop, so the form stays open for correction,
									// and the finally block still runs.
									return;
								}

								InformationPopup.ShowError(Globals.Translator._("Datenfehler! Fehler beim Abspeichern."));								
							}
						}
						catch (System.Exception data_ex)
						{
							Globals.Logger.LogException(data_ex);
						}
					}
					finally
					{
						// Runs on every save attempt, including after the catch block has already
						// closed the wait indicator, and adds another 1000 ms pause.
						System.Threading.ManualResetEvent evt = new System.Threading.ManualResetEvent(false);
						evt.WaitOne(1000);
						Globals.CloseWait();
					}
					// Reached after a successful save and after a save error other than the name
					// error, so in both cases the form closes.
					this.Pop(1);
				}
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			this.Pop(1);
		}
		#endregion

		/// <summary>
		/// Returns the text captured by the keyboard callback. The result is null if the input was
		/// empty or the callback had not yet run when GetValue returned. Assigning value changes
		/// only the local copy.
		/// </summary>
		private string EditCustomerForm_KeyPressHelper(string text, string value)
        {
			string result = null;
			KeyboardForm.GetValue<string>((string id) => {
				try
				{
					if (!String.IsNullOrEmpty(id))
					{
						value = id;
						result = id;
					}
					SelectedItem.Refresh();
				}
				catch (System.Exception ex)
				{
					Globals.Logger.LogException(ex);
				}
			}, text, value, null, null, null, true, false, false, null, false, null, null, false, true, true);

			return result;
		}

		/// <summary>
		/// Dispatches keys by character code: Enter (13 or 10) edits the selected row, 19 (Ctrl+S)
		/// saves, Tab moves to the next row and Escape (27) goes back.
		/// </summary>
		private void EditCustomerForm_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				if (e.KeyChar == 13 || e.KeyChar == 10)
				{
					// The selected row's type is matched by type-name text, and
					// "TelverenMapTextArea" does not contain "TelverenMapTextBox", so the two
					// branches never overlap.
					if (this.SelectedItem.GetType().ToString().Contains("TelverenMapTextBox"))
					{
						if (this.SelectedItem == this.custNameTextBox)
						{
							// Every text-box branch passes the label and the current value to the
							// keyboard. An empty entry leaves the property unchanged, and the row
							// is refreshed in either case.
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Kunden_Name = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							}, 
							"Name", Customer.Kunden_Name, null, null, Customer.Kunden_Name);
						}
						else if (this.SelectedItem == this.custNumberTextBox)
						{
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Kunden_Nummer = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"Kundennummer", Customer.Kunden_Nummer, null, null, Customer.Kunden_Nummer);
						}
						else if (this.SelectedItem == this.custStrasseTextBox)
						{
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Kunden_Strasse = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"Straße", Customer.Kunden_Strasse, null, null, Customer.Kunden_Strasse);
						}
						else if (this.SelectedItem == this.custPLZTextBox)
						{
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Kunden_PLZ = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"PLZ", Customer.Kunden_PLZ, null, null, Customer.Kunden_PLZ);
						}
						else if (this.SelectedItem == this.custWohnortTextBox)
						{
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Kunden_Wohnort = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"Ort", Customer.Kunden_Wohnort, null, null, Customer.Kunden_Wohnort);
						}
						else if (this.SelectedItem == this.custRufnummerTextBox)
						{
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Kunden_Rufnummer = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"Telefon", Customer.Kunden_Rufnummer, null, null, Customer.Kunden_Rufnummer);
						}
						else if (this.SelectedItem == this.custFaxTextBox)
						{
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Kunden_Fax = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"Fax", Customer.Kunden_Fax, null, null, Customer.Kunden_Fax);
						}
						else if (this.SelectedItem == this.custEMailTextBox)
						{
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Kunden_Email = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"E-Mail", Customer.Kunden_Email, null, null, Customer.Kunden_Email);
						}
						else if (this.SelectedItem == this.AnsprechNameTextBox)
						{
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Kunden_Ansprechpartner = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"Name", Customer.Kunden_Ansprechpartner, null, null, Customer.Kunden_Ansprechpartner);
						}
						else if (this.SelectedItem == this.AnsprechAbteilTextBox)
						{
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Ansprechpartner_Abteilung = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"Abteilung", Customer.Ansprechpartner_Abteilung, null, null, Customer.Ansprechpartner_Abteilung);
						}
						else if (this.SelectedItem == this.AnsprechRufnummerTextBox)
						{
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Ansprechpartner_Rufnummer = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"Telefon", Customer.Ansprechpartner_Rufnummer, null, null, Customer.Ansprechpartner_Rufnummer);
						}
						else if (this.SelectedItem == this.AnsprechEMailTextBox)
						{
							KeyboardForm.GetValue<string>((string id) => {
								try
								{
									if (!String.IsNullOrEmpty(id))
									{
										Customer.Ansprechpartner_Email = id;
									}
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"E-Mail", Customer.Ansprechpartner_Email, null, null, Customer.Ansprechpartner_Email);
						}
					}
					else if (this.SelectedItem.GetType().ToString().Contains("TelverenMapTextArea"))
					{
						if (this.SelectedItem == this.custBemerkungTextBox)
						{
							// Unlike the text boxes, the remark takes any result, including an
							// empty one, so the remark can be cleared.
							KeyboardForm.GetValue<string>((string n) => {
								try
								{
									Customer.Kunden_Bemerkung = n;
									SelectedItem.Refresh();
								}
								catch (System.Exception ex)
								{
									Globals.Logger.LogException(ex);
								}
							},
							"Bemerkung", Customer.Kunden_Bemerkung, null, null, null, true, true, false, null, false, null, null, false, true, true);
						}
					}
				}
				else if (e.KeyChar == 19)
				{
					this.okButton_Click(sender, e);
				}
				else if (e.KeyChar == 9)
				{
					// flag marks that the current row has just been passed, flag2 records that the
					// first row was captured for wrap-around, and selectedItem keeps the starting
					// row.
					bool flag = false;
					TelverenListItem telverenListItem = this.SelectedItem;
					bool flag2 = false;
					TelverenListItem selectedItem = this.SelectedItem;
					foreach (TelverenListItem telverenListItem2 in this.telverenList.Items)
					{
						if (!flag2)
						{
							telverenListItem = telverenListItem2;
							flag2 = true;
						}
						if (telverenListItem2 == this.SelectedItem)
						{
							flag = true;
						}
						else if (flag)
						{
							if (telverenListItem2 != null)
							{
								// Selects the row right after the current one. Resetting flag
								// stops any later row from also being chosen.
								this.telverenList.SelectedItem = telverenListItem2;
							}
							flag = false;
						}
					}
					// When nothing followed the current row, for example when the last of rows A,
					// B, C is selected, the selection does not change, so it wraps to the first
					// row, A.
					if (selectedItem == this.SelectedItem)
					{
						this.telverenList.SelectedItem = telverenListItem;
					}
					// The largest useful scroll offset is ContentHeight minus the visible height,
					// for example 800 − 339 = 461. A row at Y 200 is scrolled to the top with
					// −200, while a row at Y 500 is clamped to −461.
					if (this.telverenList.SelectedItem.Location.Y < this.telverenList.ContentHeight - this.telverenList.Size.Height)
					{
						this.telverenList.ScrollToPosition(-this.telverenList.SelectedItem.Location.Y);
					}
					else
					{
						this.telverenList.ScrollToPosition(-(this.telverenList.ContentHeight - this.telverenList.Size.Height));
					}
				}
				else if (e.KeyChar == 27)
				{
					this.backButton_Click(sender, e);
				}
			}
			catch (System.Exception ex)
			{
				Globals.Logger.LogException(ex);
			}
		}

		/// <summary>
		/// Releases designer components, if any, before the base form disposes itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer setup that wires the OK and Back click handlers and docks the list to fill the
		/// 800×339 main panel above the 64-pixel footer.
		/// </summary>
		private void InitializeComponent()
		{
            this.telverenList = new Telveren.Gui.Controls.TelverenList();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // backButton
            // 
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.telverenList, 0);
            // 
            // footerPanel
            // 
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // burgerMenu
            // 
            this.burgerMenu.Font = new System.Drawing.Font("Arial", 10F);
            this.burgerMenu.Location = new System.Drawing.Point(759, 2);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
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
            this.telverenList.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.None;
            this.telverenList.DisabledRefresh = false;
            this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telverenList.DoubleBuffered = false;
            this.telverenList.IgnoreClickEvent = false;
            this.telverenList.ImagePath = null;
            this.telverenList.IsVisible = true;
            this.telverenList.Location = new System.Drawing.Point(0, 0);
            this.telverenList.Maximum = null;
            this.telverenList.Minimum = null;
            this.telverenList.MinWidth = 0;
            this.telverenList.Name = "telverenList";
            this.telverenList.PerformClickEvent = false;
            this.telverenList.PersistentObject = null;
            this.telverenList.ReadOnly = false;
            this.telverenList.Scrollable = true;
            this.telverenList.SelectableItems = true;
            this.telverenList.SelectedItem = null;
            this.telverenList.SelectedItemsValue = null;
            this.telverenList.SelectedObject = null;
            this.telverenList.SelectedObject2 = null;
            this.telverenList.Size = new System.Drawing.Size(800, 339);
            this.telverenList.SoftBorder = false;
            this.telverenList.StyleClass = null;
            this.telverenList.StyleId = null;
            this.telverenList.TabIndex = 1;
            this.telverenList.Transparent = true;
            // 
            // EditCustomerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Database.png";
            this.Ident = "Edit customer";
            this.Name = "EditCustomerForm";
            this.Text = "Kunde";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
