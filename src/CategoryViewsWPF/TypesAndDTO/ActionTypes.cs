namespace FTM.Shared.Controls.CategoryViewsWPF.TypesAndDTO
{
    /// <summary>
    /// The kinds of change the categorize dialog makes.
    /// </summary>
    public enum ActionTypes
    {
        Add,
        Delete,
        Rename,
        ChangedState,
    }
}
