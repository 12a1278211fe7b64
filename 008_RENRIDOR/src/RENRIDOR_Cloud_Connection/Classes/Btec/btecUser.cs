/*
 * Holds a user's account and company data, plus lists of customer and device property groups, and
 * looks up property ids in those lists. The constant structs hold the numeric group and key codes
 * that the lookup methods compare against each group's and each entry's system field.
 * getIdForProperty searches customer_properties and getDutIdForProperty searches
 * devices_properties, and both return 0 when nothing matches. actualProject gives a display name
 * for the current project and falls back to a translated default text.
 */
using System;

namespace RENRIDOR_Cloud_Connection.Classes.Btec {
  class btecUser {

    public int id { get; set; }

    public string first_name { get; set; }

    public string last_name { get; set; }

    public string email { get; set; }

    public string birth_date { get; set; }

    public string job_title { get; set; }

    public string phone_number { get; set; }

    public string fax_number { get; set; }

    public string image_url { get; set; }

    public string notes { get; set; }

    public int company { get; set; }

    public int date_time_format { get; set; }

    public string signature_url { get; set; }

    public string company_name { get; set; }

    public int company_id { get; set; }

    public bool is_admin { get; set; }

    public bool company_enable_projects { get; set; }

    public bool license_is_expired { get; set; }
    
    public bool use_default_db_import_setting { get; set; }

    public bool run_db_import_after_upload { get; set; }

    /// <summary>
    /// Each group's system code is matched against a keyGroup constant, and the system codes of its
    /// properties entries are matched against the key constants.
    /// </summary>
    public customerProperties[] customer_properties { get; set; }
    public deviceProperties[] devices_properties { get; set; }
    
    /// <summary>
    /// Group codes compared with a customer group's system field, passed as keyGroup to
    /// getIdForProperty.
    /// </summary>
    public struct customerKeyGroup
    {
      public const int UserDefined = 0;
      public const int Common = 1;
      public const int ContactPerson = 2;
    }

    /// <summary>
    /// Key codes compared with entry.system inside the selected customer group.
    /// </summary>
    public struct customerSystemPropertyKeys
    {
      public const int Id = 1;
      public const int Name = 2;
      public const int DeviceAmmount = 3;
      public const int Street = 21;
      public const int ZipCode = 22;
      public const int Location = 23;
      public const int PhoneNUmer = 24;
      public const int Fax = 25;
      public const int EMail = 26;
      public const int Remarks = 27;
      public const int CustomNumber = 28;
      public const int OverdueDevices = 29;
      public const int OverduePercantage = 30;
    }

    /// <summary>
    /// Group codes passed as keyGroup to getDutIdForProperty.
    /// </summary>
    public struct deviceKeyGroup
    {
      public const int UserDefined =0;
      public const int Common =1;
      public const int Organisation =2;
      public const int ManufacturerData =3;
      public const int ElectricalData =4;
    }

    /// <summary>
    /// Key codes compared with entry.system inside the selected device group.
    /// </summary>
    public struct deviceSystemPropertyKeys
    {
      public const int Customer = 4;
      public const int Id = 5;
      public const int LastTested = 6;
      public const int TestPlan = 8;
      public const int TestInterval = 9;
      public const int CableLength = 10;
      public const int NumberOfWires = 11;
      public const int WireCrossSection = 12;
      public const int OutputColtage = 13;
      public const int UAAC = 14;
      public const int UADC = 15;
      public const int U0 = 16;
      public const int UPeak = 17;
      public const int DeviceType = 18;
      public const int ProtectionClass = 19;
      public const int NextTest = 20;
      public const int Designation = 34;
      public const int PrivateProperty = 35;
      public const int CommissioningDate = 36;
      public const int Remarks = 37;
      public const int OutOfOrder = 38;
      public const int Department = 39;
      public const int Type = 40;
      public const int Model = 41;
      public const int SerialNumber = 42;
      public const int Manufacturer = 43;
      public const int NominalPower = 44;
      public const int LastTestPassed = 46;
    }

    /// <summary>
    /// Only the first group whose system equals keyGroup is searched, because the outer break ends
    /// the scan even when the key is not in that group. A return of 0 means no group or entry
    /// matched. Example: (deviceSystemPropertyKeys.SerialNumber, deviceKeyGroup.Common) looks for
    /// key 42 in the first group with system 1. A null devices_properties makes the foreach throw.
    /// </summary>
    public int getDutIdForProperty(int keyValue, int keyGroup)
    {
      int val = 0;

      foreach (var prop in this.devices_properties)
      {
        if (prop.system == keyGroup)
        {
          foreach (var entry in prop.properties)
          {
            if (entry.system == keyValue)
            {
              val = entry.id;
              break;
            }
          }
          break;
        }
      }
      
      return val;
    }

    /// <summary>
    /// Uses the same first-matching-group search as getDutIdForProperty, but runs over
    /// customer_properties and reads the entry id through .Value.
    /// </summary>
    public int getIdForProperty(int keyValue, int keyGroup)
    {
      int val = 0;
      
      foreach (var prop in this.customer_properties)
      {
        if (prop.system == keyGroup)
        {
          foreach (var entry in prop.properties)
          {
            if (entry.system == keyValue)
            {
              val = entry.id.Value;
              break;
            }
          }
          break;
        }
      }
      return val;
    }
    /// <summary>
    /// The customer properties SelectBtecCustomer asks for all sit in the common group.
    /// </summary>
    public int getIdForProperty(btecPropertyType keyValue)
    {
      return getIdForProperty((int)keyValue, customerKeyGroup.Common);
    }
    public string actualProject
    {
      get
      {
        // The projects flag is checked first, so a set last_project is ignored while projects are
        // disabled.
        if(!this.company_enable_projects)   return Telveren.Globals.Translator._("Alle Daten");
        if (this.last_project == null || this.last_project.name == "")
          return Telveren.Globals.Translator._("Alle Daten");
        else
          return this.last_project.name;
      }
    }
    /// <summary>
    /// Starts as null, and actualProject treats null the same as a project with an empty name.
    /// </summary>
    public btecProjectEntry last_project= null;
  }
}
