using Sync.ATM3.FMP.Model;
using System;

namespace FTM.Shared.Controls.ResearchService
{
    /// <summary>
    /// Service for Find My Past
    /// </summary>
    public interface IFindMyPastSearchService : IDisposable
    {
        #region Methods

        /// <summary>
        /// Get a Hint Response
        /// </summary>
        /// <param name="searchRequestData">request data</param>
        /// <param name="callback">callback method</param>
        void GetMatchPersonResponse(Tuple<string, string> searchRequestData, Action<bool, string> callback);

        /// <summary>
        /// Get a Hints Response
        /// </summary>
        /// <param name="searchRequestData">request data</param>
        /// <param name="callback">callback method</param>
        void GetHintsResponse(string searchRequestData, Action<bool, string> callback);

        /// <summary>
        /// Get a Hint Response
        /// </summary>
        /// <param name="searchRequestData">request data</param>
        /// <param name="callback">callback method</param>
        void GetHintResponse(string searchRequestData, Action<bool, string> callback);

        /// <summary>
        /// Get an Update Hint State Response
        /// </summary>
        /// <param name="searchRequestData">The search request data.</param>
        /// <param name="callback">callback method</param>
        void GetUpdateHintStateResponse(Tuple<string, string> searchRequestData, Action<bool, string> callback);

        /// <summary>
        /// Get a Search Person Response
        /// </summary>
        /// <param name="searchRequestData">request data</param>
        /// <param name="callback">callback method</param>
        void GetSearchPersonReaponse(string searchRequestData, Action<bool, FMPSearchResponse> callback);

        #endregion
    }
}
