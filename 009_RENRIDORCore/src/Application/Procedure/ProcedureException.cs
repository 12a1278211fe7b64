namespace RENRIDOR.Core.Application.Procedure
{
    using System;

    /// <summary>
    /// Indicates a renderable routine occurring during the execution of the procedure
    /// </summary>
    public class ProcedureException : Exception
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:ProcedureException"/> is echo.
        /// </summary>
        /// <value>
        ///   <c>true</c> if echo; otherwise, <c>false</c>.
        /// </value>
        public bool Echo { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ProcedureException"/> class.
        /// </summary>
        public ProcedureException()
        {
            // An exception built without a message has Echo false. Only the message constructor
            // turns it on.
            Echo = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ProcedureException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ProcedureException(string message)
            : base(message)
        {
            // A message implies something to show, so Echo defaults to true here. Callers can
            // still change it through the setter.
            Echo = true;
        }
    }
}
