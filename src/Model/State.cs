namespace VALMEBEX.Client.Model
{
	/// <summary>
	/// Whether an item is to be kept or removed when its storage applies changes.
	/// </summary>
	public enum State
	{
		Unchanged,
		Deleted
	}
}
