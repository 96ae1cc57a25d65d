using System;

namespace FTM.Shared.Controls.ResearchService
{
    /// <summary>
    /// FamilySearch search service interface
    /// </summary>
    public interface IFamilySearchSearchService : IDisposable
    {
        #region Methods

        /// <summary>
        /// Gets a Search Person Response
        /// </summary>
        /// <param name="searchReqestData">request data</param>
        /// <param name="callback">callback method</param>
        /// <param name="useRelogin">true to log in again when needed</param>
        void GetSearchPersonResponse(string searchReqestData, Action<bool, object> callback, bool useRelogin);

        /// <summary>
        /// Gets a Match Person Response
        /// </summary>
        /// <param name="searchReqestData">request data</param>
        /// <param name="callback">callback method</param>
        void GetMatchPersonResponse(string searchReqestData, Action<bool, object> callback);

        /// <summary>
        /// Gets a Person Response
        /// </summary>
        /// <param name="searchReqestData">request data</param>
        /// <param name="callback">callback method</param>
        /// <param name="useRelogin">true to log in again when needed</param>
        void GetPersonResponse(string searchReqestData, Action<bool, object> callback, bool useRelogin);

        #endregion
    }
}
