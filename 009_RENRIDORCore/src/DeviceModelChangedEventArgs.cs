/*
 * Declares an event argument type that adds no members to EventArgs, so a handler receiving it
 * gets no extra data from it.
 */
using System;
using System.Windows.Forms;
using Telveren.Core;
using Telveren.Core.Application;
using Telveren.Core.Language;
using Telveren.Core.Data.SQLite;
using NativeI2C;
   

using RENRIDOR.Core.Model.AdminDB;

using Telveren.Core.Data;
using static Telveren.Globals;
using RENRIDOR.Core.Application.Hardware;

namespace RENRIDOR.Core
{
    public class DeviceModelChangedEventArgs : EventArgs
    {
    }
}
