/*
 * Runs the plug-in's command strings through the Exec helper, which checks the boolean Exec
 * returns and gives back the first element of ArgOut, or null when ArgOut is null. The test checks
 * that the same RAPI object comes back each time, that the database location is known only after
 * an import from the device, and that unknown commands are refused. It also checks that the menu
 * can be hidden and which form IDs CreateForm accepts.
 */
using System.Collections;
using DalleRex.MobileDevice;
using DalleRex.PlugIn;
using OpenNETCF.Desktop.Communication;
using Xunit;

public class ExecTests
{
	private static object Exec(IPlugBI a_PlugIn, string a_strCmd, bool a_bExpected)
	{
		PlugCmd l_Cmd = new PlugCmd(a_strCmd);
		Assert.Equal(a_bExpected, a_PlugIn.Exec(l_Cmd));
		// ArgOut is cast to ArrayList, so any other non-null answer makes the test throw here
		// rather than fail an assertion.
		return l_Cmd.ArgOut == null ? null : ((ArrayList)l_Cmd.ArgOut)[0];
	}

	[Fact]
	public void OtherPlugInsGetTheRapiTheLocationAFormAndHideTheMenu()
	{
		IPlugBI l_PlugIn = new MobileDevice();
		HostForm l_Host = Fixture.StartHost(l_PlugIn, Fixture.NewFolder());

		object l_Rapi = Exec(l_PlugIn, "getrapiobject", true);
		Assert.IsType<RAPI>(l_Rapi);
		Assert.Same(l_Rapi, Exec(l_PlugIn, "getrapiobject", true));

		Assert.Null(Exec(l_PlugIn, "getpdadatabaselocation", true));
		Fixture.MakeDevice("\\My Documents");
		Fixture.MenuItems(l_Host)[0].PerformClick();
		// MakeDevice wrote "\My Documents" as the registry Location, so the expected answer is
		// that value with "\DalleRex\DataBase" appended.
		Assert.Equal("\\My Documents\\DalleRex\\DataBase", Exec(l_PlugIn, "getpdadatabaselocation", true));
		Fixture.ImportWindow(l_Host).Close();

		Assert.Null(Exec(l_PlugIn, "unknown", false));
		Assert.NotNull(l_PlugIn.MenuItems);
		Exec(l_PlugIn, "hidemobiledevicemenu", true);
		Assert.Null(l_PlugIn.MenuItems);

		Assert.IsType<ImportForm>(l_PlugIn.CreateForm(0, null));
		Assert.Null(l_PlugIn.CreateForm(1, null));
		l_Host.Dispose();
	}
}
