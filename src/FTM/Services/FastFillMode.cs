namespace FTM.Services
{
    /// <summary>
    /// When a fast-fill text box starts offering completions.
    /// </summary>
    public enum FastFillMode
    {
        /// <summary>
        /// Once a word after a space is being typed; the completion fills that word.
        /// </summary>
        AfterSpace,

        /// <summary>
        /// Once more letters than the box's letter minimum are typed.
        /// </summary>
        NumberOfLetters,
    }
}
