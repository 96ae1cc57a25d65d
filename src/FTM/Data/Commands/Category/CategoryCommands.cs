using System;

namespace FTM.Data.Commands.Category
{
    /// <summary>
    /// A category command that learns the category's id after it was created.
    /// </summary>
    public interface ICategoryCommandPostUpdate
    {
        void UpdateCommand(int? categoryId);
    }

    /// <summary>
    /// Brackets one change of the host's category list, keeping what it is given: a count for a
    /// batch, or one category's name, previous name and id. Nothing in this library undoes it.
    /// </summary>
    public abstract class CategoryCommand : ICategoryCommandPostUpdate, IDisposable
    {
        public int Count { get; internal set; } = 1;

        public string Name { get; internal set; }

        public string PrevName { get; internal set; }

        public int? CategoryId { get; internal set; }

        public void UpdateCommand(int? categoryId)
        {
            CategoryId = categoryId;
        }

        public void Dispose()
        {
        }
    }

    public class CommandAddCategory : CategoryCommand
    {
    }

    public class CommandEditCategory : CategoryCommand
    {
    }

    public class CommandRemoveCategory : CategoryCommand
    {
    }
}
