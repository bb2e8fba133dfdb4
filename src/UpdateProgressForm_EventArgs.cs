using System;

namespace DalleRex.MobileDevice
{
	/// <summary>
	/// Zero parameter event class.
	/// </summary>
	public class UpdateProgressForm_EventArgs:EventArgs
	{	
		private UpdateMode m_Mode;

		public UpdateProgressForm_EventArgs(UpdateMode a_Mode)
		{
			m_Mode = a_Mode;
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
