using System;
using System.Threading.Tasks;
using Sync.ATM3.Model;

namespace FTM.Shared.Controls.ResearchService
{
    /// <summary>
    /// ISearchService
    /// </summary>
    public interface ISearchService : IDisposable
    {
        #region Methods 

        /// <summary>
        /// Get Providers
        /// </summary>
        /// <param name="callback">The callback method</param>
        void GetProviders(Action<bool, SearchProvider[]> callback);

        /// <summary>
        /// Removes the Providers
        /// </summary>
        void RemoveProviders();

        /// <summary>
        /// Get's the Providers
        /// </summary>
        /// <returns>The Providers</returns>
        Task<Tuple<bool, SearchProvider[]>> GetProvidersAsync();


        /// <summary>
        /// Gets the Provider using the Provider Id
        /// </summary>
        /// <param name="providerId">The Provider Id</param>
        /// <returns>Provider</returns>
        SearchProvider GetProvider(int providerId);


        /// <summary>
        /// Get Template
        /// </summary>
        /// <param name="providerId">provider id</param>
        /// <param name="criteria">search criteria</param>
        /// <param name="callback">The callback method</param>
        void GetTemplate(int providerId, SearchCriteria criteria, Action<bool, SearchTemplate> callback);

        /// <summary>
        /// Gets Query Terms Response
        /// </summary>
        /// <param name="jsonQueryTerms">Json string</param>
        /// <param name="callback">callback method</param>
        void GetQueryTermsResponse(string jsonQueryTerms, Action<bool, string> callback);

        /// <summary>
        /// Gets the category info response.
        /// </summary>
        /// <param name="jsonRequest">Json string</param>
        /// <param name="callback">callback method</param>
        void GetCategoryInfoResponse(string jsonRequest, Action<bool, object> callback);


        /// <summary>
        /// Fetch Image 
        /// </summary>
        /// <param name="imageId">image id</param>
        /// <param name="collectionId">collection id</param>
        /// <param name="callback">The callback method</param>
        void FetchImage(string imageId, string collectionId, Action<bool, Uri> callback);

        /// <summary>
        /// Downloads the image thumbnail.
        /// </summary>
        /// <param name="imageId">The identifier.</param>
        /// <param name="collectionId">The collection identifier.</param>
        /// <param name="callback">The callback.</param>
        void FetchImageThumbnail(string imageId, string collectionId, Action<bool, Uri> callback);


        /// <summary>
        /// Gets the deny urls.
        /// </summary>
        /// <param name="callback">The callback.</param>
        void GetDenyUrls(Action<bool, string[]> callback);
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets the FamilySearch service.
        /// </summary>
        /// <value>
        /// The FamilySearch service.
        /// </value>
        IFamilySearchSearchService FamilySearchService { get; }

        /// <summary>
        /// Gets the Ancestry service.
        /// </summary>
        /// <value>
        /// The Ancestry service.
        /// </value>
        IAncestrySearchService AncestrySearchService { get; }


        /// <summary>
        /// Gets the Find My Past search service.
        /// </summary>
        /// <value>
        /// The Find My Past search service.
        /// </value>
        IFindMyPastSearchService FindMyPastSearchService { get; }

        #endregion
    }
}
