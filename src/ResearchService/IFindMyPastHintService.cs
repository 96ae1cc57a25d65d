using MyFamily.Shared.Interfaces;
using System;

namespace FTM.Shared.Controls.ResearchService
{
    /// <summary>
    /// Interface for Find My Past Hint Service
    /// </summary>
    public interface IFindMyPastHintService : IDisposable
    {
        #region Methods

        /// <summary>
        /// Determines if there are any hints for this person
        /// </summary>
        /// <param name="person">The person.</param>
        /// <returns><c>true</c> if there were hints; <c>false</c> if there were none; <c>null</c> if it could not be determined (no FMP Person ID)</returns>
        bool? HasHints(IPerson person);

        /// <summary>
        /// Gets a hint
        /// </summary>
        /// <param name="person">The person.</param>
        /// <param name="includeTrees">if set to <c>true</c> [include trees].</param>
        /// <param name="callback">The callback.</param>
        void GetHint(IPerson person, bool includeTrees, Action<bool, FTM.Services.Research.Hint> callback);

        #endregion
    }
}
