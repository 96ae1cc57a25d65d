/*
 * Declares three empty abstract base classes: SearchProvider, SearchTemplate and SearchCriteria.
 */
namespace FTM.Shared.Controls.ResearchService
{
    public abstract class SearchProvider
    {
    }

    public abstract class SearchTemplate
    {
    }

    public abstract class SearchCriteria
    {
    }
}
