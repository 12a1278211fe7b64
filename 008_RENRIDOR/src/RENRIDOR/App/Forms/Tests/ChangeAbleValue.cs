using System;
using System.Collections.Generic;
using Telveren;
using Telveren.Gui.Controls;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Gui.Controls;
using RENRIDOR.Core.Gui.Masks;
using RENRIDOR.Core.Gui.Ratings;
using RENRIDOR.Core.Model.Admin;

namespace RENRIDOR.App.Forms.Tests
{
    /// <summary>
    /// This class creates changeable values (and timings) in the properties menus
    /// </summary>
    public class ChangeAbleValue
    {

        #region public props

        /// <summary>
        /// mainname, e.g. Slaty Backs (warning or failure)
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// value property to change in rule set (warn.<propName>)
        /// </summary>
        public string Property { get; set; }
        
        /// <summary>
        /// kind of property: Timing or Threshold
        /// </summary>
        public string Type { get; set; }
        
        /// <summary>
        /// list of approvals for this property (to decide whether enabled)
        /// </summary>
        public List<Approval> Approvals { get; set; }

        /// <summary>
        /// mask for property input
        /// </summary>
        public IMask Mask { get; set; }
       
        /// <summary>
        /// list of possible values, if this is a selectable (optional)
        /// </summary>
        public List<float> AllowedValues { get; set; }
       
        /// <summary>
        /// object where default value is, normally the a master list, e.g. ThresholdList.DefaultList
        /// </summary>       
        public Object DefaultObj { get; set; }
       
        /// <summary>
        /// prop for default object, when null same as property
        /// </summary>       
        public string DefaultProp { get; set; }

        /// <summary>
        /// interface for determining fail vs passed (OK)
        /// </summary>       
        public IRating Rating { get; set; }

        #endregion public props

        /// <summary>
        /// Constructor with whole set of parameters
        /// </summary>
        /// <param name="type">type of property: Threshold or Timing</param>
        /// <param name="property">property of rule that has the approval, e.g. WarningBackCut</param>
        /// <param name="name">Title of Threshold in menu</param>
        /// <param name="approvals">List of approvals (at least one has to verify as true to activate the item)</param>
        /// <param name="allowedValues">list of possible values, if this is a selectable (optional)</param>
        /// <param name="rating">interface for determining fail vs passed (OK) (optional)</param>
        /// <param name="defaultObj">object where default value is, normally the a master list, e.g. ThresholdList.DefaultList (optional)</param>
        /// <param name="defaultProp">prop for default object, when null same as property (optional)</param> 
        public ChangeAbleValue(string type, string property, string name, List<Approval> approvals = null, List<float> allowedValues = null, IRating rating = null, Object defaultObj = null, string defaultProp = null)
        {
            Name = name;
            Property = property;
            Type = type;
            // A null list becomes empty rather than staying null, so Check can iterate safely.
            // With no approvals, Check always returns false and the setting is never enabled.
            Approvals = approvals == null ? new List<Approval>() : approvals;
            // The timing constructor assigns Mask only after this chained call returns. For all
            // other constructors it stays null, which means the integer seconds mask for timings
            // and no mask for thresholds.
            Mask = null;
            AllowedValues = allowedValues;
            // With no rating given, HigherIsWeaker is used. AddSelectable therefore receives a
            // non-null rating when called through Generate.
            Rating = rating == null ? HigherIsWeaker.Instance : rating;
            // With no default source given, defaults are read from ThresholdList.DefaultList.
            DefaultObj = defaultObj == null ? ThresholdList.DefaultList : defaultObj;
            // With no default property given, the default is looked up under the same property
            // name as the edited value.
            DefaultProp = defaultProp == null ? property : defaultProp;
        }

