namespace RENRIDOR_Cloud_Connection.Classes.Btec {
  /// <summary>
  /// Common customer properties that SelectBtecCustomer lists: the system keys of
  /// btecUser.customerSystemPropertyKeys (number, name as the window title, the two overdue counts).
  /// </summary>
  enum btecPropertyType {
    kundenNummer = btecUser.customerSystemPropertyKeys.Id,
    fensterTitel = btecUser.customerSystemPropertyKeys.Name,
    displayNrErstlistung = btecUser.customerSystemPropertyKeys.OverdueDevices,
    displayNrFreigabe = btecUser.customerSystemPropertyKeys.OverduePercantage
  }
}
