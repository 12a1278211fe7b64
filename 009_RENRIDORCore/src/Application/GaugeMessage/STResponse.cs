/*
 * Each instance subscribes to the gauge port's CheckProtocol event as it is built, so every
 * received buffer is offered to every STResponse. A buffer is accepted when it starts with the
 * target's recognition id and holds at least Target.Length bytes. The leading Target.Length bytes
 * are then loaded into the target frame, and OnResponse is raised. CheckProtocol reports true only
 * when all of this finishes. Any exception along the way, including one from a handler, is caught
 * and yields false.
 */
namespace RENRIDOR.Core.Application.GaugeMessage
{
    using System;
    using Hardware;
    using Telveren;

    public class STResponse
    {
        public event EventHandler OnResponse
        {
            add { _OnResponse += value; }
            remove { _OnResponse -= value; }
        }

        /// <summary>
        /// Backing delegate for the custom event accessors. It is copied to a local before the null
        /// check, so an unsubscribe between check and call cannot leave it null.
        /// </summary>
        private EventHandler _OnResponse;

        private STProtocol _Target;
        public STProtocol Target
        {
            get { return _Target; }
            private set { _Target = value; }
        }

        private static bool writing=false;

        public STResponse(STProtocol target)
        {
            Target = target;
            GaugePort.Instance.CheckProtocol += new GaugePort.CheckProtocolDelegate(CheckProtocol);
        }


        public bool CheckProtocol(object sender, GaugePort.CheckProtocolEventArgs e)
        {

                bool result = false;

                save2File("\\SDCard\\stresponse.txt", "Checkprotocol" + Target.RecognitionId.ToString());

                try
                {
                    // 5 bytes is the smallest frame: id (1) + length (2) + checksum (2) with an
                    // empty payload.
                    if (e.Bytes.Length >= 5)
                    {
                        int Length = Target.Length;
                        byte first = e.Bytes[0];
                        if (Target.RecognitionId == first)
                        {
                            // A short buffer is rejected, and extra trailing bytes are ignored.
                            // With Target.Length 9 and 12 bytes received, the first 9 are copied.
                            if (Length <= e.Bytes.Length)
                            {
                                byte[] tmp = new byte[Length];
                                Buffer.BlockCopy(e.Bytes, 0, tmp, 0, Target.Length);
                                save2File("\\SDCard\\stresponse.txt", "set Bytestream " + Target.RecognitionId.ToString());
                                Target.ByteStream = tmp;
                                save2File("\\SDCard\\stresponse.txt", "set Bytestream end " + Target.RecognitionId.ToString());
                                EventHandler tmpEventHandler = _OnResponse;

                                if (tmpEventHandler != null)
                                {
                                    save2File("\\SDCard\\stresponse.txt", "invoke handler " + Target.RecognitionId.ToString());
                                    tmpEventHandler(this, EventArgs.Empty);
                                    save2File("\\SDCard\\stresponse.txt", "invoke handler end" + Target.RecognitionId.ToString());
                                }
                                result = true;
                            }
                        }
                    }
                } catch
                {
                        save2File("\\SDCard\\error.txt", "Checkprotocol error " + Target.RecognitionId.ToString());
                }
                save2File("\\SDCard\\stresponse.txt", "Checkprotocol end " + Target.RecognitionId.ToString());
                return result;
        }

        /// <summary>
        /// The body is empty, so every diagnostic call in this class does nothing.
        /// </summary>
        private void save2File(string fileName, string text)
        {
        }
    }
}
