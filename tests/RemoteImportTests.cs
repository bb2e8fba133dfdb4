/*
 * Opens an import from a database folder rather than from the device by calling InitForRemote on
 * an Import built for a running plug-in. It then finds the window among the host's MDI children.
 * Ticks go through Fixture.Tick, which invokes the form's private AfterCheck handler. The tests
 * check which sites reach the host's database folder and how ticks spread through the tree and
 * switch the Import button on and off.
 */
using System.IO;
using DalleRex.MobileDevice;
using System.Windows.Forms;
using DalleRex.PlugIn;
using Xunit;

public class RemoteImportTests
{
	private string m_strHostFolder = Fixture.NewFolder();
	private HostForm m_Host;
	private ImportForm m_Form;

	private void OpenRemote()
	{
		MobileDevice l_PlugIn = new MobileDevice();
		m_Host = Fixture.StartHost(l_PlugIn, m_strHostFolder);
		Import l_Import = new Import(l_PlugIn);
		l_Import.CloseImport += delegate { };
		Assert.True(l_Import.InitForRemote(Fixture.MakeDatabase(Fixture.NewFolder())));
		m_Form = Fixture.ImportWindow(m_Host);
	}

	[Fact]
	public void TickedSitesGoIntoTheHostDatabase()
	{
		OpenRemote();
		Assert.Equal("Remote Database", m_Form.TreeView.Nodes[0].Text);
		Fixture.Tick(m_Form, Fixture.Node(m_Form, "North"), true);
		// Ticking North ticks Zone 1, Site A and Site B; unticking Site B then leaves Site A as
		// the only ticked site.
		Fixture.Tick(m_Form, Fixture.Node(m_Form, "Site B"), false);
		// a busy window: the import of one site ends before its progress window could be shown
		m_Form.EnabledChanged += delegate { System.Threading.Thread.Sleep(300); };
		Fixture.Button(m_Form, "buttonImport").PerformClick();

		string l_strSite = Path.Combine(m_strHostFolder, "Site A");
		Assert.Equal("1,2,3", File.ReadAllText(Path.Combine(l_strSite, "Flow.txt")));
		Assert.Equal("events of Site A", File.ReadAllText(Path.Combine(l_strSite, "Events.txt")));
		// The configuration text arrives unchanged, trailing newline included.
		Assert.Equal("LoggerFamily=XiLog.WMR\n", File.ReadAllText(Path.Combine(l_strSite, "Config.txt")));
		// DataBase.Place recreates the missing groups by name and type before the site, and \s*
		// allows for the line breaks and indentation that XmlDocument.Save adds.
		Assert.Matches("<Folder Name=\"North\">\\s*<ConfigurationFolder Name=\"Zone 1\">\\s*<Configuration Name=\"Site A\"",
			File.ReadAllText(Path.Combine(m_strHostFolder, "FileStructure.xml")));
		// Site B was unticked, so no folder was made for it.
		Assert.False(Directory.Exists(Path.Combine(m_strHostFolder, "Site B")));
		Assert.True(m_Form.Visible && m_Form.Enabled);
		m_Host.Dispose();
	}

	[Fact]
	public void TicksFollowTheTreeAndImportNeedsATickedSite()
	{
		OpenRemote();
		Button l_Import = Fixture.Button(m_Form, "buttonImport");
		Assert.False(l_Import.Enabled);

		Fixture.Tick(m_Form, Fixture.Node(m_Form, "North"), true);
		Assert.True(Fixture.Node(m_Form, "Zone 1").Checked && Fixture.Node(m_Form, "Site A").Checked && Fixture.Node(m_Form, "Site B").Checked);
		Assert.False(Fixture.Node(m_Form, "Site C").Checked);
		Assert.True(l_Import.Enabled);

		Fixture.Tick(m_Form, Fixture.Node(m_Form, "Site A"), false);
		// Unticking one site unticks every ancestor above it, while Site B stays ticked, so Import
		// stays enabled.
		Assert.False(Fixture.Node(m_Form, "Zone 1").Checked || Fixture.Node(m_Form, "North").Checked);
		Assert.True(l_Import.Enabled);

		Fixture.Tick(m_Form, Fixture.Node(m_Form, "Site B"), false);
		Assert.False(l_Import.Enabled);

		Fixture.Tick(m_Form, Fixture.Node(m_Form, "Site C"), true);
		Fixture.Button(m_Form, "buttonRefresh").PerformClick();
		Assert.False(l_Import.Enabled);
		// Refresh rebuilds the tree with no ticks, which turns Import off again.
		Assert.False(Fixture.Node(m_Form, "Site C").Checked);
		m_Host.Dispose();
	}
}
