namespace Sync.ATM3.JSON
{
    // Requests and responses of the record search service.

    public class API3DocumentsRequest
    {
    }

    public class CategorySearchFormMetadataRequest
    {
    }

    public class CategoryNamesResponse
    {
    }

    public class SearchFormMetadataResponse
    {
    }
}
