using MyFamily.Shared;

namespace FTM.Data.NextDB.Managers
{
    /// <summary>
    /// The host's stored watermarks.
    /// </summary>
    public interface IDbWatermarkManager
    {
        string DefaultWatermarkName { get; }

        INextDB NextDB { get; }

        /// <summary>
        /// The options of the named watermark; null names the current one.
        /// </summary>
        WatermarkOptions GetWatermarkOptionsByName(string name);

        void SaveWatermark(string name, WatermarkOptions options);
    }
}
