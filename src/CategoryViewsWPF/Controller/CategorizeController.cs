/*
 * Builds a categorization model for the media or the task currently selected in the work item,
 * then turns the changes recorded in that model into category and edit commands. Run reads the
 * full category list from the data service and marks which categories each selected item already
 * has. It then creates the CategorizeModel, so it must run before ApplyToDatabase,
 * GetApplyToDatabaseActions, NotifyMediaChanged or AllSelectedCategories, which all read Model.
 * Changes are grouped by action type, and each group is applied inside a command scope while
 * AllCategories and the lists held in ItemCategories are updated in place.
 */
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.Data.Commands.Tasks;
using FTM.Shared.Commands;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Shared.Controls.CategoryViewsWPF.Models;
using FTM.Shared.Controls.CategoryViewsWPF.TypesAndDTO;
using CategoryCommands = FTM.Data.Commands.Category;

namespace FTM.Shared.Controls.CategoryViewsWPF.Controller
{
    /// <summary>
    /// CategoryType and SelectedCategories are filled from work item state, and DataService is
    /// injected as a service dependency.
    /// </summary>
    public class CategorizeController : WorkItemController
    {
        public CategorizeModel Model { get; private set; }

        public string Title { get; private set; }

        [EventPublication("MediaChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs<Tuple<MediaEventArgs, bool>>> MediaChanged;

        [ServiceDependency]
        public IDataService DataService { get; set; }

        [State("CategoryType")]
        public CategoryType CategoryType { get; set; }

        [State("SelectedCategories")]
        public IList<string> SelectedCategories { get; set; }

        /// <summary>
        /// The category names returned by the data service for CategoryType; add, rename and delete
        /// edit this list directly.
        /// </summary>
        private IList<string> AllCategories { get; set; }

        private IList<IMedia> SelectedMedia { get; set; }

        private IList<ITask> SelectedTasks { get; set; }

        /// <summary>
        /// Maps each selected item's ID to the list returned by its Categories property;
        /// ChangeState adds and removes names in these lists.
        /// </summary>
        private IDictionary<int, IList<string>> ItemCategories { get; set; }

        /// <summary>
        /// Task when SelectedTasks is set, otherwise MediaList when SelectedMedia is set, otherwise
        /// Null; add, rename and delete use it to choose between Media and Location when looking up
        /// a category ID.
        /// </summary>
        private CommandOwner Owner => SelectedTasks is null ? SelectedMedia is null ? CommandOwner.Null : CommandOwner.MediaList : CommandOwner.Task;
        /// <summary>
        /// Delegates to Model, so it is only usable after Run.
        /// </summary>
        protected IList<string> AllSelectedCategories => Model.GetSelectedCategories();

        public override void Run()
        {
            base.Run();

            var tmpNodes = new List<Node>();
            // Indexes follow the order of the returned list, so ["A","B"] becomes
            // (0,"A",unchecked) and (1,"B",unchecked); if DataService is null, both lists stay
            // null.
            var ind = 0;
            AllCategories = DataService?.GetCategories(CategoryType);
            var tmpCategories = AllCategories?.Select(x => new Category(ind++, x, false)).ToList();

            if (CategoryType == CategoryType.Media)
            {
                Title = GlobalStrings.CategorizeMediaTitle;
                SelectedMedia = WorkItem.State["SelectedMedia"] as IList<IMedia>;
                // Falls back to the root work item's state when this work item holds no media
                // list.
                SelectedMedia ??= WorkItem.RootWorkItem.State["SelectedMedia"] as IList<IMedia>;

                if (SelectedMedia is not null)
                {
                    foreach (var med in SelectedMedia)
                        tmpNodes.Add(new Node(med.ID, med.Caption, GetCategories(med.Categories, tmpCategories)));

                    // ToDictionary throws if two selected media share an ID.
                    ItemCategories = SelectedMedia.ToDictionary(x => x.ID, y => y.Categories);
                }
            }
            else
            {
                Title = GlobalStrings.CategoryLocationCaption;
                SelectedTasks = WorkItem.State["SelectedTasks"] as IList<ITask>;
                var selCategory = WorkItem.State["SelectedCategories"] as List<string>;
                var selTask = SelectedTasks?.FirstOrDefault();

                if (selTask is not null)
                {
                    // Only the first task gets a node, but ItemCategories covers every selected
                    // task.
                    tmpNodes.Add(new Node(selTask.ID, selTask.Text, GetCategories(selTask.Categories, tmpCategories)));
                    ItemCategories = SelectedTasks.ToDictionary(x => x.ID, y => y.Categories);
                }
                else
                {
                    // With no task, one node with ID 0 shows the preselected categories checked,
                    // or every category unchecked when nothing is preselected.
                    var cats = selCategory?.Count > 0 ? GetCategories(selCategory, tmpCategories) : tmpCategories;
                    tmpNodes.Add(new Node(0, string.Empty, cats));
                }
            }

            Model = new CategorizeModel(tmpNodes, tmpCategories, CategoryType);
        }

        protected void ApplyToDatabase()
        {
            // GroupBy yields groups in the order their first change appears, so the handlers run
            // in that order, not in the order of the switch cases; action types not listed in the
            // switch are ignored.
            foreach (var group in Model.ChangedCategories.GroupBy(x => x.Type))
            {
                switch (group.Key)
                {
                    case ActionTypes.Add:
                        AddCategory(group);
                        break;

                    case ActionTypes.Delete:
                        DeleteCategory(group);
                        break;

                    case ActionTypes.Rename:
                        RenameCategory(group);
                        break;

                    case ActionTypes.ChangedState:
                        ChangeState(group);
                        break;
                }
            }
        }

        /// <summary>
        /// Same grouping as ApplyToDatabase, but each group is captured in a closure, so nothing
        /// runs until the caller invokes the returned actions.
        /// </summary>
        protected IList<(ActionTypes Type, Action DbAction)> GetApplyToDatabaseActions()
        {
            var retVal = new List<(ActionTypes Type, Action DbAction)>();

            foreach (var groupItem in Model.ChangedCategories.GroupBy(x => x.Type))
            {
                switch (groupItem.Key)
                {
                    case ActionTypes.Add:
                        retVal.Add((ActionTypes.Add, () => AddCategory(groupItem)));
                        break;

                    case ActionTypes.Delete:
                        retVal.Add((ActionTypes.Delete, () => DeleteCategory(groupItem)));
                        break;

                    case ActionTypes.Rename:
                        retVal.Add((ActionTypes.Rename, () => RenameCategory(groupItem)));
                        break;

                    case ActionTypes.ChangedState:
                        retVal.Add((ActionTypes.ChangedState, () => ChangeState(groupItem)));
                        break;
                }
            }

            return retVal;
        }

        protected void NotifyMediaChanged()
        {
            // Without subscribers, no changed-media list is built.
            if (MediaChanged != null)
            {
                var changedMedia = Model.ChangedCategories.Select(x => x.MediaID).Distinct().ToList();
                // Narrows SelectedMedia to the items whose ID appears in any change; the bool sent
                // alongside is always false.
                var ea = new MediaEventArgs(SelectedMedia.Where(x => changedMedia.Contains(x.ID)).ToList());
                MediaChanged(this, new EventArgs<Tuple<MediaEventArgs, bool>>(Tuple.Create(ea, false)));
            }
        }

        /// <summary>
        /// For each name the item has, takes the first category with an equal name and copies it as
        /// checked with the same index; for example, ["B"] against [(0,A),(1,B)] gives
        /// [(1,B,checked)]. A name with no match yields a null entry, and a null list yields null.
        /// </summary>
        private IList<Category> GetCategories(IList<string> categorized, IList<Category> checkCategories) => categorized?.Select(x => checkCategories.Where(y => y.Name.Equals(x)).Select(z => new Category(z.Index, z.Name, true)).FirstOrDefault()).ToList();

        private void AddCategory(IEnumerable<Actions> addCommands)
        {
            // Count on a null sequence gives null, and null > 1 is false, so null or single-item
            // input takes the else branch.
            var totCmds = addCommands?.Count();

            if (totCmds > 1)
            {
                // Several adds share one batch command sized by the count, and no category ID is
                // passed back to it.
                using var cc = CategoryCommandCreator.Create<CategoryCommands.CommandAddCategory>(totCmds.Value);
                foreach (var f in addCommands)
                    ApplyAddCategory(f.Name);
            }
            else
            {
                var cmdName = addCommands?.FirstOrDefault()?.Name;
                using var cc = CategoryCommandCreator.Create<CategoryCommands.CommandAddCategory>(cmdName);
                // A single add passes its command in, so the new category's ID can be handed to it
                // after the name is added.
                ApplyAddCategory(cmdName, cc);
            }
        }

        private void ApplyAddCategory(string name, CategoryCommands.ICategoryCommandPostUpdate cmd = null)
        {
            var cats = AllCategories;

            // Skips names that are already present, so adding a name twice leaves one entry.
            if (!cats.Contains(name))
                cats.Add(name);

            cmd?.UpdateCommand(DataService.GetCategoryId(Owner == CommandOwner.MediaList ? CategoryType.Media : CategoryType.Location, name));
        }

        private void RenameCategory(IEnumerable<Actions> renameCommands)
        {
            var totCmds = renameCommands?.Count();

            if (totCmds > 1)
            {
                using var cc = CategoryCommandCreator.Create<CategoryCommands.CommandEditCategory>(totCmds.Value);
                foreach (var f in renameCommands)
                    ApplyRenameCategory(f);
            }
            else
            {
                var rCmd = renameCommands?.FirstOrDefault();

                void Rename(int? categoryId)
                {
                    using var cc = CategoryCommandCreator.Create<CategoryCommands.CommandEditCategory>(rCmd?.Name, rCmd?.PrevName, categoryId);
                    ApplyRenameCategory(rCmd);
                }

                // The ID is looked up by the previous name because the stored category still
                // carries it at this point.
                var categoryId = DataService.GetCategoryId(Owner == CommandOwner.MediaList ? CategoryType.Media : CategoryType.Location, rCmd?.PrevName);
                Rename(categoryId);
            }
        }

        private void ApplyRenameCategory(Actions actions)
        {
            var cats = AllCategories;

            // Only the first entry that matches the previous name, compared ignoring case under
            // the current culture, is replaced.
            for (var i = 0; i < cats.Count; i++)
            {
                if (string.Equals(actions?.PrevName, cats[i], StringComparison.CurrentCultureIgnoreCase))
                {
                    cats[i] = actions?.Name;
                    return;
                }
            }
        }

        private void DeleteCategory(IEnumerable<Actions> deleteCommands)
        {
            var totCmds = deleteCommands?.Count();

            if (totCmds > 1)
            {
                using var cc = CategoryCommandCreator.Create<CategoryCommands.CommandRemoveCategory>(totCmds.Value);
                foreach (var f in deleteCommands)
                    AllCategories.Remove(f.Name);
            }
            else
            {
                var delString = deleteCommands?.FirstOrDefault()?.Name;
                void Remove(int? categoryId)
                {
                    using var cc = CategoryCommandCreator.Create<CategoryCommands.CommandRemoveCategory>(delString, categoryId);
                    AllCategories.Remove(delString);
                }

                // The ID is fetched before Remove runs, while the name is still known to the data
                // service.
                var categoryId = DataService.GetCategoryId(Owner == CommandOwner.MediaList ? CategoryType.Media : CategoryType.Location, delString);
                Remove(categoryId);
            }
        }

        private void ChangeState(IEnumerable<Actions> changeStateCommands)
        {
            IDisposable editCommand = null;

            // For any other CategoryType, editCommand stays null; a using block on null runs its
            // body and disposes nothing.
            switch (CategoryType)
            {
                case CategoryType.Media:
                    var changedMedia = changeStateCommands.Select(x => x.MediaID).Distinct().ToList();
                    // The media edit command covers only the media touched by these state changes.
                    editCommand = MediaCommandCreator.Create<CommandEditMedia>(SelectedMedia.Where(x => changedMedia.Contains(x.ID)).ToList(), null, true, true);
                    break;

                case CategoryType.Location:
                    var task = SelectedTasks?.FirstOrDefault();

                    if (task is null)
                        return;

                    // A task owned by a person is edited through a command built for that owner;
                    // otherwise the command is built for the task itself.
                    if (((task as IOwned)?.Owner is IPerson owner))
                        editCommand = TaskCommandCreator.Create<CommandEditTask>(owner);
                    else
                        editCommand = TaskCommandCreator.Create<CommandEditTask>(task);

                    break;
            }

            using (editCommand)
            {
                foreach (var action in changeStateCommands.Where(x => x != null))
                {
                    // MediaID holds the item ID for tasks as well; an ID that is not in the
                    // dictionary gives a default pair whose Value is null.
                    var categorized = ItemCategories?.FirstOrDefault(x => x.Key.Equals(action.MediaID)).Value;

                    // An action whose item is not found ends the whole loop, so later actions in
                    // the group are not applied.
                    if (categorized is null)
                        return;

                    // A null CheckState leaves the list as it is; true appends the name and false
                    // removes its first occurrence.
                    if (action.CheckState != null)
                    {
                        if (action.CheckState.Value)
                            categorized.Add(action.Name);
                        else
                            categorized.Remove(action.Name);
                    }
                }
            }
        }

    }
}
