using System.Collections.Generic;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Model;

namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// Cable test: its limits (KabelThreshold: conductor resistance, length, cross-section, conductor
    /// count) are written to the measuring board under the cable id.
    /// </summary>
    public class KabelProcedure : Procedure
    {
        public static KabelProcedure Instance { get; set; }

        public KabelProcedure()
        {
            Instance = this;
            MeasuredValues = new List<IProcedureValue>();
            Items = new List<MeasuredValue>();
        }

        public override byte RecognitionId { get { return 10; } }

        public override string Name { get { return "Kabel"; } }

        public override STWriteSocket Threshold { get { return KabelThreshold.Instance.Kabel; } }

        public override STSocket DefaultThreshold { get { return KabelThreshold.Instance.DefaultThreshold; } }
    }
}
