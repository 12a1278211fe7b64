/*
 * Backs a maximized menu form for editing one device record, with each editing control exposed
 * through a plain get/set property over its field. Assigning Device is the main entry point. It
 * clears the shared list and binds the device as the list's persistent object. It swaps the device
 * in as the global active device while remembering the previous one. It fills the department and
 * manufacturer suggestion lists and copies the device's rule set, threshold list, test run and
 * protection class into temp fields. It then calls RefreshList, RefreshItems and RefreshButtons in
 * that order. Failures throughout are logged through Globals.Logger rather than passed to the
 * caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using Telveren;
using Telveren.Core;
using Telveren.Core.Base.Enum;
using Telveren.Core.Data;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.UserDB;

namespace RENRIDOR.App.Forms.Settings.Database
{
	public partial class EditDeviceForm : TelverenMenuForm
	{
		/// <summary>
		/// Fixed integer levels for the smart menu; smartMenuLevel is initialized to SM0701.
		/// </summary>
		private const int SMMAIN = 10;
		private const int SM0701 = 40;
		private const int SM0751 = 70;
		private const int SM0544 = 100;
		private const int SMFAVO = 130;

		private List<Core.Model.App.Device> smDeviceList;

		/// <summary>
		/// Holds the edited device as its PersistentObject, which the Device getter reads back; the
		/// Device setter replaces this list with a fresh one if Clear throws.
		/// </summary>
		private TelverenList telverenList;

		private TelverenButtonSmallDark saveButton;
		private TelverenButtonSmallDark backButton;
		private TelverenButtonSmallDark editViewTestButton;
		private TelverenButtonSmallDark testRunButton;
		private TelverenButtonSmallDark optionalDeviceRowsButton;
		private TelverenButtonSmallDark smartMenuButton;
		private TelverenPictureBox pictureBox;

		private TelverenButtonBig smartMenuButton6;
		private TelverenButtonBig smartMenuButton1;
		private TelverenButtonBig smartMenuButton5;
		private TelverenButtonBig smartMenuButton7;
		private TelverenButtonBig smartMenuButton8;
		private TelverenButtonBig smartMenuButton2;
		private TelverenButtonBig smartMenuButton4;
		private TelverenButtonBig smartMenuButton3;

		private TelverenButtonSmall smartMenuFooterButton1;
		private TelverenButtonSmall smartMenuFooterButton2;
		private TelverenButtonBig smartMenuButtonAdd;

		/// <summary>
		/// Static handle to the most recently constructed form, since the constructor assigns
		/// Instance = this; a later form replaces the earlier one here.
		/// </summary>
		private static EditDeviceForm instance;
		private TelverenMapTextBox codeTextBox;
		private TelverenMapTextBox nameTextBox;
		private TelverenMapTextBox manufacturersTextBox;
		private TelverenMapTextBox serialNumberTextBox;
		private TelverenMapTextBox deviceTypeTextBox;
		private TelverenMapTextBox deviceModelTextBox;
		private TelverenMapTextBox conducterCountTextBox;
		private TelverenMapTextBox cableLengthTextBox;
		private TelverenMapTextBox cableCrossSectionTextBox;
		private TelverenMapTextBox nominalPowerTextBox;
		private TelverenMapTextBox departmentsTextBox;
		private TelverenMapTextBox pruefintervall;
		private TelverenMapTextArea devCommentsTextBox;
		private TelverenMapComboBox<RuleSet> ruleSetItem;
		private TelverenMapComboBox<ProtectionClass> protectionClassItem;
		private TelverenMapComboBox<TestRun> testRunItem;
		private TelverenMapComboBox<ViewTestMode> viewTestItem;
		private Core.Gui.Controls.TelverenListText threshold;

		public static EditDeviceForm Instance
		{
			get => EditDeviceForm.instance;
			set
			{
				EditDeviceForm.instance = value;
			}
		}

		/// <summary>
		/// Each of these control properties reads or replaces its backing field; the setter only
		/// swaps the field reference and does nothing to the control itself.
		/// </summary>
		public TelverenMapTextBox CodeTextBox
		{
			get => codeTextBox;
			set {
				codeTextBox = value;
			}
		}

		public TelverenMapTextBox NameTextBox
		{
			get => nameTextBox;
			set {
				nameTextBox = value;
			}
		}

		public TelverenMapTextBox ManufacturersTextBox
		{
			get => manufacturersTextBox;
			set {
				manufacturersTextBox = value;
			}
		}

		public TelverenMapTextBox SerialNumberTextBox
		{
			get => serialNumberTextBox;
			set {
				serialNumberTextBox = value;
			}
		}

		public TelverenMapTextBox DeviceTypeTextBox
		{
			get => deviceTypeTextBox;
			set {
				deviceTypeTextBox = value;
			}
		}

		public TelverenMapTextBox DeviceModelTextBox
		{
			get => deviceModelTextBox;
			set {
				deviceModelTextBox = value;
			}
		}

		public TelverenMapTextBox ConducterCountTextBox
		{
			get => conducterCountTextBox;
			set {
				conducterCountTextBox = value;
			}
		}

		public TelverenMapTextBox CableLengthTextBox
		{
			get => cableLengthTextBox;
			set {
				cableLengthTextBox = value;
			}
		}

		public TelverenMapTextBox CableCrossSectionTextBox
		{
			get => cableCrossSectionTextBox;
			set {
				cableCrossSectionTextBox = value;
			}
		}

		public TelverenMapTextBox NominalPowerTextBox
		{
			get => nominalPowerTextBox;
			set {
				nominalPowerTextBox = value;
			}
		}

		public TelverenMapTextBox DepartmentsTextBox
		{
			get => departmentsTextBox;
			set {
				departmentsTextBox = value;
			}
		}

		public TelverenMapTextBox Pruefintervall
		{
			get => pruefintervall;
			set {
				pruefintervall = value;
			}
		}

		public TelverenMapTextArea DevCommentsTextBox
		{
			get => devCommentsTextBox;
			set {
				devCommentsTextBox = value;
			}
		}

		public TelverenMapComboBox<RuleSet> RuleSetItem
		{
			get => ruleSetItem;
			set {
				ruleSetItem = value; 
			}
		}

		public TelverenMapComboBox<ProtectionClass> ProtectionClassItem
		{
			get => protectionClassItem;
			set {
				protectionClassItem = value;
			}
		}

		public TelverenMapComboBox<TestRun> TestRunItem
		{
			get => testRunItem;
			set {
				testRunItem = value; 
			}
		}

		public TelverenMapComboBox<ViewTestMode> ViewTestItem
		{
			get => viewTestItem;
			set {
				viewTestItem = value;
			}
		}

		public Core.Gui.Controls.TelverenListText Threshold
		{
			get => threshold;
			set {
				threshold = value;
			}
		}

		/// <summary>
		/// Returns the list's selected item, or null after logging if reading it throws, so callers
		/// must allow for null.
		/// </summary>
		public TelverenListItem SelectedItem
		{
			get
			{
				try
				{
					return this.telverenList.SelectedItem;
				}
				catch (Exception Exception)
				{
					Globals.Logger.LogException(Exception);
					return null;
				}
			}
		}

		/// <summary>
		/// Runs RefreshList before RefreshButtons on every selection change; any exception is
		/// logged and the handler returns normally.
		/// </summary>
		private void telverenList_SelectedItemChanged(object sender, EventArgs e)
		{
            try
            {
				this.RefreshList();
				this.RefreshButtons();
            }
            catch (Exception Exception)
            {
				Globals.Logger.LogException(Exception);
            }
		}

		/// <summary>
		/// Casts the list's PersistentObject to Device; if the stored object is of another type the
		/// cast throws, and the getter logs the exception and yields null.
		/// </summary>
		public Core.Model.App.Device Device
		{
			get
			{
				try
				{
					return (Core.Model.App.Device)this.telverenList.PersistentObject;
				}
				catch (Exception Exception)
				{
					Globals.Logger.LogException(Exception);
					return null;
				}
			}
			set
			{
				try
				{
					// If Clear throws, the list is replaced with a new empty TelverenList so the
					// PersistentObject assignment below still has a target.
					try
					{
						this.telverenList.Clear();
					}
					catch (Exception Exception)
					{
						try
						{
							Globals.Logger.LogException(Exception);
							this.telverenList = new TelverenList();
						}
						catch (Exception innerException)
						{
							Globals.Logger.LogException(innerException);
						}
					}

					this.telverenList.PersistentObject = value;
					// Runs only when the device differs from the global active device: the old
					// active device is saved in tempActiveDevice and tempActDev marks that a swap
					// happened. Assigning the current active device again leaves both fields
					// untouched.
					if (value != Core.Model.App.Device.ActiveDevice)
					{
						tempActiveDevice = Core.Model.App.Device.ActiveDevice;
						Core.Model.App.Device.ActiveDevice = value;
						tempActDev = true;
					}
					// Relations are resolved only for persisted devices, before ThresholdState is
					// read into the Threshold text; an unsaved device skips this step.
					if (value != null && value.IsPersistent)
						value.ResolveRelations();
					this.Threshold.Text = this.ThresholdState;

					// With a null value, reading Customer throws; the catch logs it and falls back
					// to an empty department list, the same result as a device without a customer.
					try
					{
						if (value.Customer != null)
							this.DepartmentsTextBox.Dictionary = value.Customer.DepartmentNames;
						else
							this.DepartmentsTextBox.Dictionary = new List<string>();
					}
					catch (Exception Exception)
					{
						try
						{
							Globals.Logger.LogException(Exception);
							this.DepartmentsTextBox.Dictionary = new List<string>();
						}
						catch (Exception innerException)
						{
							Globals.Logger.LogException(innerException);
						}
					}

					// Manufacturer suggestions are the known names in ascending string order,
					// rebuilt on every assignment.
					ManufacturersTextBox.Dictionary = Core.Model.Manufacturer.Names.OrderBy(m => m).ToList();

					// These reads go through the Device getter, so they see the value just stored
					// in the list. Each temp field ends up null when the device or that relation
					// is null, which replaces the non-null defaults the fields start with.
					if (Device != null && Device.RuleSet != null)
						tempRuleSet = Device.RuleSet;
					else
						tempRuleSet = null;
					if (Device != null && Device.ThresholdList != null)
						tempThresholdList = Device.ThresholdList;
					else
						tempThresholdList = null;
					if (Device != null && Device.TestRun != null)
						tempTestRun = Device.TestRun;
					else
						tempTestRun = null;
					if (Device != null && Device.ProtectionClass != null)
						tempProtectionClass = Device.ProtectionClass;
					else
						tempProtectionClass = null;

					// The three refreshes run last, after the temp fields and suggestion lists are
					// set.
					this.RefreshList();
					this.RefreshItems();
					this.RefreshButtons();
				}
				catch (Exception Exception)
				{
					Globals.Logger.LogException(Exception);
				}
			}
		}

		public bool isSmartMenuTemplateDevice = false;

		private bool ShowOptionalButton = false;
		private bool ShowAllOptions = false;
		public TelverenList OptionalDeviceSettingsList = new TelverenList();
		/// <summary>
		/// These start as new empty objects, but every Device assignment that gets this far
		/// overwrites them with the device's own relations or null.
		/// </summary>
		private RuleSet tempRuleSet = new RuleSet();
		private ProtectionClass tempProtectionClass = new ProtectionClass();
		private ThresholdList tempThresholdList = new ThresholdList();
		private TestRun tempTestRun = new TestRun();
		/// <summary>
		/// Records the active device displaced by the Device setter; tempActDev stays false until a
		/// different device is assigned.
		/// </summary>
		private Core.Model.App.Device tempActiveDevice = null;
		private bool tempActDev = false;
		private string keyString = "";
		private bool RuleSetChangedActive = false;
		private bool ProtectionClassChangedActive = false;
		private bool TestRunChangedActive = false;
		private int smartMenuLevel = SM0701;

		private int smPage = 0;

		private string emptyButton = "(leer)";

		private bool smShowThisDeviceOnly = false; 

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// InitializeComponent runs first so the controls it creates exist before the window state
		/// and key handling are set. KeyPreview lets the form's KeyPress handler see key presses
		/// before the focused control does. Instance = this comes last, pointing the static handle
		/// at this form.
		/// </summary>
		public EditDeviceForm()
		{
			this.InitializeComponent();
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.KeyPreview = true;
			this.KeyPress += new KeyPressEventHandler(this.EditDeviceForm_KeyPress);
			Instance = this;
		}
	}
}
