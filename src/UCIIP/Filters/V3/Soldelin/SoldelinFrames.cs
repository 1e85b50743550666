/*
 * Defines the MC command frames. Each starts with E2 F1 and a command byte, and check_answer
 * accepts an answer only if the base check passes and its first byte is 0xE4. Subclasses set the
 * command byte in their constructors, then decode the answer bytes after the first into response
 * properties.
 */
using System;
using System.ComponentModel;

using UCIIP.Filters.V2;
using UCIIP.Filters.V2.Misc;

namespace UCIIP.Filters.V3.Soldelin
{
	public class SoldelinFrame : CFilter, IDisposable
	{
		/// <summary>
		/// Frames with extra payload get command byte 0x91 by default; the 3-byte form below starts
		/// with 0x90.
		/// </summary>
		protected SoldelinFrame(string name, int frameLen, int resLen)
			: base("[MC] " + name, frameLen, resLen)
		{
			m_flag = 0x2000;

			m_frame.send[0] = 0xE2;
			m_frame.send[1] = 0xF1;
			m_frame.send[2] = 0x91;
		}

		protected SoldelinFrame(string name, int resLen)
			: base("[MC] " + name, 3, resLen)
		{
			m_flag = 0x2000;

			m_frame.send[0] = 0xE2;
			m_frame.send[1] = 0xF1;
			m_frame.send[2] = 0x90;
		}

		protected byte[] getDataBuffer(byte[] answer)
		{
			// Copies every answer byte after the first.
			byte[] data = new byte[answer.Length - 1];

			for (int i = 0; i < data.Length; i++)
				data[i] = answer[i + 1];

			return data;
		}

		protected override int check_answer(byte[] answer)
		{
			int ret = base.check_answer(answer);

			if (ret == 0)
				if (answer[0] != 0xE4)
					ret = -1;

			return ret;
		}

		#region IDisposable Members

		/// <summary>
		/// Releases nothing; the subclass constructors call it when their setup throws.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}

	public class MCGetSerialFrame : SoldelinFrame
	{
		public MCGetSerialFrame()
			: base("GetSerialNumber", 6)
		{
		}

		[DisplayName("Data")]
		[Category("Response")]
		public string Hex
		{
			get
			{
				byte[] data = this.m_data;

				return (data == null) ? "" : CStringConverter.ToHex(data, data.Length);
			}
		}

		protected override int check_answer(byte[] answer)
		{
			int ret = base.check_answer(answer);

			byte[] data = null;

			if (ret == 0)
			{
				if (answer[0] != 0xE4)
					ret = -1;
				else
					data = this.getDataBuffer(answer);
			}

			// This is assigned even on failure, so a failed answer clears the previous serial data
			// and Hex then shows an empty string.
			this.m_data = data;

			return ret;
		}

		protected byte[] m_data;
	}

	public class MCGetUserBandFrame : SoldelinFrame
	{
		/// <summary>
		/// UB1 is 0 and UB32 is 31, filling the 5 bits of send byte 3.
		/// </summary>
		public enum UserBand : int
		{
			UB1,
			UB2,
			UB3,
			UB4,
			UB5,
			UB6,
			UB7,
			UB8,
			UB9,
			UB10,
			UB11,
			UB12,
			UB13,
			UB14,
			UB15,
			UB16,
			UB17,
			UB18,
			UB19,
			UB20,
			UB21,
			UB22,
			UB23,
			UB24,
			UB25,
			UB26,
			UB27,
			UB28,
			UB29,
			UB30,
			UB31,
			UB32
		}
		
		public MCGetUserBandFrame()
			: base("GetUserBandPower", 4, 2)
		{
			// SignalStrength reports -99 until an answer arrives.
			this.strength = -99;

			bool ok = false;

			try
			{
				// The 4-byte constructor already wrote 0x91 here; byte 3 carries the user band.
				m_frame.send[2] = 0x91;
				ok = true;
			}
			finally
			{
				if (!ok)
					this.Dispose(true);
			}
		}

		[Category("Properties")]
		[Description("Value stored on 5 bits (from 0 to 31)")]
		public UserBand UB
		{
			get { return (UserBand)(this.m_frame.send[3] & 0x1F); }
			set { this.m_frame.send[3] = (byte)((byte)value & 0x1F); }
		}

		[Category("Response")]
		public int SignalStrength
		{
			get { return this.strength; }
		}

		protected override int check_answer(byte[] answer)
		{
			int ret = base.check_answer(answer);

			if (ret == 0)
				if (answer[0] != 0xE4)
					ret = -1;
				else
				{
					// The answer byte is a magnitude reported as negative: 0x3C (60) gives -60.
					this.strength = - answer[1];
				}

			return ret;
		}

		protected int strength;
	}


	public class MCGetPowerStatusFrame : SoldelinFrame
	{
		public MCGetPowerStatusFrame()
			: base("GetPowerStatus", 2)
		{
			bool ok = false;

			try
			{
				// Replaces the 0x90 written by the 3-byte constructor.
				m_frame.send[2] = 0x92;
				ok = true;
			}
			finally
			{
				if (!ok)
					this.Dispose(true);
			}
		}

		[Category("Response")]
		public string Power
		{
			get { return this.status; }
		}

		protected override int check_answer(byte[] answer)
		{
			int ret = base.check_answer(answer);

			if (ret == 0)
				if (answer[0] != 0xE4)
					ret = -1;
				else
				{
					byte cp = answer[1];

					// Only codes 1 and 2 are named. Any other code keeps the previous status,
					// which is null before the first match.
					if (cp == 1)
						this.status = "6-11V";
					else
						if (cp == 2)
							this.status = ">11.5V";
				}

			return ret;
		}

		protected string status;
	}

	public class MCGetSwVersionFrame : SoldelinFrame
	{
		public MCGetSwVersionFrame()
			: base("GetSwVersion", 4)
		{
			bool ok = false;

			try
			{
				m_frame.send[2] = 0x93;
				ok = true;
			}
			finally
			{
				if (!ok)
					this.Dispose(true);
			}
		}

		[Category("Response")]
		public string Version
		{
			get { return this.ver; }
		}

		protected override int check_answer(byte[] answer)
		{
			int ret = base.check_answer(answer);

			if (ret == 0)
				if (answer[0] != 0xE4)
					ret = -1;
				else
					this.ver = CStringConverter.firmware(this.getDataBuffer(answer), '.');

			return ret;
		}

		protected string ver;
	}

	public class MCGetTemperatureFrame : SoldelinFrame
	{
		public MCGetTemperatureFrame()
			: base("GetTemperature", 2)
		{
			bool ok = false;

			try
			{
				m_frame.send[2] = 0x94;
				ok = true;
			}
			finally
			{
				if (!ok)
					this.Dispose(true);
			}
		}

		[Category("Response")]
		public int Temperature
		{
			get { return this.temp; }
		}

		protected override int check_answer(byte[] answer)
		{
			int ret = base.check_answer(answer);

			if (ret == 0)
				if (answer[0] != 0xE4)
					ret = -1;
				else
					this.temp = (sbyte)answer[1];

			return ret;
		}

		protected int temp;
	}
}
