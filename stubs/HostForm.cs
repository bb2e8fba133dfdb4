// Stand-in for the host program: an MDI main window on a host database folder that loads plug-ins.
using System.IO;
using System.Windows.Forms;
using DalleRex.DataBaseLibrary;

namespace DalleRex.PlugIn
{
	public class HostForm : Form, IHostBI
	{
		private MenuStrip m_MenuStrip = new MenuStrip();
		private AppInfo m_AppInfo = new AppInfo();
		private IPlugBI[] m_PlugIns;

		public HostForm(string a_strDataBaseFolder, params IPlugBI[] a_PlugIns)
		{
			Text = "Host - " + a_strDataBaseFolder;
			IsMdiContainer = true;
			ClientSize = new System.Drawing.Size(800, 600);
			MainMenuStrip = m_MenuStrip;
			Controls.Add(m_MenuStrip);

			Directory.CreateDirectory(a_strDataBaseFolder);
			DataBase l_DataBase = new DataBase(a_strDataBaseFolder, true);
			l_DataBase.Host = this;
			l_DataBase.PopulateData(true);
			m_AppInfo.Database = l_DataBase;

			m_PlugIns = a_PlugIns;
			foreach (IPlugBI l_PlugIn in m_PlugIns)
			{
				l_PlugIn.Host = this;
				l_PlugIn.Init();
				PWMenuItem[] l_Items = l_PlugIn.MenuItems;
				if (l_Items != null)
				{
					foreach (PWMenuItem l_Item in l_Items)
					{
						TopMenu(l_Item.TopMenu).DropDownItems.Add(l_Item);
					}
				}
			}
		}

		public Form MainForm
		{
			get { return this; }
		}

		public AppInfo GetAppInfo()
		{
			return m_AppInfo;
		}

		private ToolStripMenuItem TopMenu(string a_strName)
		{
			foreach (ToolStripMenuItem l_Menu in m_MenuStrip.Items)
			{
				if (l_Menu.Text == a_strName)
				{
					return l_Menu;
				}
			}
			ToolStripMenuItem l_New = new ToolStripMenuItem(a_strName);
			m_MenuStrip.Items.Add(l_New);
			return l_New;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			foreach (IPlugBI l_PlugIn in m_PlugIns)
			{
				l_PlugIn.Term();
			}
			base.OnFormClosed(e);
		}
	}
}
