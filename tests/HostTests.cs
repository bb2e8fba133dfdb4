using System.Linq;
using DalleRex.MobileDevice;
using Xunit;

public class HostTests
{
	[Fact]
	public void PlugInPutsItsTwoCommandsUnderMobileDevice()
	{
		using (DalleRex.PlugIn.HostForm l_Host = Fixture.StartHost(new MobileDevice(), Fixture.NewFolder()))
		{
			var l_Items = Fixture.MenuItems(l_Host);
			Assert.Equal(new[] { "Import from PDA", "Import remote database" }, l_Items.Select(i => i.Text));
			// With no import window open, both menu items must be enabled.
			Assert.All(l_Items, i => Assert.True(i.Enabled));
		}
	}
}
