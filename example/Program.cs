// The host's part: runs the Mobile Device plug-in in the host stand-in, on the host database folder
// given on the command line.
using System;
using System.Windows.Forms;
using DalleRex.PlugIn;

static class Program
{
	[STAThread]
	static void Main(string[] a_Args)
	{
		Application.EnableVisualStyles();
		Application.Run(new HostForm(a_Args.Length > 0 ? a_Args[0] : "HostDatabase",
			new DalleRex.MobileDevice.MobileDevice()));
	}
}
