namespace FTM.Shared
{
	/// <summary>
	/// A relationship (couple) of the host's family tree.
	/// </summary>
	public interface IRelationship
	{
	}
}
