namespace DalleRex.MobileDevice
{
	/// <summary>
	/// What an update of the progress form does.
	/// </summary>
	public enum UpdateMode
	{
		SetMax,
		Increment,
		Close
	}
}
