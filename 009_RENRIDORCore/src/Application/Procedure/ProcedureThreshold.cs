namespace RENRIDOR.Core.Application.Procedure
{
    using System.Xml.Serialization;
    using Telveren;

    /// <summary>
    /// Defines a procedure threshold
    /// </summary>
    public class ProcedureThreshold
    {
        public ProcedureThreshold(ProcedureValue<float> threshold)
        {
            Threshold = threshold;
            Rule = null;
            IsMax = true;
            ShowComparisonSign = false;
        }

        /// <summary>
        /// Calls the (threshold, isMax) chain, which sets Rule to null, and then assigns rule here.
        /// A named argument for rule or isMax is needed to pick this overload.
        /// </summary>
        public ProcedureThreshold(ProcedureValue<float> threshold, IProcedureBitState rule = null, bool isMax=true):this(threshold, isMax)
        {
            Rule = rule;
        }

        /// <summary>
        /// Runs the base constructor first, so Rule is null and ShowComparisonSign is false before
        /// IsMax is overwritten.
        /// </summary>
        public ProcedureThreshold(ProcedureValue<float> threshold, bool isMax) : this(threshold)
        {
            IsMax = isMax;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the comparator sign in the status window
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show comparator sign]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowComparisonSign { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureThreshold"/> class.
        /// </summary>
        /// <param name="threshold"></param>
        /// <param name="showComparisonSign">if set to <c>true</c> [show comparison sign].</param>
        public ProcedureThreshold(ProcedureValue<float> threshold, bool isMax, bool showComparisonSign)
            : this(threshold, isMax)
        {
            ShowComparisonSign = showComparisonSign;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureThreshold"/> class.
        /// </summary>
        /// <param name="ignore">if set to <c>true</c> the threshold is ignored.</param>
        /// <param name="threshold">The threshold value.</param>
        public ProcedureThreshold(bool ignore, ProcedureValue<float> threshold)
            : this(threshold)
        {
            // Only this constructor sets Ignore. In all the others it keeps its default of false.
            Ignore = ignore;
        }

        /// <summary>
        /// The threshold value
        /// </summary>
        /// <value>
        /// The threshold.
        /// </value>
        public ProcedureValue<float> Threshold { get; set; }

        /// <summary>
        /// Gets or sets the rule. This can be set to any condition that must hold true before the threshold is applied.
        /// </summary>
        /// <value>
        /// The rule.
        /// </value>
        public IProcedureBitState Rule { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance should be ignored
        /// </summary>
        /// <value>
        ///   <c>true</c> if ignore; otherwise, <c>false</c>.
        /// </value>
        public bool Ignore { get; set; }

        /// <summary>
        /// Max and Min are two views of this one flag. Setting Min to true is the same as setting
        /// Max to false.
        /// </summary>
        private bool IsMax = true;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is maximum.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is maximum; otherwise, <c>false</c>.
        /// </value>
        public bool Max
        {
            get
            {
                return IsMax;
            }
            set
            {
                IsMax = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is minimum.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is minimum; otherwise, <c>false</c>.
        /// </value>
        public bool Min
        {
            get
            {
                return !IsMax;
            }
            set
            {
                IsMax = !value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to the threshold should apply.
        /// This is true if the threshold is not to be ignored and the given rule is satisfied
        /// </summary>
        /// <value>
        ///   <c>true</c> if the threshold is to be appliend; otherwise, <c>false</c>.
        /// </value>
        public bool Apply
        {
            get
            {
                // Example: with Ignore false and no Rule, the threshold applies. With a Rule, it
                // applies only while Rule.State is true. Ignore true always wins.
                return (!Ignore) && ((Rule == null) || Rule.State);
            }
        }

        /// <summary>
        /// Resets this instance to its virgin state.
        /// </summary>
        public void Reset()
        {
            // Only the rule has state to reset. Threshold and the other flags are left unchanged.
            if(Rule != null)
            {
                Rule.Reset();
            }
        }

        /// <summary>
        /// Gets the name of the threshold.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get
            {
                // Translates on every read, so the name follows the current translator language.
                // Threshold must not be null here.
                return Globals.Translator.Translate(Threshold.Name, new object[0]);
            }
        }

        /// <summary>
        /// Gets the threshold value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public float Value
        {
            get
            {
                return Threshold.Value;
            }
        }
    }
}
