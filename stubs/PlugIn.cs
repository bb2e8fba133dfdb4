// Stand-in for the host program's plug-in SDK (DalleRex.PlugIn): only the members the plug-in uses.
using System;
using System.Windows.Forms;
using DalleRex.CommonData;

namespace DalleRex.PlugIn
{
	public interface IPlugBI
	{
		string PlugID { get; }
		string Name { get; }
		string Version { get; }
		IHostBI Host { get; set; }
		bool Exec(PlugCmd a_objCmd);
		bool Support(string a_strAction);
		void Init();
		void Term();
		IPlugInForm CreateForm(int iPlugInFormID, object objData);
		PWStatusBarPanel[] StatusBarPanels { get; }
		PWToolBar[] ToolBars { get; }
		PWMenuItem[] MenuItems { get; }
		PWContextMenuItem[] ContextMenuItems(string a_strLoggerName, PWObject objPWObject);
		PWTabPage[] PropertyPages { get; }
		void ApplyProperties(object sender, PlugInPropertiesEventArgs e);
	}

	public interface IHostBI
	{
		Form MainForm { get; }
		AppInfo GetAppInfo();
	}

	/// <summary>
	/// What the host tells a plug-in about itself: its database.
	/// </summary>
	public class AppInfo
	{
		public object Database;
	}

	/// <summary>
	/// A command from one plug-in to another; the answer comes back in ArgOut.
	/// </summary>
	public class PlugCmd
	{
		public string Cmd;
		public object ArgOut;

		public PlugCmd(string a_strCmd)
		{
			Cmd = a_strCmd;
		}
	}

	/// <summary>
	/// A plug-in's menu item, with the name of the host's top menu it goes under.
	/// </summary>
	public class PWMenuItem : ToolStripMenuItem
	{
		public readonly string TopMenu;

		public PWMenuItem(string a_strText, string a_strTopMenu, IPlugBI a_objPlugIn) : base(a_strText)
		{
			TopMenu = a_strTopMenu;
		}
	}

	public interface IPlugInForm
	{
	}

	public class PWStatusBarPanel
	{
	}

	public class PWToolBar
	{
	}

	public class PWContextMenuItem
	{
	}

	public class PWTabPage
	{
	}

	public class PlugInPropertiesEventArgs : EventArgs
	{
	}
}
