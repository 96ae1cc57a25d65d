/*
 * Builds command objects through object initializers. The commands' setters are internal, so code
 * in other assemblies fills commands through these public creators. Each overload sets only the
 * properties it names and leaves the rest at their defaults: Count 1, and the others null or
 * false.
 */
using System.Collections.Generic;
using FTM.Data.Commands.Category;
using FTM.Data.Commands.Media;
using FTM.Data.Commands.Tasks;
using FTM.Shared;

namespace FTM.Data.Commands.CommandCreators
{
    public static class CategoryCommandCreator
    {
        /// <summary>
        /// A command for a batch of changes.
        /// </summary>
        public static T Create<T>(int count) where T : CategoryCommand, new()
        {
            return new T { Count = count };
        }

        /// <summary>
        /// A command for one new category; its id follows through UpdateCommand.
        /// </summary>
        public static T Create<T>(string name) where T : CategoryCommand, new()
        {
            // CategoryId stays null until UpdateCommand is given the new id.
            return new T { Name = name };
        }

        public static T Create<T>(string name, int? categoryId) where T : CategoryCommand, new()
        {
            return new T { Name = name, CategoryId = categoryId };
        }

        public static T Create<T>(string name, string prevName, int? categoryId) where T : CategoryCommand, new()
        {
            return new T { Name = name, PrevName = prevName, CategoryId = categoryId };
        }
    }

    public static class MediaCommandCreator
    {
        public static T Create<T>(IList<IMedia> media, IMediaContainer container, bool saveMedia, bool saveCategories) where T : CommandEditMedia, new()
        {
            // Both flags are stored as given; nothing here checks that either is true.
            return new T { Media = media, Container = container, SaveMedia = saveMedia, SaveCategories = saveCategories };
        }
    }

    public static class TaskCommandCreator
    {
        public static T Create<T>(ITask task) where T : CommandEditTask, new()
        {
            return new T { Task = task };
        }

        /// <summary>
        /// Each task overload sets either Task or Owner, and the other stays null.
        /// </summary>
        public static T Create<T>(IPerson owner) where T : CommandEditTask, new()
        {
            return new T { Owner = owner };
        }
    }
}
