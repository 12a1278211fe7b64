namespace RENRIDOR_Cloud_Connection.Classes.Btec {
  /// <summary>
  /// Common customer properties that SelectBtecCustomer lists, in the order of its enabled=[...]
  /// query: the system keys of btecUser.customerSystemPropertyKeys. fields[0] (customer number) is
  /// shown and names the file, fields[1] is the device count compared with the
  /// BTECWARNINGLEVELPROJECTS/BTECERRORLEVELPROJECTS levels, then the two overdue counts.
  /// </summary>
  enum btecPropertyType {
    kundenNummer = btecUser.customerSystemPropertyKeys.CustomNumber,
    fensterTitel = btecUser.customerSystemPropertyKeys.DeviceAmmount,
    displayNrErstlistung = btecUser.customerSystemPropertyKeys.OverdueDevices,
    displayNrFreigabe = btecUser.customerSystemPropertyKeys.OverduePercantage
  }
}