        /// <summary>
        /// Constructor for many simple Thresholds. Not all parameters need to be filled (like a builder):
        /// </summary>
        /// <param name="type">type of property: Threshold or Timing</param>
        /// <param name="property">property of rule that has the approval, e.g. WarningBackCut</param>
        /// <param name="name">Title of Threshold in menu</param>
        /// <param name="approval">One of approvals (if varying across a rating, one which is often set)</param> 
        /// <param name="rating">interface for determining fail vs passed (OK) (optional)</param>
        public ChangeAbleValue(string type, string property, string name, Approval approval = null, IRating rating = null) : this(type, property, name, approval == null ? new List<Approval>() : new List<Approval>() { approval }, null, rating) { }

        /// <summary>
        /// Constructor for a Timing item from scratch (use TimingThreshold when you want to change an existing one)
        /// </summary>
        /// <param name="type">type of property: Threshold or Timing</param>
        /// <param name="property">property of rule that has the approval, e.g. WarningBackCut</param>
        /// <param name="name">Title of Threshold in menu</param>
        /// <param name="approval">One of approvals (if varying across a rating, one which is often set)</param> 
        /// <param name="mask">mask to check input (Integer, decimal, empty or date, use: RENRIDOR.Core.Gui.Masks), when empty Integer is chosen</param>
        public ChangeAbleValue(string type, string property, string name, Approval approval, IMask mask) : this(type, property, name, approval == null ? new List<Approval>() : new List<Approval>() { approval }, null) { Mask = mask; }

        /// <summary>
        /// Constructor for Thresholds from scratch, mainly for selectables (use MapThreshold when you want to change one in a property menu)
        /// </summary>
        /// <param name="type">type of property: Threshold or Timing</param>
        /// <param name="property">property of rule that has the approval, e.g. WarningBackCut</param>
        /// <param name="name">Title of Threshold in menu</param>
        /// <param name="approval">One of approvals (if varying across a rating, one which is often set)</param>
        /// <param name="allowedValues">list of possible values, if this is a selectable (optional)</param>        
        public ChangeAbleValue(string type, string property, string name, Approval approval, List<float> allowedValues) : this(type, property, name, approval == null ? new List<Approval>() : new List<Approval>() { approval }, allowedValues) { }

        /// <summary>
        /// check approval of this threshold (if at least one is true the threshold should be shown)
        /// </summary>
        /// <param name="list">Telveren list where threshold is (apply, warning or reject list)</param>
        /// <param name="protectionClass">protection class</param>
        /// <param name="procedure">procedure instance</param>
        /// <returns>true when enabled</returns>
        public bool Check(string list, RuleSet ruleSet, RENRIDOR.Core.Model.Admin.ProtectionClass protectionClass, Procedure procedure)
        {
            // The result stays false for an empty approval list.
            bool result = false;
            foreach (Approval approval in Approvals)
            {
                if (approval.Check(list, ruleSet, protectionClass, procedure))
                {
                    result = true;
                    // The first passing approval decides. Later approvals are not evaluated at
                    // all.
                    break;
                }
            }
            return result;
        }       

        /// <summary>
        /// flag to see if this speed has already been set
        /// </summary>
        public bool Used { get; set; }

        /// <summary>
        /// Generates a TelverenMapItem (MapThreshold or Timing) and adds it to a given Telveren List
        /// </summary>
        /// <param name="telverenList">Telveren List where threshold is added</param>
        public void Generate(TelverenList telverenList, bool doRefresh = true)
        {
            // Type is matched case-sensitively against exactly "Threshold" and "Timing". Any other
            // value adds no row and raises no error.
            if (Type == "Threshold")
            {
                // Without allowed values the user types a free value checked by Mask. With them
                // the row becomes a selectable, and Mask is not passed on.
                if (AllowedValues == null)
                {
                    // "0.##" shows at most two decimals and drops trailing zeros. For example, 2.0
                    // shows as "2", 1.5 as "1.5" and 1.234 as "1.23".
                    AddThresholdToList(telverenList, Property, Name, DefaultObj, DefaultProp, "0.##", Rating, Mask, doRefresh);
                }
                else
                {
                    AddSelectable(telverenList, Property, Name, DefaultObj, DefaultProp, "0.##", Rating, AllowedValues, doRefresh);
                }
            }
            else if (Type == "Timing")
            {
                // Timing rows use only property, name and mask. AllowedValues, Rating and the
                // default object do not apply to them.
                AddTimeToList(telverenList, Property, Name, Mask, doRefresh);
            }
        }       

