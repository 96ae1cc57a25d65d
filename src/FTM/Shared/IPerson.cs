namespace FTM.Shared
{
	/// <summary>
	/// A person of the host's family tree.
	/// </summary>
	public interface IPerson
	{
	}
}
