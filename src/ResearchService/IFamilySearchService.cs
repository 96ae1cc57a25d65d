using System;
using System.Threading;
using System.Threading.Tasks;
using Ancestry.PersonModel;
using FTM.Services.ChooseSites;
using FTM.Services.FamilySearch;
using MyFamily.Shared.DataContract;

namespace FTM.Shared.Controls.ResearchService
{
    /// <summary>
    /// FamilySearch Service Interface
    /// </summary>
    public interface IFamilySearchService
    {
        #region Events

        /// <summary>
        /// Raised when the credentials are needed before allowing an operation to continue
        /// </summary>
        event EventHandler<EventArgs<LoginViewModel>> NeedCredentials;
        #endregion

        #region Methods

		/// <summary>
		/// Request a single person
		/// </summary>
		/// <param name="id">FamilySearch id</param>
		/// <param name="cancellationToken"></param>
		/// <param name="view">the person view</param>
		/// <param name="generations">number of generations</param>
		/// <param name="extendedFamily">true to include extended family</param>
		/// <returns>A task returning the person</returns>
		Task<FTM.Services.FamilySearch.GetPersonResponse> GetPersonAsync(string id,
			CancellationToken cancellationToken,
			FTM.Services.FamilySearch.PersonView view = FTM.Services.FamilySearch.PersonView.Standard,
			int generations = 4, bool extendedFamily = false);

		/// <summary>
		/// Exports/downloads a person's pedigree
		/// </summary>
		/// <param name="id">FamilySearch id</param>
		/// <param name="progress">progress interface</param>
		/// <param name="ancestNumGens">depth of ancestors</param>
		/// <param name="descendNumGens">depth of descendants</param>
		/// <param name="ancestDescendNumGens">depth of ancestors and descendants</param>
		/// <param name="cancellationToken"></param>
		/// <returns>A task returning the tree of people</returns>
		Task<(FTM.Services.FamilySearch.ExportPersonResponse, string, bool)> ExportTreeAsync(string id, FTM.Shared.Interfaces.ICustomDoubleProgress progress,
			int ancestNumGens = 0, int descendNumGens = 0, int ancestDescendNumGens = 0, CancellationToken cancellationToken = default(CancellationToken));
		/// <summary>
		/// Find a list of person matches
		/// </summary>
		/// <param name="request">the search request</param>
		/// <param name="cancellationToken"></param>
		/// <returns>A task returning the list of person matches</returns>
		Task<FindPersonResponse> FindPersonMatchesAsync(FindPersonRequest request, CancellationToken cancellationToken);

		/// <summary>
		/// Create a person/name in FamilySearch
		/// </summary>
		/// <param name="request">the create person request</param>
		/// <param name="cancellationToken"></param>
		/// <returns>A task returning the create person response</returns>
		Task<CreatePersonResponse> CreatePersonAsync(CreatePersonRequest request, CancellationToken cancellationToken);
		
        /// <summary>
        /// Get the current user asynchronously
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>A task returning the current user response</returns>
        Task<GetCurrentUserResponse> GetCurrentUserAsync(CancellationToken cancellationToken);
		
        /// <summary>
        /// Login asynchronously
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>A task</returns>
        Task<bool> LoginAsync(CancellationToken cancellationToken);
		
        /// <summary>
        /// Login
        /// </summary>
        bool Login();

        /// <summary>
        /// Logout
        /// </summary>
        void Logout();

        /// <summary>
        /// Gets a value indicating whether user has ordinance access
        /// </summary>
        bool? UserHasOrdinanceAccess { get; }
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether login is successful
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        /// Gets a value indicating whether the authentication failed
        /// </summary>
        bool AuthenticationFailed { get; }

        /// <returns>whether or not the data in the person is sufficient for a search in FS</returns>
        bool IsSufficientDataForSearch(Person person, Container container);

        /// <returns>whether or not the data in the person is sufficient for "AddNew" in FS</returns>
        bool IsSufficientDataForAdd(Person person);
        
        /// <summary>
        /// Gets the user name
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Gets FS Person record's name
        /// </summary>
        Task<string> GetFSPersonName(string fsId);

        #endregion
    }
}
