/*
 * Declares a callback-based Ancestry research API that can be disposed. Every method passes its
 * result to a callback whose first argument is a bool flag. The second argument is either a plain
 * string or a typed response.
 */
using System;
using System.Collections.Generic;
using Sync.ATM3.JSON;
using Sync.ATM3.Model;
using MyFamily.Shared.Data;

namespace FTM.Shared.Controls.ResearchService
{
    public interface IAncestrySearchService : IDisposable
    {
        #region Methods

        void GetSearchRecord(API3DocumentsRequest request, Action<bool, string> callback);

        void GetSearchRecords(IList<string> gidList, Action<bool, string> callback);

        void GetAllCategories(Action<bool, CategoryNamesResponse> callback);

        void GetSearchFormMetadataResponse(CategorySearchFormMetadataRequest request, Action<bool, SearchFormMetadataResponse> callback);

        /// <summary>
        /// The callback receives four values in one tuple: two strings around a person response and
        /// a record.
        /// </summary>
        void FetchRecord(string moniker, Action<bool, Tuple<string, GetPersonResponse, Record, string>> callback);

        void GetHitCountResponse(string queryTerms, Action<bool, string> callback);

        void GetCollectionProvider(string query, Action<bool, string> callback);

        #endregion
    }
}
