namespace FTM.Services.FamilySearch
{
    // Requests, responses and options of the FamilySearch service; other parts of the application fill them.

    public enum PersonView
    {
        Standard,
    }

    public class GetPersonResponse
    {
    }

    public class ExportPersonResponse
    {
    }

    public class FindPersonRequest
    {
    }

    public class FindPersonResponse
    {
    }

    public class CreatePersonRequest
    {
    }

    public class CreatePersonResponse
    {
    }

    public class GetCurrentUserResponse
    {
    }
}