        /// <summary>
        /// Refreshes this and calles Refresh on all ThresholdValues (needed to show/hide threshold, since approval will be checked)
        /// </summary>
        public void Refresh()
        {
            // Until Generate has run there are no subscribers, so calling Refresh earlier does
            // nothing.
            if (_OnRefresh != null)
            {
                _OnRefresh(this, EventArgs.Empty);
            }
        }        

        private EventHandler _OnRefresh;
        /// <summary>
        /// The event is private, so only rows created by this class can subscribe to refresh.
        /// </summary>
        private event EventHandler OnRefresh
        {
            add
            {
                _OnRefresh = (EventHandler)Delegate.Combine(_OnRefresh, value);
            }
            remove
            {
                _OnRefresh = (EventHandler)Delegate.Remove(_OnRefresh, value);
            }
        }

        /// <summary>
        /// The handler list is combined and removed explicitly. It is invoked only from the row
        /// lambdas after a null check.
        /// </summary>
        private EventHandler _ValueChanged;
        /// <summary>
        /// event to see whether a new value has been selected in the map item
        /// </summary>
        public event EventHandler ValueChanged
        {
            add
            {
                _ValueChanged = (EventHandler)Delegate.Combine(_ValueChanged, value);
            }
            remove
            {
                _ValueChanged = (EventHandler)Delegate.Remove(_ValueChanged, value);
            }
        }

        /// <summary>
        /// For properties which have thresholds (e.g. Cut size, Length, etc,). Adds the map item to the telveren list
        /// </summary>
        /// <param name="list">Telveren List where threshold is added</param>
        /// <param name="propertyName">property, including warning, reject prefix (e.g. WarningThresholdListName)</param>
        /// <param name="title">title, mainly for rule changes</param>
        /// <param name="defaultObj">object where default value is, normally the a master list, e.g. ThresholdList.DefaultList</param>
        /// <param name="defaultProp">prop for default object, when null same as property</param>
        /// <param name="formatString">format how this item is displayed, e.g. 0.## + unit (or without unit for mass)</param>
        /// <param name="rating">interface for determining fail vs passed (OK)</param>
        /// <param name="mask">mask object for validating input (null, when mask not needed)</param>
        /// <param name="doRefresh">do refresh in Telveren list</param>
        /// <returns>created map item</returns>
        public MapThreshold AddThresholdToList(Telveren.Gui.Controls.TelverenList list, string propertyName, string title, Object defaultObj, string defaultProp, string formatString = "0.##", IRating rating = null, IMask mask = null, bool doRefresh = true)
        {
            // A null rating falls back to HigherIsWeaker here as well, so direct callers get the
            // same default as the constructor.
            var newThreshold = new MapThreshold(list, propertyName, title, defaultObj, defaultProp, formatString, rating == null ? HigherIsWeaker.Instance : rating, mask);
            // Each generated item subscribes to the private refresh event. Nothing here
            // unsubscribes, so one Refresh reaches every item this instance has ever generated,
            // across all lists.
            OnRefresh += ((Object o, EventArgs e) => { newThreshold.Refresh(); });
            // The map item's change is re-raised with this ChangeAbleValue as sender and empty
            // args. Subscribers never see which row changed, only which setting.
            newThreshold.ValueChanged += ((Object o, EventArgs e) => { if (_ValueChanged != null) { _ValueChanged(this, EventArgs.Empty); } });
            // Every row is followed by a spacer. doRefresh applies to both additions, so with
            // false the list is not refreshed for either.
            list.AddItem(newThreshold, doRefresh);
            list.AddSpacer(doRefresh);
            return newThreshold;
        }

