using Telveren;
using RENRIDOR.Core.Application.Hardware;
using System;
using System.Threading;

namespace RENRIDOR.Core.Application.GaugeMessage
{
    /// <summary>
    /// Represents a ST request
    /// </summary>
    public class STRequest
    {
        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public STProtocol Source { get; private set; }
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        /// <value>
        /// The response.
        /// </value>
        public STResponse Response { get; private set; }

        #region Fields

        private ManualResetEvent mRE_STRequest = null;


        private readonly object _synclock = new object();

        #endregion Fields

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="STRequest"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="response">The response.</param>
        public STRequest(STProtocol source, STResponse response = null)
        {
            Source = source;
            Response = response;

            mRE_STRequest = new ManualResetEvent(false);
        }



        #endregion Ctor

        #region methods

        /// <summary>
        /// Sends the specified STRequest by serial (Asynchronous).
        /// </summary>
        public virtual void ASyncSend()
        {
            GaugePort.Instance.Send(Source.ByteStream, false);
        }

        /// <summary>
        /// Sends the request and waits for the response, repeating up to three times.
        /// </summary>
        /// <param name="maxWaitTime">The maximum time to wait for each attempt, in milliseconds.</param>
        /// <returns>True if a response was received; otherwise false.</returns>
        public virtual bool SyncSend(long maxWaitTime = 1000)
        {
            bool result = false;
            int repeat = 0;

            // Serializes SyncSend calls on this instance, because every attempt shares one event.
            lock (_synclock)
            {
                if (Response != null)
                {
                    try
                    {
                        mRE_STRequest.Reset();
                        // Subscribed before the first send, so a reply that arrives quickly is not
                        // missed.
                        Response.OnResponse += Response_OnResponse;

                        // Up to three attempts, each waiting maxWaitTime; with the default of 1000
                        // ms a gauge that never answers blocks the caller about 3 s before false
                        // is returned.
                        for (repeat = 0; repeat < 3; repeat++)
                        {
                            // Reset before each send, so only a signal set after this point ends
                            // the wait.
                            mRE_STRequest.Reset();
                            ASyncSend();

                            if (mRE_STRequest.WaitOne((int)maxWaitTime))
                            {
                                result = true;
                                break;
                            }
                            else
                            {
                                Globals.Logger.Debug("Repeating ID mRE_STRequest");
                            }
                        }
                    }
                    finally
                    {
                        // Detached even when an exception escapes, so later responses do not
                        // signal this request.
                        Response.OnResponse -= Response_OnResponse;
                    }
                }
                else
                {
                    // Without a response object nothing could ever signal the event.
                    throw new Exception("No response object attached.");
                }
            }

            return result;
        }

        private void Response_OnResponse(object sender, EventArgs e)
        {

            try
            {
                mRE_STRequest.Set();
            }
            catch (Exception exc)
            {
                // Logged rather than rethrown, so the code raising OnResponse does not see the
                // failure.
                Globals.Logger.LogException(exc);
            }

        }

        #endregion methods
    }
}
