/*
 * Drives Import from PDA through the host's menu against a device folder named by RAPI_DEVICE.
 * xUnit builds a new class instance for each test, so each test gets a fresh host and database
 * folder from the field initializer and disposes that host itself. The tests check the import
 * window's tree, the temporary copies, the menu items being disabled while the window is open, and
 * the messages shown on failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalleRex.MobileDevice;
using DalleRex.PlugIn;
using Xunit;

public class PdaImportTests
{
	private HostForm m_Host = Fixture.StartHost(new MobileDevice(), Fixture.NewFolder());

	[Fact]
	public void ImportFromPDAShowsTheDevicesTreeUntilClosed()
	{
		// The registry Location ends in a NUL character, and the tree asserted below shows the
		// database is still found; the combined path is the device's local database folder, which
		// is rewritten further down.
		string l_strDataBase = Path.Combine(Fixture.MakeDevice("\\My Documents\\DalleRex\\DataBase\0"), "My Documents/DalleRex/DataBase");
		string l_strTemp = Path.Combine(Application.CommonAppDataPath, "TempFiles");
		ToolStripItem[] l_Items = Fixture.MenuItems(m_Host);
		l_Items[0].PerformClick();

		ImportForm l_Form = Fixture.ImportWindow(m_Host);
		Assert.True(l_Form.Visible);
		Assert.Equal("Mobile Device", l_Form.TreeView.Nodes[0].Text);
		Assert.Equal(new[] { "Site A", "Site B" }, Fixture.Node(l_Form, "Zone 1").Nodes.Cast<TreeNode>().Select(n => n.Text));
		// Site A's Flow.txt holds "1,2,3" in MakeDatabase, so this shows the device's files were
		// copied into TempFiles for each site.
		Assert.Equal("1,2,3", File.ReadAllText(Path.Combine(l_strTemp, "Site A", "Flow.txt")));
		Assert.All(l_Items, i => Assert.False(i.Enabled));

		// a site added on the device meanwhile comes with Refresh
		File.WriteAllText(Path.Combine(l_strDataBase, "FileStructure.xml"), "<FileStructure><Configuration Name=\"Site D\"/></FileStructure>");
		Fixture.Button(l_Form, "buttonRefresh").PerformClick();
		Assert.True(l_Form.Visible);
		Assert.Equal("Site D", l_Form.TreeView.Nodes[0].Nodes[0].Text);

		l_Form.Close();
		// Closing the window removes the whole TempFiles folder and turns both menu items back on.
		Assert.False(Directory.Exists(l_strTemp));
		Assert.All(l_Items, i => Assert.True(i.Enabled));
		m_Host.Dispose();
	}

	[Fact]
	public void UnpluggingHidesTheImportWindowWithAWarning()
	{
		string l_strDevice = Fixture.MakeDevice("\\My Documents");
		Fixture.MenuItems(m_Host)[0].PerformClick();
		ImportForm l_Form = Fixture.ImportWindow(m_Host);
		Assert.True(l_Form.Visible);

		Directory.Delete(l_strDevice, true);
		// The RAPI stub's 500 ms timer only ticks while messages are pumped, and WaitFor pumps
		// them for up to about five seconds, in 100 steps of 50 ms.
		Assert.True(Fixture.WaitFor(() => !l_Form.Visible));
		Assert.True(Fixture.MessageShown("Warning"));
		m_Host.Dispose();
	}

	[Theory]
	[InlineData(false, "Warning")]          // no device: connection failed
	[InlineData(true, "Database error")]    // no registry value: no database found
	public void FailuresLeaveTheMenusOnWithAMessage(bool a_bDevice, string a_strCaption)
	{
		// With a missing folder, Connect returns without connecting. With an empty folder the
		// device connects, but it has no Registry folder, so OpenSubKey finds no key.
		Environment.SetEnvironmentVariable("RAPI_DEVICE", a_bDevice ? Fixture.NewFolder() : "/nonexistent/device");
		ToolStripItem[] l_Items = Fixture.MenuItems(m_Host);
		l_Items[0].PerformClick();

		Assert.True(Fixture.MessageShown(a_strCaption));
		Assert.Null(Fixture.ImportWindow(m_Host));
		Assert.All(l_Items, i => Assert.True(i.Enabled));
		m_Host.Dispose();
	}
}
