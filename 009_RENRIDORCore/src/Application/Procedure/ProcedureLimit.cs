namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// Evaluates to True when the value suffices the limit
    /// </summary>
    public class ProcedureLimit : IProcedureBitState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureLimit"/> class.
        /// </summary>
        /// <param name="value">The value to evaluate.</param>
        /// <param name="limit">The limit to compare the value to.</param>
        public ProcedureLimit(ProcedureValue<float> value, ProcedureValue<float> limit)
        {
            Value = value;
            Limit = limit;
            // Renames an unnamed limit in place. This changes the shared ProcedureValue object
            // that the caller passed in, not a copy.
            if (Limit.Name == "#unnamed#")//if name has not been set
            {
                Limit.Name = "Limit";//then set some name for logging
            }
            // The defaults make the limit an inclusive upper limit that is not negated: value <=
            // limit.
            IsUpperLimit = true;
            AllowEqual = true;
            Negate = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureLimit"/> class.
        /// </summary>
        /// <param name="value">The value to evaluate.</param>
        /// <param name="limit">The limit to compare the value to.</param>
        /// <param name="isUpperLimit">if set to <c>true</c> [is upper limit].</param>
        public ProcedureLimit(ProcedureValue<float> value, ProcedureValue<float> limit, bool isUpperLimit)
            : this(value, limit)
        {
            IsUpperLimit = isUpperLimit;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureLimit"/> class.
        /// </summary>
        /// <param name="value">The value to evaluate.</param>
        /// <param name="limit">The limit to compare the value to.</param>
        /// <param name="isUpperLimit">If set totrue defines the limit as upper limit, otherwise defines it as a lower limit</param>
        /// <param name="allowEqual">if set to <c>true</c> allows the values to be equal.</param>
        public ProcedureLimit(ProcedureValue<float> value, ProcedureValue<float> limit, bool isUpperLimit, bool allowEqual)
            : this(value, limit, isUpperLimit)
        {
            AllowEqual = allowEqual;
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state. This returns true if the procedure value is within the defined limit, otherwise it returns false.
        /// </value>
        public bool State
        {
            get
            {
                // Example: value 5, limit 5. Upper with AllowEqual gives true and without it gives
                // false. Lower with AllowEqual gives true. A NaN on either side makes every
                // comparison false.
                bool result = true;
                if (IsUpperLimit)
                {
                    result = AllowEqual ? Value.Value <= Limit.Value : Value.Value < Limit.Value;
                }
                else
                {
                    result = AllowEqual ? Value.Value >= Limit.Value : Value.Value > Limit.Value;
                }

                // Negate inverts the final result after the equality rule is applied. A negated
                // inclusive upper limit is therefore true only when value > limit.
                return Negate ? !result : result;
            }
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value to comare to the limit.
        /// </value>
        public ProcedureValue<float> Value { get; set; }

        /// <summary>
        /// Gets or sets the limit.
        /// </summary>
        /// <value>
        /// The value to compare to.
        /// </value>
        public ProcedureValue<float> Limit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is upper limit.
        /// If not, then it's a lower limit
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is upper limit; otherwise, <c>false</c>.
        /// </value>
        public bool IsUpperLimit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the value may equal the limit.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the value may equal the limit; otherwise, <c>false</c>.
        /// </value>
        public bool AllowEqual { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ProcedureLimit"/> is negate.
        /// </summary>
        /// <value>
        ///   <c>true</c> if negate; otherwise, <c>false</c>.
        /// </value>
        public bool Negate { get; set; }
    }
}
