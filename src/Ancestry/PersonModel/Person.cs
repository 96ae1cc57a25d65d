namespace Ancestry.PersonModel
{
    /// <summary>
    /// A person as the research services see it.
    /// </summary>
    public class Person
    {
    }
}
