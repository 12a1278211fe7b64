/*
 * Holds two persistent types of the app database. DbInfo is a key/value row, and DbVersion reads
 * and writes its DB-Version entry through Get. Department rows belong to a customer and are found
 * or created once per customer and name through a static cache. Every save also copies the
 * department name into the Geraete table. Two in-memory sentinel departments, built in the static
 * constructor, are excluded from MayChange and from Refresh.
 */
using System.Collections.Generic;
using Telveren.Core.Data;
using static Telveren.Globals; using DataManager = Telveren.Core.Data.DataManager;
using System;
using System.Linq;

namespace RENRIDOR.Core.Model.App
{
	[DbTable(Name = "DbInfos")]
	public class DbInfo :PersistentObject
	{
		public static DbInfo Get(string key, string datamanager = "app"){
			DataManager d = DataManager.GetInstance(datamanager);
			DbInfo result = null;
			if(null != d)
			{
				result = d.Get<DbInfo>(key);
			}
			return result;
		}

		public static int DbVersion {
			get {
				// Throws if the DB-Version row is missing or its Value is not an integer, whereas
				// the setter does nothing when the row is missing.
				return int.Parse( Get("DB-Version","app").Value);
			}
			set {
				var val = Get("DB-Version","app");
				if(val!=null)
				{
					val.Value = value.ToString();
					val.Save();
				}
			}
		}

		[DbColumn(IsPrimaryKey = true)]
		public string Ident { get; set; }
		[DbColumn]
		public string Value { get; set; }
	}

	[DbTable(Name="Departments")]
	public class Department: PersistentObject
	{
		public static Dictionary<string, Department> Cache;
		public static Department GetOrCreate(Customer customer, string name)
		{
			// Example: Kunden_Index 42 and name Lab give the key 42-Lab. Once a key is cached, the
			// same object is returned without querying the database.
			string cacheKey = customer.Kunden_Index + "-" + name;
			if(!Cache.ContainsKey(cacheKey))
			{
				Department result = DataManager.GetInstance("app").GetEntityWhere<Department>("name = '" + Quote(name) + "' AND customerId = '" + Quote(customer.Kunden_Index) + "'");
				if(null == result)
				{
					result = DataManager.GetInstance("app").Create<Department>();
					result.Customer = customer;
					result.Name = name;
					result.Save();
					customer.Departments.Add(result);
				}
                Cache[cacheKey] = result;
			}
			return Cache[cacheKey];
		}

		private static string Quote(object value)
		{
			// Doubles each apostrophe so the value can sit inside a single-quoted SQL literal; for
			// example, O'Neil becomes O''Neil.
			return Convert.ToString(value).Replace("'", "''");
		}

		static Department()
		{
			Cache = new Dictionary<string, Department>();
			EmptyEntry = new Department();
			EmptyEntry.Name = Translator._("(leer)");			
			AllEntry = new Department();
			AllEntry.Name = Translator._("(alle anzeigen)");
		}

		public bool DeleteDep(Department dep)
		{
			DataManager.GetInstance("app").Delete(dep);
			// Refreshes this instance, not dep, after the delete; the result is always true.
			Refresh();
			return true;
		}

		private static Department _EmptyEntry;
		public static Department EmptyEntry
		{
			get {
				return _EmptyEntry; 
			}
			set {
				_EmptyEntry = value; 
			}
		}

		private static Department _AllEntry;
		public static Department AllEntry
		{
			get {
				return _AllEntry; 
			}
			set {
				_AllEntry = value; 
			}
		}

		[DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true)]
		public long Id { get; set; }
		[DbReference(MyField = "parentId", ToField="id")]
		public Department Parent { get; set; }
		[DbReference(MyField = "customerId", ToField="Kunden_Index")]
		public Customer Customer { get; set; }
		[DbColumn]
		public string Name { get; set; }
		[DbList(MyField="id",ToField="departmentId",AutoResolve=false)]
		public List<Device> _Devices { get; set; }

		public List<Device> Devices
		{
			get
			{
				List<Device> result = null;
				if(null != _Devices)
				{
					// Devices flagged AusserBetrieb are hidden here but remain in _Devices, and
					// the getter returns null while _Devices is null.
					result = _Devices.Where(d=> !d.AusserBetrieb).ToList();
                 }
				return result;
			}
			set
			{
				_Devices = value;
			}
		}

		public override void Save(int depth)
		{
			base.Save(depth);
			// Keeps the department name copied into Geraete_Abteilung for every device row with
			// this departmentId.
			DataManager.Db.ExecuteStatement(
				"UPDATE Geraete SET " +
				"Geraete_Abteilung = '" + Quote(Name) + "'" +
				" WHERE departmentId = " + Id + ";"
			);
		}

		public bool MayDelete
		{
			get
			{
				return (true);
			}
		}

		public bool MayChange
		{
			get 
			{
				return this != Department.EmptyEntry && this != Department.AllEntry;
			}
		}
		public override string ToString()
		{
			return Name;
		}

		public override void Refresh()
		{
			// The sentinel entries are created in memory rather than loaded, so refreshing them is
			// skipped.
			if(this != Department.EmptyEntry && this != Department.AllEntry)
			{
				base.Refresh();
			}
		}
	}
}
