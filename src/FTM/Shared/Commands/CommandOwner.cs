namespace FTM.Shared.Commands
{
	/// <summary>
	/// What an edit command works on.
	/// </summary>
	public enum CommandOwner
	{
		Null,
		MediaList,
		Task,
	}
}
