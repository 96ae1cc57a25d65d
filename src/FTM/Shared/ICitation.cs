namespace FTM.Shared
{
	/// <summary>
	/// A source citation of the host's family tree.
	/// </summary>
	public interface ICitation
	{
	}
}
