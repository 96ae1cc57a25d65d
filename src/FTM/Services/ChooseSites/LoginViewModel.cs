namespace FTM.Services.ChooseSites
{
    /// <summary>
    /// The credentials a research site asks for.
    /// </summary>
    public class LoginViewModel
    {
    }
}
