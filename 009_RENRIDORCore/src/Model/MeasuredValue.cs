/*
 * Models one measured quantity of a procedure, either a float reading or a boolean pass/fail bit,
 * and turns its live sources into display text and a good/bad verdict. Live sources are attached
 * through the properties at the top. Unless MayEdit is set, RefreshData copies them into
 * CurrentMeasure, PeakMeasure, Ok and DisplayNothing, derives the effective limits from Thresholds
 * and repaints the bound control. The string properties and the IsValueGood/IsPeakGood family read
 * those copied values, so they reflect the last RefreshData call or manual edit. Most properties
 * guard their backing field with their own lock object, and no lock spans several properties.
 */
using System;
using Telveren.Core.Data;
using System.Collections.Generic;
using RENRIDOR.Core.Application.Procedure;
using Telveren.Gui.Controls;
using System.Linq;
using System.Diagnostics;

namespace RENRIDOR.Core.Model
{
    /// <summary>
    /// The persisted columns are Id, ProcedureId, Name, ThresholdMax, ThresholdMin and
    /// CurrentMeasure. The live sources, display settings and flags carry no DbColumn attribute.
    /// </summary>
    [DbTable(Name = "MeasuredValues")]
    public class MeasuredValue : PersistentObject
    {
        #region events
        private readonly object controlSyncObject = new object();
        /// <summary>
        /// UI control that RefreshData repaints. The lock guards only the reference, not calls made
        /// on the control.
        /// </summary>
        private TelverenControl _control = null;
        public TelverenControl Control
        {
            get
            {
                lock (controlSyncObject)
                    return _control;
            }
            set
            {
                lock (controlSyncObject)
                    _control = value;
            }
        }
        private readonly object currentMeasurePVSyncObject = new object();
        private ProcedureValue<float> _currentMeasurePV = null;
        /// <summary>
        /// Source of the live float reading. Assigning a non-null value also sets IsFloat, which
        /// clears IsBool, so whichever of this and MeasureState is assigned last decides the
        /// value's type.
        /// </summary>
        public ProcedureValue<float> CurrentMeasurePV
        {
            get
            {
                lock (currentMeasurePVSyncObject)
                    return _currentMeasurePV;
            }
            set
            {
                lock (currentMeasurePVSyncObject)
                {
                    if (value != null)
                        IsFloat = true;
                    _currentMeasurePV = value;
                }
            }
        }
        private readonly object peakMeasurePVSyncObject = new object();
        private ProcedureValue<float> peakMeasurePV = null;
        /// <summary>
        /// Source copied into PeakMeasure by RefreshData. Unlike CurrentMeasurePV, assigning it
        /// does not change IsFloat.
        /// </summary>
        public ProcedureValue<float> PeakMeasurePV
        {
            get
            {
                lock (peakMeasurePVSyncObject)
                    return peakMeasurePV;
            }
            set
            {
                    lock (peakMeasurePVSyncObject)
                        peakMeasurePV = value;
            }
        }
        private readonly object measureStateSync = new object();
        private IProcedureBitState _measureState = null;
        /// <summary>
        /// Bit whose state becomes Ok in RefreshData. Assigning a non-null value sets IsBool, which
        /// clears IsFloat, so a later non-null CurrentMeasurePV assignment switches the type back
        /// to float.
        /// </summary>
        public IProcedureBitState MeasureState
        {
            get
            {
                lock (measureStateSync)
                    return _measureState;
            }
            set
            {
                lock (measureStateSync)
                {
                    if (value != null)
                        IsBool = true;
                    _measureState = value;
                }
            }
        }
        private IProcedureBitState _triggerState { get; set; }
        private readonly object TriggerStateSync = new object();
        /// <summary>
        /// Gate bit. When it is set and false, RefreshData makes Ok null and the IsValueGood family
        /// skips or fails the float limit check. A null trigger counts as always active.
        /// </summary>
        public IProcedureBitState TriggerState
        {
            get
            {
                lock (TriggerStateSync)
                    return _triggerState;
            }
            set
            {
                lock (TriggerStateSync)
                    _triggerState = value;
            }
        }

