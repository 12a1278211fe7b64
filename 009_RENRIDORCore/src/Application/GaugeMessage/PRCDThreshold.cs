/*
 * Carries five RCD threshold values and four reserve values as float message parts, and moves the
 * five thresholds between this message and a ThresholdList. The constructor publishes the new
 * object as the static Instance and builds the PRCD and DefaultThreshold sockets, handing each
 * this object along with the codes 0x12 and 0x1E.
 */
using RENRIDOR.Core.Application.Message;

using RENRIDOR.Core.Model.Admin;

namespace RENRIDOR.Core.Application.GaugeMessage {
	public class PRCDThreshold : MessageObject {
		public STWriteSocket PRCD { get; set; }
		public STSocket DefaultThreshold { get; set; }

		public static PRCDThreshold Instance { get; set; }

		public PRCDThreshold() {
			// Each construction overwrites Instance, so it refers to the most recently created
			// object.
			Instance = this;
			PRCD = new STWriteSocket(0x12, this);
			DefaultThreshold = new STSocket(0x1E, this);
		}

		/// <summary>
		/// Only the five thresholds are written to the list; the four reserve values are not
		/// copied.
		/// </summary>
		public void SaveTo(ThresholdList list) {
			list.RCD_gw_iausl = RCD_gw_iausl;
			list.RCD_gw_tausl_1I = RCD_gw_tausl_1I;
			list.RCD_gw_tausl_5I = RCD_gw_tausl_5I;
			list.RCD_gw_tausl_1_2I = RCD_gw_tausl_1_2I;
			list.RCD_gw_u_ber = RCD_gw_u_ber;
		}

		public void LoadFrom(ThresholdList list) {
			// A list entry without a value keeps the current one: if list.RCD_gw_iausl is null,
			// RCD_gw_iausl stays as it was; otherwise the value is cast to float.
			RCD_gw_iausl = list.RCD_gw_iausl.HasValue ? (float)list.RCD_gw_iausl.Value : RCD_gw_iausl;
			RCD_gw_tausl_1I = list.RCD_gw_tausl_1I.HasValue ? (float)list.RCD_gw_tausl_1I.Value : RCD_gw_tausl_1I;
			RCD_gw_tausl_5I = list.RCD_gw_tausl_5I.HasValue ? (float)list.RCD_gw_tausl_5I.Value : RCD_gw_tausl_5I;
			RCD_gw_tausl_1_2I = list.RCD_gw_tausl_1_2I.HasValue ? (float)list.RCD_gw_tausl_1_2I.Value : RCD_gw_tausl_1_2I;
			RCD_gw_u_ber = list.RCD_gw_u_ber.HasValue ? (float)list.RCD_gw_u_ber.Value : RCD_gw_u_ber;
		}

		[MsgPart(Name = "RCD_gw_iausl")]
		public float RCD_gw_iausl { get; set; }
		[MsgPart(Name = "RCD_gw_tausl_1I")]
		public float RCD_gw_tausl_1I { get; set; }
		[MsgPart(Name = "RCD_gw_tausl_5I")]
		public float RCD_gw_tausl_5I { get; set; }
		[MsgPart(Name = "RCD_gw_tausl_1_2I")]
		public float RCD_gw_tausl_1_2I { get; set; }
		[MsgPart(Name = "RCD_gw_u_ber")]
		public float RCD_gw_u_ber { get; set; }

		[MsgPart(Name = "gw_reserve1")]
		public float RCD_gw_reserve1 { get; set; }
		[MsgPart(Name = "gw_reserve2")]
		public float RCD_gw_reserve2 { get; set; }
		[MsgPart(Name = "gw_reserve3")]
		public float RCD_gw_reserve3 { get; set; }
		[MsgPart(Name = "gw_reserve4")]
		public float RCD_gw_reserve4 { get; set; }
	}
}
