using System;

namespace DalleRex.MobileDevice
{
	/// <summary>
	/// Zero parameter event class.
	/// </summary>
	public class UpdateProgressForm_EventArgs:EventArgs
	{	
		private UpdateMode m_Mode;

		public UpdateProgressForm_EventArgs(UpdateMode m)
		{
			m_Mode = m;
		}

		/// <summary>
		///  Passed Update Mode
		/// </summary>
		public UpdateMode Mode
		{
			get
			{
				return m_Mode;
			}
		}

	}

}
