namespace FTM.Shared.Services
{
    /// <summary>
    /// The research providers that hints come from.
    /// </summary>
    public enum HintProvider
    {
        Ancestry,
        FamilySearch,
        FindMyPast,
    }
}
