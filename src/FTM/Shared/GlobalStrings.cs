/*
 * Serves named strings from the assembly's embedded resources through one ResourceManager created
 * on first use. Each property looks up the string whose key is its own name, in the culture held
 * by Culture, every time it is read. Nothing is cached here, so a change to Culture applies to the
 * next read.
 */
using System.Globalization;
using System.Resources;

namespace FTM.Shared
{
    /// <summary>
    /// The application's shared English strings, read from GlobalStrings.resx.
    /// </summary>
    public static class GlobalStrings
    {
        /// <summary>
        /// Stays null until the getter first runs; after that, every read shares the same manager
        /// and its resource cache.
        /// </summary>
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    // The base name must match the embedded resource's name, which is the
                    // namespace plus the file name. A mismatch shows only when a string is first
                    // read, as a MissingManifestResourceException.
                    resourceManager = new ResourceManager("FTM.Shared.GlobalStrings", typeof(GlobalStrings).Assembly);
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// When this is null, ResourceManager uses the current UI culture, and a culture without
        /// its own resources falls back to the neutral ones.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// nameof ties each key to its property name, so renaming a property also renames the key
        /// it looks up. If a key is missing from the resources, GetString returns null.
        /// </summary>
        public static string Cancel => ResourceManager.GetString(nameof(Cancel), Culture);

        public static string ElapsedTime => ResourceManager.GetString(nameof(ElapsedTime), Culture);

        public static string ProgressBarElapsedTime => ResourceManager.GetString(nameof(ProgressBarElapsedTime), Culture);

        public static string ProgressBarEstimatedTime => ResourceManager.GetString(nameof(ProgressBarEstimatedTime), Culture);

        public static string AddPersonGeneralNoteDirections => ResourceManager.GetString(nameof(AddPersonGeneralNoteDirections), Culture);

        public static string AddPersonResearchNoteDirections => ResourceManager.GetString(nameof(AddPersonResearchNoteDirections), Culture);

        public static string AddRelationshipNoteDirections => ResourceManager.GetString(nameof(AddRelationshipNoteDirections), Culture);

        public static string EmptyNoteLabel => ResourceManager.GetString(nameof(EmptyNoteLabel), Culture);

        public static string NoteArtifactGeneralNoteLabel => ResourceManager.GetString(nameof(NoteArtifactGeneralNoteLabel), Culture);

        public static string NoteExceedsLimitTitle => ResourceManager.GetString(nameof(NoteExceedsLimitTitle), Culture);

        public static string NoteExceedsLimitWarning => ResourceManager.GetString(nameof(NoteExceedsLimitWarning), Culture);

        public static string NoteIsEmptyToolTip => ResourceManager.GetString(nameof(NoteIsEmptyToolTip), Culture);

        public static string NotePersonGeneralNoteLabel => ResourceManager.GetString(nameof(NotePersonGeneralNoteLabel), Culture);

        public static string NotePrintCitationLabel => ResourceManager.GetString(nameof(NotePrintCitationLabel), Culture);

        /// <summary>
        /// The Format strings are returned exactly as stored, and any placeholders are filled by
        /// the caller.
        /// </summary>
        public static string NotePrintFactFormat => ResourceManager.GetString(nameof(NotePrintFactFormat), Culture);

        public static string NotePrintMediaLabel => ResourceManager.GetString(nameof(NotePrintMediaLabel), Culture);

        public static string NotePrintPersonGeneralFormat => ResourceManager.GetString(nameof(NotePrintPersonGeneralFormat), Culture);

        public static string NotePrintPersonResearchFormat => ResourceManager.GetString(nameof(NotePrintPersonResearchFormat), Culture);

        public static string NotePrintPlaceFormat => ResourceManager.GetString(nameof(NotePrintPlaceFormat), Culture);

        public static string NotePrintRelationshipFormat => ResourceManager.GetString(nameof(NotePrintRelationshipFormat), Culture);

        public static string NoteRelationshipNoteLabel => ResourceManager.GetString(nameof(NoteRelationshipNoteLabel), Culture);

        public static string NoteResearchNoteLabel => ResourceManager.GetString(nameof(NoteResearchNoteLabel), Culture);

        public static string PasteKeepFormatting => ResourceManager.GetString(nameof(PasteKeepFormatting), Culture);

        public static string PasteTitle => ResourceManager.GetString(nameof(PasteTitle), Culture);

        public static string SpellCheckDictionaryName => ResourceManager.GetString(nameof(SpellCheckDictionaryName), Culture);

        public static string Used => ResourceManager.GetString(nameof(Used), Culture);

        public static string Close => ResourceManager.GetString(nameof(Close), Culture);

        public static string SymbolsTitle => ResourceManager.GetString(nameof(SymbolsTitle), Culture);

        public static string AreYouSureYouWantToDeleteTheCategory => ResourceManager.GetString(nameof(AreYouSureYouWantToDeleteTheCategory), Culture);

        public static string CategorizeMediaTitle => ResourceManager.GetString(nameof(CategorizeMediaTitle), Culture);

        public static string CategoryLocationCaption => ResourceManager.GetString(nameof(CategoryLocationCaption), Culture);

        /// <summary>
        /// Every access does a fresh lookup, so a caller that needs a string many times can read it
        /// once and keep it.
        /// </summary>
        public static string NewWatermark => ResourceManager.GetString(nameof(NewWatermark), Culture);

        public static string Citations => ResourceManager.GetString(nameof(Citations), Culture);
    }
}
