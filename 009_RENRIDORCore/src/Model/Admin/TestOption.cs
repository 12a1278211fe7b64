/*
 * Persisted option of a test procedure with a list of possible values and a default. AfterResolve
 * selects the default value once the row and its references are loaded. Setting SelectedValue
 * triggers the chosen value only when DoReTrigger is set, while SelectedGuiValue always triggers
 * it. Both setters then run the overridable hook and the SelectedChanged subscribers, with their
 * exceptions logged rather than thrown. ClearEvents removes all subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telveren.Core.Data;
using Telveren.Question;
using Telveren;

namespace RENRIDOR.Core.Model.Admin
{
    [DbTable(Name = "TestOptions")]
    public class TestOption : PersistentObject
    {

        public class SelectedChangedEventArgs : EventArgs
        {
            private TestValue testValue;
            public SelectedChangedEventArgs(TestValue testValue)
            {
                this.TestValue = testValue;
            }

            public TestValue TestValue
            {
                get { return testValue; }
                set { testValue = value; }
            }
        }

        private long id;
        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true)]
        public long Id
        {
            get { return id; }
            set { id = value; }
        }

        private TestProcedure testProcedure;
        [DbReference(MyField = "testId", ToField = "id")]
        public TestProcedure TestProcedure
        {
            get
            {
                return testProcedure;
            }
            set
            {
                testProcedure = value;
            }
        }

        private TestValue defaultValue;
        [DbReference(MyField = "defaultId", ToField = "id")]
        public TestValue DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
            }
        }

        private string name;
        [DbColumn]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private bool doReTrigger;
        [DbColumn]
        public bool DoReTrigger
        {
            get { return doReTrigger; }
            set { doReTrigger = value; }
        }

        private string protocolName;
        [DbColumn]
        public string ProtocolName
        {
            get
            {
                return protocolName;
            }
            set
            {
                protocolName = value;
            }
        }

        private List<TestValue> _values;
        /// <summary>
        /// Filled by the persistence layer with every TestValue whose optionId equals this option's
        /// id, whether enabled or not.
        /// </summary>
        [DbList(MyField = "id", ToField = "optionId")]
        private List<TestValue> _Values
        {
            get
            {
                return _values;
            }
            set
            {
                _values = value;
            }
        }

        /// <summary>
        /// Builds a new list of only the enabled values on each access, so changing the returned
        /// list does not alter the stored values.
        /// </summary>
        public List<TestValue> Values
        {
            get
            {

                List<TestValue> values = new List<TestValue>();
                values.AddRange(_Values.Where(key => key.Enabled));
                return values;

            }
        }

        /// <summary>
        /// Runs after references are resolved, so DefaultValue is loaded when it is copied into the
        /// selection. This raises SelectedChanged and, if DoReTrigger is set, triggers the default.
        /// </summary>
        protected override void AfterResolve()
        {
            base.AfterResolve();
            SelectedValue = DefaultValue;
        }

        private TestValue selected = null;
        public TestValue SelectedValue
        {
            get
            {
                return selected;
            }
            // Trigger runs before listeners are notified, and an exception from Trigger is not
            // caught here, so it reaches the caller.
            set
            {
                selected = value;
                if (DoReTrigger)
                {
                    selected.Trigger();
                }
                OnSelectedChanged();
            }
        }

        public TestValue SelectedGuiValue
        {
            get
            {
                return selected;
            }
            // Unlike SelectedValue, this always calls Trigger regardless of DoReTrigger.
            set
            {
                selected = value;
                selected.Trigger();
                OnSelectedChanged();
            }
        }

        /// <summary>
        /// Triggers the current selection again, only when DoReTrigger is set; the change event is
        /// not raised.
        /// </summary>
        public void ReTrigger()
        {
            if (DoReTrigger)
            {
                selected.Trigger();
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The virtual hook runs before the subscribers. An exception from either is logged and
        /// swallowed, so a later subscriber is skipped after an earlier one throws.
        /// </summary>
        private void OnSelectedChanged()
        {
            try
            {
                SelectedChangedEventArgs e = new SelectedChangedEventArgs(SelectedValue);
                OnSelectedChanged(e);
                if (selectedChanged != null)
                {
                    selectedChanged(this, e);
                }
            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }
        }

        private EventHandler<SelectedChangedEventArgs> selectedChanged = null;
        public event EventHandler<SelectedChangedEventArgs> SelectedChanged
        {
            add
            {
                selectedChanged += value;
            }
            remove
            {
                selectedChanged -= value;
            }
        }

        public virtual void OnSelectedChanged(SelectedChangedEventArgs e)
        {

        }

        /// <summary>
        /// Drops every SelectedChanged subscriber at once; the overridable hook is not affected.
        /// </summary>
        public void ClearEvents() {
            selectedChanged = null;
        }

    }
}
