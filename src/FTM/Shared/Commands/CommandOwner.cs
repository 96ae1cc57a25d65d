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
        User,
    }

    /// <summary>
    /// What an edit command does.
    /// </summary>
    public enum CommandOperationType
    {
        Edit,
    }
}