        private IProcedureBitState _displayState { get; set; }
        private readonly object DisplayStateSync = new object();
        /// <summary>
        /// When set, RefreshData stores its inverse in DisplayNothing, so a false bit blanks the
        /// measure strings. A null state means the value is always displayed.
        /// </summary>
        public IProcedureBitState DisplayState
        {
            get
            {
                lock (DisplayStateSync)
                    return _displayState;
            }
            set
            {
                lock (DisplayStateSync)
                    _displayState = value;
            }
        } 
        #endregion

        #region properties
        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true)]
        public long Id { get; set; }
        [DbColumn]
        public long ProcedureId { get; set; }
        private readonly object ShortNameSync = new object();
        private string _ShortName = null;
        /// <summary>
        /// Falls back to Name while no short name is stored, and assigning null restores that
        /// fallback.
        /// </summary>
        public string ShortName
        {
            get
            {
                lock (ShortNameSync)
                    return _ShortName ?? Name;
            }
            set
            {
                lock (ShortNameSync)
                    _ShortName = value;
            }
        }

        [DbColumn]
        public string Name { get; set; }
        public string Unit { get; set; }
        public string FormatString { get; set; }
        public ProcedureThreshold ThresholdDisplay { get; set; }
        [DbColumn]
        public float? ThresholdMax { get; set; }
        /// <summary>
        /// Display clamp applied by Format after scaling by Factor. A value at or beyond Max or Min
        /// is shown as the clamp with MaxPrepend or MinPrepend instead of its own number.
        /// </summary>
        public float? Max { get; set; }
        public string MaxPrepend { get; set; }
        [DbColumn]
        public float? ThresholdMin { get; set; }
        public float? Min { get; set; }
        public string MinPrepend { get; set; }
        /// <summary>
        /// Latest reading. RefreshData overwrites it from CurrentMeasurePV unless MayEdit is set,
        /// in which case it keeps whatever was assigned, for example through Value.
        /// </summary>
        [DbColumn]
        public float? CurrentMeasure { get; set; }
        private readonly object peakMeasureSyncObject = new object();
        private float? _peakMeasure = null;

        /// <summary>
        /// Falls back to CurrentMeasure while no peak is stored, so it is null only when both are
        /// null. Use PeakOnlyMeasure to see the stored peak alone.
        /// </summary>
        public float? PeakMeasure
        {
            get
            {
                lock (peakMeasureSyncObject)
                    if (_peakMeasure != null)
                        return _peakMeasure;
                    else if (CurrentMeasure != null)
                        return CurrentMeasure;
                    else
                        return null;

            }
            set
            {
                lock (peakMeasureSyncObject)
                    _peakMeasure = value;
            }
        }

        /// <summary>
        /// Stored peak without the CurrentMeasure fallback. GetBestThreshold and PeakOnlyStr use
        /// it.
        /// </summary>
        public float? PeakOnlyMeasure
        {
            get
            {
                float? v = null;
                lock (peakMeasureSyncObject)
                    if (_peakMeasure != null)
                        v = _peakMeasure;
                return v;
            }
        }

        private readonly object RefreshCountSync = new object();
        private long _RefreshCount = 0;

        /// <summary>
        /// Counts the RefreshData calls that completed without an exception. Reset sets it back to
        /// zero.
        /// </summary>
        public long RefreshCount
        {
            get
            {
                lock (RefreshCountSync)
                    return _RefreshCount;
            }
            set
            {
                lock (RefreshCountSync)
                    _RefreshCount = value;
            }
        }
        private readonly object OkSync = new object();
        private bool? _Ok = null;
        /// <summary>
        /// Boolean verdict. Null means unknown: the IsValueGood family treats it as good, and
        /// Format prints it as empty text.
        /// </summary>
        public bool? Ok
        {
            get
            {
                lock (OkSync)
                    return _Ok;
            }
            set
            {
                lock (OkSync)
                    _Ok = value;
            }
        }
        private readonly object IsPrimarySync = new object();
        private bool _IsPrimary = false;
        public bool IsPrimary
        {
            get
            {
                lock (IsPrimarySync)
                    return _IsPrimary;
            }
            set
            {
                lock (IsPrimarySync)
                    _IsPrimary = value;
            }
        }
        private readonly object MayEditSync = new object();
        private bool _MayEdit = false;
        /// <summary>
        /// When true, the value is entered by hand. RefreshData then stops copying the live sources
        /// into CurrentMeasure, PeakMeasure, Ok and DisplayNothing, and the peak strings print a
        /// zero instead of empty text.
        /// </summary>
        public bool MayEdit
        {
            get
            {
                lock (MayEditSync)
                    return _MayEdit;
            }
            set
            {
                lock (MayEditSync)
                    _MayEdit = value;
            }
        }
        private readonly object EditedSync = new object();
        private bool _Edited = false;
        /// <summary>
        /// Assigning true raises OnEdit every time, even if Edited was already true. Handlers run
        /// on the caller's thread while EditedSync is held. Assigning false raises nothing.
        /// </summary>
        public bool Edited
        {
            get
            {
                lock (EditedSync)
                    return _Edited;
            }
            set
            {
                lock (EditedSync)
                {
                    _Edited = value;
                    if (_Edited && _OnEdit != null)
                        _OnEdit(this, EventArgs.Empty);
                }
            }
        }
        private EventHandler _OnEdit = null;
        /// <summary>
        /// Adds and removes handlers on _OnEdit, the delegate that the Edited setter invokes.
        /// </summary>
        public event EventHandler OnEdit
        {
            add { _OnEdit += value; }
            remove { _OnEdit -= value; }
        }

        public bool Finished { get; set; } = false;
        public List<ProcedureThreshold> Thresholds { get; set; }
        private readonly object IsBoolSync = new object();
        private bool _isBool = false;
        /// <summary>
        /// IsBool and IsFloat are kept mutually exclusive: setting either one true clears the
        /// other. Setting one false leaves the other as it is, so both can be false, and the
        /// IsValueGood family then throws.
        /// </summary>
        public bool IsBool
        {
            get
            {
                lock (IsBoolSync)
                    return _isBool;
            }
            set
            {
                lock (IsBoolSync)
                {
                    _isBool = value;
                    if (value)
                        _isFloat = false;
                }
            }
        }
        private readonly object IsFloatSync = new object();
        private bool _isFloat = false;
        public bool IsFloat
        {
            get
            {
                lock (IsFloatSync)
                    return _isFloat;
            }
            set
            {
                lock (IsFloatSync)
                {
                    _isFloat = value;
                    // Goes through the IsBool setter with false, which clears _isBool without
                    // touching _isFloat again.
                    if (value)
                        IsBool = false;
                }
            }
        }

        private readonly object ShowObjectSync = new object();
        private bool _Show;
        public bool Show
        {
            get
            {
                lock (ShowObjectSync)
                    return _Show;
            }
            set
            {
                lock (ShowObjectSync)
                    _Show = value;
            }
        }
        /// <summary>
        /// Editable boolean values. Reset presets their Ok to true.
        /// </summary>
        public bool ShowAsCheckbox
        {
            get
            {
                return MayEdit && IsBool;
            }
        }
        private readonly object FixPositionSync = new object();
        private bool _FixPosition;
        public bool FixPosition
        {
            get
            {
                lock (FixPositionSync)
                    return _FixPosition;
            }
            set
            {
                lock (FixPositionSync)
                    _FixPosition = value;
            }
        }

        private readonly object DisplayNothingSync = new object();
        private bool _DisplayNothing;
        /// <summary>
        /// When true, the measure strings return empty text whatever the value is.
        /// </summary>
        public bool DisplayNothing
        {
            get
            {
                lock (DisplayNothingSync)
                    return _DisplayNothing;
            }
            set
            {
                lock (DisplayNothingSync)
                    _DisplayNothing = value;
            }
        }

        public float Factor { get; set; }
        #endregion
        /// <summary>
        /// Unit labels for Unit. None is the default the constructor uses. These are assignable
        /// static fields, so changing one affects every later reader.
        /// </summary>
        public static string None = "";
        public static string Ohm = "Ω";
        public static string KiloOhm = "KΩ";
        public static string MegaOhm = "MΩ";
        public static string Volt = "V";
        public static string VoltDC = "VDC";
        public static string Ampere = "A";
        public static string MilliAmpere = "mA";
        public static string Meter = "m";
        public static string MilliMeterSquare = "mm²";
        public static string MilliSecond = "ms";
        public static string Watt = "W";
        public static string VoltAmpere = "VA";
        public static string Hertz = "Hz";
        public static string DutyCycle = "%";
        /// <summary>
        /// Starts with no sources, no thresholds, Factor 1 and an empty FormatString. IsBool and
        /// IsFloat are both false, and the null source assignments set no type flag. A type must be
        /// set afterwards, either directly or by assigning CurrentMeasurePV or MeasureState.
        /// </summary>
        public MeasuredValue(string name, string unit = null)
        {
            Name = name;
            Unit = unit ?? MeasuredValue.None;
            FormatString = "";
            Max = null;
            MaxPrepend = ">";
            Min = null;
            MinPrepend = "<";
            Factor = 1;
            IsBool = false;
            IsFloat = false;
            MayEdit = false;
            // Assigning false raises no OnEdit, and no handler can be attached at this point
            // anyway.
            Edited = false;
            IsPrimary = false;
            Thresholds = new List<ProcedureThreshold>();
            CurrentMeasurePV = null;
            PeakMeasurePV = null;
            MeasureState = null;
            TriggerState = null;
            DisplayState = null;
            Show = true;
            RefreshCount = 0;
            FixPosition = false;
            DisplayNothing = false;
        }
        /// <summary>
        /// Prepares the value for a new run: clears the refresh count, resets every threshold and
        /// the measure and trigger bits, and clears Edited. Stored readings, the peak and Ok are
        /// not cleared here.
        /// </summary>
        public void Reset()
        {
            RefreshCount = 0;
            foreach (ProcedureThreshold threshold in Thresholds)
                threshold.Reset();
            if (MeasureState != null)
                MeasureState.Reset();
            if (TriggerState != null)
                TriggerState.Reset();
            Edited = false;
            // Editable boolean values start as OK and already edited. Assigning Edited true here
            // fires OnEdit, which the false assignment above did not.
            if (ShowAsCheckbox)
            {
                Ok = true;
                Edited = true;
            }
        }
        /// <summary>
        /// Pulls the live state into the plain properties and repaints Control, so call it whenever
        /// the sources may have changed. Any exception is logged and swallowed, and RefreshCount is
        /// then not incremented.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                // Limits are recomputed from scratch on each call, so a threshold that is no
                // longer applied drops out.
                ThresholdDisplay = null;
                ThresholdMax = null;
                ThresholdMin = null;

                // The display threshold is simply the first in the list, whether it is applied or
                // not.
                var displayThreshold = Thresholds.FirstOrDefault();
                if (displayThreshold != null)
                    ThresholdDisplay = displayThreshold;

                // Among applied upper-limit thresholds the smallest value wins, which is the
                // tightest bound. For example, applied Max thresholds of 10 and 8 give
                // ThresholdMax 8.
                Thresholds
                    .Where(t => t.Apply)
                    .Where(t => t.Max)
                    .ToList()
                    .ForEach(t =>
                    {
                        if (ThresholdMax == null || t.Threshold.Value < ThresholdMax.Value)
                            ThresholdMax = t.Threshold.Value;
                    });
                // Among applied lower-limit thresholds the largest value wins. For example, Min
                // thresholds of 2 and 3 give ThresholdMin 3.
                Thresholds
                    .Where(t => t.Apply)
                    .Where(t => t.Min)
                    .ToList()
                    .ForEach(t =>
                    {
                        if (ThresholdMin == null || t.Threshold.Value > ThresholdMin.Value)
                            ThresholdMin = t.Threshold.Value;
                    });

                // Hand-edited values keep their entered data. DisplayNothing becomes the inverse
                // of DisplayState, or false when there is no DisplayState.
                if (!MayEdit)
                {
                    CurrentMeasure = CurrentMeasurePV != null ? (float?)CurrentMeasurePV.Value : null;
                    DisplayNothing = DisplayState != null ? !DisplayState.State : false;
                }
                if (!MayEdit)
                {
                    PeakMeasure = PeakMeasurePV != null ? (float?)PeakMeasurePV.Value : null;
                    DisplayNothing = DisplayState != null ? !DisplayState.State : false;
                }

                if (!MayEdit)
                {
                    // && binds tighter than ?:, so Ok takes the MeasureState bit only when the
                    // trigger is absent or true and a MeasureState exists. Otherwise Ok becomes
                    // null.
                    Ok = (TriggerState == null || TriggerState.State) && MeasureState != null ? (bool?)MeasureState.State : null;
                }

                if (Control != null && !Control.IsDisposed)
                {
                    try
                    {
                        // Refresh must run on the control's UI thread. From any other thread it is
                        // queued with BeginInvoke, and this method returns without waiting for it.
                        if (Control.InvokeRequired)
                            Control.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    // Checked again inside the queued call because the control may
                                    // be cleared or disposed before the call runs.
                                    if (Control != null && !Control.IsDisposed)
                                        Control.Refresh();
                                    else
                                        Telveren.Globals.Logger.Debug("RefreshData: InvokeRequired: Control is disposed or null");
                                }
                                catch (Exception ex)
                                {
                                    // Logging is itself wrapped so that a failing logger cannot
                                    // throw out of the queued delegate on the UI thread.
                                    try
                                    {
                                        Telveren.Globals.Logger.Debug("RefreshData: InvokeRequired: " + ex.ToString());
                                        Telveren.Globals.Logger.LogException(ex);
                                    }
                                    catch (Exception ex2)
                                    {
                                        Telveren.Globals.Logger.LogException(ex2);
                                    }
                                }
                            }));
                        else
                            Control.Refresh();
                    }
                    catch (Exception ex)
                    {
                        Telveren.Globals.Logger.LogException(ex);
                    }
                }
                RefreshCount++;
            }
            catch (Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Picks the threshold to report: the first applied one that the stored peak or the current
        /// reading violates. If none is violated it returns the first threshold in the list, or
        /// null for an empty list. Comparisons are strict, so a value equal to the threshold is no
        /// violation. Example: applied Max thresholds 10 then 8 with a reading of 9 return the 8
        /// threshold, because 9 does not exceed 10.
        /// </summary>
        public ProcedureThreshold GetBestThreshold()
        {
            ProcedureThreshold best = Thresholds.FirstOrDefault();
            foreach (ProcedureThreshold pt in Thresholds)
                if (pt.Apply)
                {
                    if (pt.Max)
                    {
                        if ((PeakOnlyMeasure != null && PeakOnlyMeasure.Value > pt.Threshold.Value) || (CurrentMeasure != null && CurrentMeasure.Value > pt.Threshold.Value))
                        {
                            best = pt;
                            break;
                        }
                    }
                    else
                    {
                        if ((PeakOnlyMeasure != null && PeakOnlyMeasure.Value < pt.Threshold.Value) || (CurrentMeasure != null && CurrentMeasure.Value < pt.Threshold.Value))
                        {
                            best = pt;
                            break;
                        }
                    }
                }
            return best;
        }

        /// <summary>
        /// Needs ThresholdDisplay, which RefreshData sets only when Thresholds is not empty. When
        /// ShowComparisonSign is set, an upper-limit threshold is shown with &lt; and a lower one
        /// with &gt;.
        /// </summary>
        public string ThresholdDisplayStr { get { return (ThresholdDisplay.ShowComparisonSign ? (ThresholdDisplay.Max ? "<" : ">") : "") + Format(ThresholdDisplay.Value); } }
        public string ThresholdMaxStr { get { return Format(ThresholdMax); } }
        public string ThresholdMinStr { get { return Format(ThresholdMin); } }
        /// <summary>
        /// Shows the upper limit if there is one, else the lower one, else the literal n.v. When
        /// both exist, only the upper limit is shown.
        /// </summary>
        public string ThresholdStr
        {
            get
            {
                if (ThresholdMax != null)
                    return "< " + ThresholdMaxStr;
                else if (ThresholdMin != null)
                    return "> " + ThresholdMinStr;
                else
                    return "n.v.";
            }
        }

        /// <summary>
        /// Empty when DisplayNothing is set. Otherwise it shows the reading, or a formatted zero
        /// for float values without a reading, or else the Ok verdict as text, which is empty when
        /// Ok is null.
        /// </summary>
        public string CurrentMeasureStr { get { return DisplayNothing ? "" : (CurrentMeasure != null ? Format(CurrentMeasure) : (IsFloat ? Format(0) : Format(Ok))); } }
        /// <summary>
        /// Without a value, non-editable entries print empty text, while editable ones print a
        /// formatted zero.
        /// </summary>
        public string PeakMeasureStr { get { return DisplayNothing ? "" : (PeakMeasure != null ? Format(PeakMeasure) : (!MayEdit ? Format((float?)null) : Format(0f))); } }
        public string PeakOnlyStr { get { return DisplayNothing ? "" : (PeakOnlyMeasure != null ? Format(PeakOnlyMeasure) : (!MayEdit ? Format((float?)null) : Format(0f))); } }
        /// <summary>
        /// Plain alias of CurrentMeasure.
        /// </summary>
        public float? Value
        {
            get
            {
                return CurrentMeasure;
            }
            set
            {
                CurrentMeasure = value;
            }
        }
        /// <summary>
        /// Chooses by the raw stored peak: with a peak it shows PeakMeasureStr, otherwise
        /// CurrentMeasureStr. A boolean value without a peak therefore still prints its OK text.
        /// </summary>
        public string PeakStr
        {
            get
            {
                string v = "";
                if (_peakMeasure != null)
                {
                    v = PeakMeasureStr;
                }
                else
                {
                    v = CurrentMeasureStr;
                }
                return v;
            }
        }
        /// <summary>
        /// Lenient check of the current reading. A float value with no reading or an inactive
        /// trigger counts as good. Limits are inclusive, so a reading equal to ThresholdMin or
        /// ThresholdMax passes, while a non-null false Ok fails. Throws when neither IsFloat nor
        /// IsBool is set.
        /// </summary>
        public bool IsValueGood
        {
            get
            {
                bool res = true;
                if (IsFloat)
                {
                    if (CurrentMeasure != null && (TriggerState == null || TriggerState.State))
                    {
                        float value = CurrentMeasure.Value;
                        res = res && (ThresholdMin == null || ThresholdMin.Value <= value);
                        res = res && (ThresholdMax == null || ThresholdMax.Value >= value);
                        res = res && (Ok == null || Ok.Value == true);
                    }
                }
                else if (IsBool)
                    res = res && (Ok == null || Ok.Value == true);
                else
                {
                    throw new Exception("Unknown Type");
                }
                return res;
            }
        }

        /// <summary>
        /// Strict variant: a float value with no reading or an inactive trigger fails. Ok is not
        /// consulted for float values, only for boolean ones.
        /// </summary>
        public bool IsValueGood2
        {
            get
            {
                bool res = true;
                if (IsFloat)
                {
                    if (CurrentMeasure != null && (TriggerState == null || TriggerState.State))
                    {
                        float value = CurrentMeasure.Value;
                        res = res && (ThresholdMin == null || ThresholdMin.Value <= value);
                        res = res && (ThresholdMax == null || ThresholdMax.Value >= value);
                    }
                    else
                        res = false;
                }
                else if (IsBool)
                {
                    res = res && (Ok == null || Ok.Value == true);
                }
                else
                {
                    throw new Exception("Unknown Type");
                }
                return res;
            }
        }

        /// <summary>
        /// Same rules as IsValueGood, applied to PeakMeasure (which falls back to CurrentMeasure),
        /// except that a missing value or an inactive trigger fails.
        /// </summary>
        public bool IsPeakGood
        {
            get
            {
                bool res = true;
                if (IsFloat)
                {
                    if (PeakMeasure != null && (TriggerState == null || TriggerState.State))
                    {
                        float value = PeakMeasure.Value;
                        res = res && (ThresholdMin == null || ThresholdMin.Value <= value);
                        res = res && (ThresholdMax == null || ThresholdMax.Value >= value);
                        res = res && (Ok == null || Ok.Value == true);
                    }
                    else
                        res = false;
                }
                else if (IsBool)
                    res = res && (Ok == null || Ok.Value == true);
                else
                {
                    throw new Exception("Unknown Type");
                }
                return res;
            }
        }

        /// <summary>
        /// Peak check that ignores Ok for float values. It matches IsValueGood2 but reads
        /// PeakMeasure.
        /// </summary>
        public bool IsPeakGood2
        {
            get
            {
                bool res = true;
                if (IsFloat)
                {
                    if (PeakMeasure != null && (TriggerState == null || TriggerState.State))
                    {
                        float value = PeakMeasure.Value;
                        res = res && (ThresholdMin == null || ThresholdMin.Value <= value);
                        res = res && (ThresholdMax == null || ThresholdMax.Value >= value);
                    }
                    else
                        res = false;
                }
                else if (IsBool)
                {
                    res = res && (Ok == null || Ok.Value == true);
                }
                else
                {
                    throw new Exception("Unknown Type");
                }
                return res;
            }
        }

        /// <summary>
        /// Scales by Factor, clamps to Max or Min, applies FormatString, then appends a space and
        /// Unit. A null value gives empty text. Example: 0.0025 with Factor 1000 becomes 2.5, and
        /// with Max 2 it prints MaxPrepend followed by 2 and the unit.
        /// </summary>
        public string Format(float? value)
        {
            string res = "";
            if (value != null)
            {
                value *= Factor;
                // Max is tested first and both tests are inclusive, so a scaled value exactly
                // equal to Max is already shown as the clamp.
                if (Max != null && Max <= value)
                    res += MaxPrepend + Max.Value.ToString(FormatString);
                else if (Min != null && Min >= value)
                    res += MinPrepend + Min.Value.ToString(FormatString);
                else
                    res += value.Value.ToString(FormatString);
                res += Unit != null ? " " + Unit : "";
            }
            return res;
        }
        public string Format(bool? value)
        {
            // Null gives empty text. True and false are both passed through the global Translator
            // before being returned.
            return value == null ? "" : (value.Value ? Telveren.Globals.Translator._("OK") : Telveren.Globals.Translator._("nicht OK"));
        }

        /// <summary>
        /// Name followed by PeakStr, so the peak is shown when one is stored and the current text
        /// otherwise.
        /// </summary>
        public override string ToString()
        {
            return Name + " " + PeakStr;
        }
    }
}
