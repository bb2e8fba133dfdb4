// Stand-in for the host's DalleRex.CommonLib: a message box that does not block its caller.
using System.Threading;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	public static class ModelessMessageBox
	{
		/// <summary>
		/// Shows the message on a thread of its own, so the caller, a worker thread too, goes on at once.
		/// </summary>
		public static void Show(IWin32Window a_Owner, string a_strText, string a_strCaption,
			MessageBoxButtons a_Buttons = MessageBoxButtons.OK)
		{
			Thread l_Thread = new Thread(() => MessageBox.Show(a_strText, a_strCaption, a_Buttons));
			l_Thread.IsBackground = true;
			l_Thread.SetApartmentState(ApartmentState.STA);
			l_Thread.Start();
		}

		public static void Show(string a_strText)
		{
			Show(null, a_strText, "");
		}
	}
}
