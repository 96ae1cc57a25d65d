namespace FTM.Shared
{
	/// <summary>
	/// A media item (picture, document...) of the host's family tree.
	/// </summary>
	public interface IMedia
	{
		string Caption { get; }

		string Filename { get; }
	}
}
