using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalleRex.MobileDevice;
using DalleRex.PlugIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Helpers shared by the tests: a database folder, the plug-in in the host stand-in, and the user's
/// ticks and messages.
/// </summary>
static class Fixture
{
	public static string NewFolder()
	{
		string l_strFolder = Path.Combine(Path.GetTempPath(), "MobileDeviceTests", Guid.NewGuid().ToString());
		Directory.CreateDirectory(l_strFolder);
		return l_strFolder;
	}

	/// <summary>
	/// Two groups, a subgroup and three sites; Site A is of family XiLog.WMR and has a logging function.
	/// </summary>
	public static string MakeDatabase(string a_strFolder)
	{
		Directory.CreateDirectory(a_strFolder);
		File.WriteAllText(Path.Combine(a_strFolder, "FileStructure.xml"),
			"<FileStructure><Folder Name=\"North\"><ConfigurationFolder Name=\"Zone 1\">" +
			"<Configuration Name=\"Site A\"><LoggingFunction Name=\"Flow\"/></Configuration>" +
			"<Configuration Name=\"Site B\"/></ConfigurationFolder></Folder>" +
			"<Folder Name=\"South\"><Configuration Name=\"Site C\"/></Folder></FileStructure>");
		foreach (string l_strSite in new[] { "Site A", "Site B", "Site C" })
		{
			string l_strSiteFolder = Path.Combine(a_strFolder, l_strSite);
			Directory.CreateDirectory(l_strSiteFolder);
			File.WriteAllText(Path.Combine(l_strSiteFolder, "Config.txt"),
				"LoggerFamily=" + (l_strSite == "Site A" ? "XiLog.WMR" : "Other") + "\n");
			File.WriteAllText(Path.Combine(l_strSiteFolder, "Events.txt"), "events of " + l_strSite);
		}
		File.WriteAllText(Path.Combine(a_strFolder, "Site A", "Flow.txt"), "1,2,3");
		return a_strFolder;
	}

	/// <summary>
	/// A device folder whose registry gives that Location, with the database in
	/// "\My Documents\DalleRex\DataBase"; RAPI_DEVICE names it.
	/// </summary>
	public static string MakeDevice(string a_strLocation)
	{
		string l_strDevice = NewFolder();
		string l_strKey = Path.Combine(l_strDevice, "Registry/HKEY_LOCAL_MACHINE/SOFTWARE/Valmebex/DalleRex/Database");
		Directory.CreateDirectory(l_strKey);
		File.WriteAllText(Path.Combine(l_strKey, "Location"), a_strLocation);
		MakeDatabase(Path.Combine(l_strDevice, "My Documents/DalleRex/DataBase"));
		Environment.SetEnvironmentVariable("RAPI_DEVICE", l_strDevice);
		return l_strDevice;
	}

	public static HostForm StartHost(IPlugBI a_PlugIn, string a_strHostFolder)
	{
		HostForm l_Host = new HostForm(a_strHostFolder, a_PlugIn);
		l_Host.Show();
		return l_Host;
	}

	public static ToolStripItem[] MenuItems(HostForm a_Host)
	{
		ToolStripMenuItem l_Top = a_Host.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(m => m.Text == "Mobile Device");
		return l_Top.DropDownItems.Cast<ToolStripItem>().ToArray();
	}

	public static ImportForm ImportWindow(HostForm a_Host)
	{
		return a_Host.MdiChildren.OfType<ImportForm>().SingleOrDefault();
	}

	public static Button Button(ImportForm a_Form, string a_strName)
	{
		return (Button)a_Form.Controls[a_strName];
	}

	/// <summary>
	/// Ticks or unticks a node as the user's click does.
	/// </summary>
	public static void Tick(ImportForm a_Form, TreeNode a_Node, bool a_bChecked)
	{
		a_Node.Checked = a_bChecked;
		typeof(ImportForm).GetMethod("m_TreeView_AfterCheck", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(a_Form, new object[] { a_Form.TreeView, new TreeViewEventArgs(a_Node, TreeViewAction.ByMouse) });
	}

	public static TreeNode Node(ImportForm a_Form, string a_strName)
	{
		return Nodes(a_Form.TreeView.Nodes).Single(n => n.Text == a_strName);
	}

	private static System.Collections.Generic.IEnumerable<TreeNode> Nodes(TreeNodeCollection a_Nodes)
	{
		foreach (TreeNode l_Node in a_Nodes)
		{
			yield return l_Node;
			foreach (TreeNode l_Child in Nodes(l_Node.Nodes))
			{
				yield return l_Child;
			}
		}
	}

	/// <summary>
	/// Pumps messages until the condition holds or a few seconds have passed.
	/// </summary>
	public static bool WaitFor(Func<bool> a_Condition)
	{
		for (int i = 0; i < 100 && !a_Condition(); i++)
		{
			Application.DoEvents();
			Thread.Sleep(50);
		}
		return a_Condition();
	}

	/// <summary>
	/// Whether a message box with that caption is open, on whichever thread it was shown; closes it.
	/// </summary>
	public static bool MessageShown(string a_strCaption)
	{
		Func<Form> l_Find = () => Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.Text == a_strCaption);
		bool l_bShown = WaitFor(() => l_Find() != null);
		if (l_bShown)
		{
			Form l_Box = l_Find();
			l_Box.BeginInvoke((MethodInvoker)l_Box.Close);
		}
		return l_bShown;
	}
}
