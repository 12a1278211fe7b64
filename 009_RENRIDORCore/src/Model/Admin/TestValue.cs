/*
 * Holds one configured change that Trigger applies to the test procedure owning its TestOption.
 * The change either replaces that procedure's sub-test or sets a named property on the target
 * named by Target. In the second case PropValue is converted according to PropType and set on an
 * instance or as a static property, depending on PropIsStatic.
 */
using System;
using Telveren.Core.Data;
using param = Telveren.Core.Data.DbParameter;
using static Telveren.Globals;

namespace RENRIDOR.Core.Model.Admin
{
    [DbTable(Name = "TestValues")]
    public class TestValue : PersistentObject
    {
        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true)]
        public long Id { get; set; }

        [DbReference(MyField = "optionId", ToField = "id")]
        public TestOption TestOption { get; set; }

        [DbReference(MyField = "subTestId", ToField = "id")]
        public TestProcedure SubTest { get; set; }

        [DbColumn()]
        public string Name { get; set; }

        [DbColumn()]
        public string Target { get; set; }

        [DbColumn()]
        public string PropName { get; set; }

        [DbColumn()]
        public string PropType { get; set; }

        [DbColumn()]
        public string PropValue { get; set; }

        [DbColumn()]
        public long PropIsStatic { get; set; }

        [DbColumn()]
        public bool Enabled { get; set; }

        public void Trigger()
        {
            object target = null;
            // A SubTest takes precedence; in that case Target and the Prop fields are ignored.
            if (this.SubTest != null)
            {
                this.TestOption.TestProcedure.SubTest = this.SubTest;
            }
            else
            {
                if (this.Target == "Procedure")
                    target = this.TestOption.TestProcedure.Procedure;
                else if (this.Target == "TestProcedure")
                    target = (object)this.TestOption.TestProcedure;
                else
                {
                    // Target must be exactly "Procedure" or "TestProcedure"; any other value,
                    // including null, throws before anything is set.
                    throw new Exception("No target specified.");
                }

                // With a null PropName, Trigger only checks the target and changes nothing.
                if (this.PropName != null)
                {
                    object value = null;
                    if (this.PropType == "bool")
                    {
                        // Case-sensitive: only "true" gives true, so "True" gives false.
                        value = this.PropValue == "true";
                    }
                    else if (this.PropType == "TestProcedure.Id")
                    {
                        value = this.DataManager.Get<TestProcedure>(this.PropValue);
                    }
                    else if (this.PropType == "float")
                    {
                        // Invariant culture means "1.5" parses as 1.5 whatever the machine's
                        // locale is.
                        value = float.Parse(this.PropValue, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        throw new Exception("Unknown Prop Type");
                    }

                    // target is null only when the Procedure of the TestProcedure is null, since
                    // the other branch uses the TestProcedure itself.
                    if (target != null)
                    {
                        // Exactly 1 selects a static property; any other value sets it on the
                        // instance.
                        if (this.PropIsStatic == 1)
                        {
                            Telveren.Tools.ClassTools.SetStaticProperty(target.GetType(), this.PropName, value);
                        }
                        else
                        {
                            Telveren.Tools.ClassTools.SetProperty(target, this.PropName, value);
                        }
                    }
                    else if (this.PropIsStatic == 1 && this.Target == "Procedure")
                    {
                        Type procType = typeof(RENRIDOR.Core.Application.Procedure.Procedure);
                        Telveren.Tools.ClassTools.SetStaticProperty(procType, this.PropName, value);
                    }
                }
            }
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
