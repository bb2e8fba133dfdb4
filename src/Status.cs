using System;
using OpenNETCF.Desktop.Communication;

namespace DalleRex.MobileDevice
{
	/// <summary>
	/// Notification of the device's connection status, on the shared RAPI.
	/// </summary>
	internal class Status : IDisposable
	{
		private RAPI m_objRapi;

		public Status(RAPI a_objRapi)
		{
			m_objRapi = a_objRapi;
		}

		public void Dispose()
		{
			m_objRapi = null;
		}
	}
}
