namespace FTM.Services.Research
{
    /// <summary>
    /// A research hint for a person.
    /// </summary>
    public class Hint
    {
    }
}
