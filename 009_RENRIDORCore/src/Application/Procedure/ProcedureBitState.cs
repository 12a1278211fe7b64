/*
 * Tests whether every bit set in a mask value is also set in a data value, with both produced as
 * byte arrays from IProcedureValue sources. State can latch a result that was once true until
 * Reset is called, and it can invert the outcome. Reading State updates the latch, so the order of
 * reads and Reset calls decides what later reads return.
 */
namespace RENRIDOR.Core.Application.Procedure
{
	public class ProcedureBitState : IProcedureBitState
	{
        private IProcedureValue _value;
		private IProcedureValue _mask;
		private bool _rememberHighState;
		private bool _wasHigh;
		private bool _negate;

		/// <summary>
		/// A mask named "#unnamed#" is renamed "Bitmask", and all flags start out false.
		/// </summary>
		public ProcedureBitState(IProcedureValue value, IProcedureValue mask)
		{
			Value = value;
			Mask = mask;
			if (Mask.Name == "#unnamed#")
			{
				Mask.Name = "Bitmask";
			}
			WasHigh = false;
			RememberHighState = false;
			Negate = false;
		}

		public ProcedureBitState(IProcedureValue value,
			IProcedureValue mask, bool rememberHighState)
			: this(value, mask)
		{
			RememberHighState = rememberHighState;
		}

		public ProcedureBitState(IProcedureValue value,
			IProcedureValue mask, bool rememberHighState, bool negate)
			: this(value, mask, rememberHighState)
		{
			Negate = negate;
		}

		public bool State
		{
			get
			{
				bool result = true;
				byte[] d_val = Value.Produce();
				byte[] d_mask = Mask.Produce();

				// The result has the mask's length, so data bytes beyond the mask are ignored and
				// missing data bytes count as zero. Example: data 0x0F with mask 0x05 gives 0x05,
				// which equals the mask, so the result is true. With mask 0x30 it gives 0x00, so
				// the result is false. An empty mask skips both loops and yields true.
				byte[] bitres = new byte[d_mask.Length];
				long i = 0;
				// Bitweiser Vergleich.
				for (i = 0; d_mask.Length > i; i++)
				{
					if (d_val.Length > i)
					{
						bitres[i] = (byte)((long)d_val[i] & (long)d_mask[i]);
					}
					else
					{
						bitres[i] = (byte)0;
					}
				}
				// Vergleich mit Maske.
				for (i = 0; d_mask.Length > i; i++)
				{
					if (bitres[i] != d_mask[i])
					{
						result = false;
						break;
					}
				}

                // The latch records any raw true result before negation, even when
                // RememberHighState is off.
                WasHigh |= result;

				// Latching is applied before Negate, so with both flags set a latched state reads
				// false.
				if ((RememberHighState) && (WasHigh))
				{
					result = true;
				}

				if (Negate == true)
				{
					result = !result;
				}
				return result;
			}
		}

		/// <summary>
		/// Clears only the latch and leaves Value, Mask and the flags unchanged.
		/// </summary>
		public void Reset()
		{
			WasHigh = false;
		}

		public IProcedureValue Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		public IProcedureValue Mask
		{
			get
			{
				return _mask;
			}
			set
			{
				_mask = value;
			}
		}

		public bool RememberHighState
		{
			get
			{
				return _rememberHighState;
			}
			set
			{
				_rememberHighState = value;
			}
		}

		public bool WasHigh
		{
			get
			{
				return _wasHigh;
			}
			set
			{
				_wasHigh = value;
			}
		}

		public bool Negate
		{
			get
			{
				return _negate;
			}
			set
			{
				_negate = value;
			}
		}
	}
}
