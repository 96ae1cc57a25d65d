/*
 * Builds note commands carrying their note item and data service, which other assemblies cannot
 * set because the setters are internal.
 */
using FTM.Data.Commands.Notes;
using FTM.UI.Common;
using MyFamily.Shared.Interfaces;

namespace FTM.Data.Commands.CommandCreators
{
    public static class NoteCommandCreator
    {
        public static T Create<T>(NoteItem noteItem, IDataService dataService) where T : NoteCommand, new()
        {
            return new T { NoteItem = noteItem, DataService = dataService };
        }

        /// <summary>
        /// Creates a privacy command that sets the note private or public.
        /// </summary>
        public static T Create<T>(NoteItem noteItem, IDataService dataService, bool isPrivate) where T : CommandSetNotePrivacy, new()
        {
            // The constraint admits only CommandSetNotePrivacy and its subclasses, the only note
            // command with an IsPrivate property.
            return new T { NoteItem = noteItem, DataService = dataService, IsPrivate = isPrivate };
        }
    }
}
