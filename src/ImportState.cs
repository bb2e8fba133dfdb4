namespace DalleRex.MobileDevice
{
	/// <summary>
	/// Whether the copy's progress form is up.
	/// </summary>
	internal enum ImportState
	{
		Hidden,
		Progress
	}
}
