namespace DalleRex.MobileDevice
{
	/// <summary>
	/// Where an import reads its sites from. PDA comes first, because InitForPDA never sets the mode.
	/// </summary>
	internal enum ImportMode
	{
		PDA,
		Remote
	}
}
