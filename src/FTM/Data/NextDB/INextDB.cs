using FTM.Data.NextDB.Managers;

namespace FTM.Data.NextDB
{
    /// <summary>
    /// The host's database and its managers.
    /// </summary>
    public interface INextDB
    {
        IDbWatermarkManager DbWatermarkManager { get; }
    }
}
