using System.Collections.Generic;
using System.Data;
using Telveren.Core.Data;

namespace Telveren.Core.Util
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// Turns the rows of a table read with DataManager.GetDataTable into objects of the
        /// default manager.
        /// </summary>
        public static List<T> ToList<T>(this DataTable table)
        {
            return DataManager.Materialize<T>(table);
        }
    }
}