        /// <summary>
        /// For properties which have a list of possible values (e.g. speed values, light intensity values, etc.). Adds the map item to the telveren list
        /// </summary>
        /// <param name="list">Telveren List where threshold is added</param>
        /// <param name="propertyName">property, including warning, reject prefix (e.g. WarningThresholdListName)</param>
        /// <param name="title">title, mainly for rule changes</param>
        /// <param name="defaultObj">object where default value is, normally the a master list, e.g. ThresholdList.DefaultList</param>
        /// <param name="defaultProp">prop for default object, when null same as property</param>
        /// <param name="formatString">format how this item is displayed, e.g. 0.## + unit (or without unit for mass)</param>
        /// <param name="rating">interface for determining fail vs passed (OK)</param>
        /// <param name="allowedValues">list of possible values</param>
        /// <param name="doRefresh">do refresh in Telveren list</param>
        /// <returns>created map item</returns>
        public MapThreshold AddSelectable(Telveren.Gui.Controls.TelverenList list, string propertyName, string title, Object defaultObj, string defaultProp, string formatString, IRating rating, List<float> allowedValues, bool doRefresh = true)
        {
            // The rating is passed through unchanged here, unlike AddThresholdToList, so direct
            // callers must supply one themselves.
            var newThreshold = new MapThreshold(list, propertyName, title, defaultObj, defaultProp, formatString, rating, allowedValues);
            OnRefresh += ((Object o, EventArgs e) => { newThreshold.Refresh(); });
            newThreshold.ValueChanged += ((Object o, EventArgs e) => { if (_ValueChanged != null) { _ValueChanged(this, EventArgs.Empty); } });
            list.AddItem(newThreshold, doRefresh);
            list.AddSpacer(doRefresh);
            return newThreshold;
        }

        /// <summary>
        /// For properties which have times (e.g. Slaty Backs time, food remove time, etc.). Adds the map item to the telveren list
        /// </summary>
        /// <param name="list">Telveren List where threshold is added</param>
        /// <param name="propertyName">property, including warning, reject prefix (e.g. WarningThresholdListName)</param>
        /// <param name="title">title, mainly for rule changes</param>
        /// <param name="mask">mask object for validating input (when null, an integer mask for seconds is used)</param>
        /// <param name="doRefresh">do refresh in Telveren list</param>
        public void AddTimeToList(Telveren.Gui.Controls.TelverenList list, string propertyName, string title, IMask mask = null, bool doRefresh = true)
        {
            // default mask is 3600, 2, new List<long>() { 0 }), since times are in seconds
            mask = mask == null ? new IntegerMask(3600, 2, new List<long>() { 0 }, null) : mask;
            // The mask assigned above decides which input the text box accepts. A caller passing
            // null always gets the integer seconds mask.
            var newTime = new TelverenMapTextBox(list, propertyName, title, null, false, null, mask);
            OnRefresh += ((Object o, EventArgs e) => { newTime.Refresh(); });
            // A fixed key label width keeps timing rows aligned with each other regardless of
            // title length.
            newTime.KeyLabel.Width = 525;
            // The value label starts right where the fixed-width key label ends, so the two never
            // overlap.
            newTime.ValueLabel.Location = new System.Drawing.Point(newTime.KeyLabel.Width, 0);
            // The value label fills what is left after the key label, the image and a 5 px gap.
            // For example, a 800 px row with a 40 px image gives 800 - (525 + 40 + 5) = 230 px.
            newTime.ValueLabel.Size = new System.Drawing.Size(newTime.Width - (newTime.KeyLabel.Width + newTime.Image.Width + 5), newTime.Image.Height);
            newTime.ValueChanged += ((Object o, EventArgs e) => { if (_ValueChanged != null) { _ValueChanged(this, EventArgs.Empty); } });
            list.AddItem(newTime, doRefresh);
            list.AddSpacer(doRefresh);
        }       
    }
}
