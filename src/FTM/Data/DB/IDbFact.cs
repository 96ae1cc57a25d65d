namespace FTM.Data.DB
{
    /// <summary>
    /// A fact as the database stores it.
    /// </summary>
    public interface IDbFact
    {
        string Date { get; }

        IDbPlace Place { get; }
    }

    public interface IDbPlace
    {
        string Name { get; }
    }
}
