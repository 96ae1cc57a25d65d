/*
 * Tests the categorize controller and its view models the way the view drives them. Each
 * controller test fills a DataService with one category list and puts a selection into the
 * WorkItem state under "SelectedMedia", "SelectedTasks" or "SelectedCategories". It then calls
 * Run, edits the nodes from LoadAllNodes, passes them to ApplyChanged and checks the recorded
 * actions and what ApplyToDatabase writes back. The last two tests check NodeViewModel and
 * CategoryNameViewModel on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Shared;
using FTM.Shared.Controls.CategoryViewsWPF.Controller;
using FTM.Shared.Controls.CategoryViewsWPF.Models;
using FTM.Shared.Controls.CategoryViewsWPF.TypesAndDTO;
using FTM.Shared.Controls.CategoryViewsWPF.ViewModels;
using FTM.Shared.Controls.Properties;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class CategorizeTests
    {
        /// <summary>
        /// The host's subclass of the controller; the test sets what CAB would inject.
        /// </summary>
        private sealed class Controller : CategorizeController
        {
            /// <summary>
            /// A null stateName puts nothing in the work item's own state, so a test can place the
            /// selection elsewhere before Run.
            /// </summary>
            public Controller(DataService data, CategoryType type, string stateName, object selection)
            {
                DataService = data;
                CategoryType = type;
                WorkItem = new WorkItem();
                if (stateName != null)
                {
                    WorkItem.State[stateName] = selection;
                }
            }

            /// <summary>
            /// The `new` members re-expose the protected base methods so the tests can call them
            /// directly.
            /// </summary>
            public new void ApplyToDatabase() => base.ApplyToDatabase();

            public new void NotifyMediaChanged() => base.NotifyMediaChanged();

            public new IList<(ActionTypes Type, Action DbAction)> GetApplyToDatabaseActions() => base.GetApplyToDatabaseActions();

            /// <summary>
            /// Only the picker case ("SelectedCategories") is expected to fill this list.
            /// </summary>
            public IList<string> Selected => AllSelectedCategories;
        }

        /// <summary>
        /// The names are added in the order given. The first test expects every node's categories
        /// in that same order.
        /// </summary>
        private static DataService Tree(CategoryType type, params string[] categories)
        {
            var data = new DataService();
            foreach (var name in categories)
            {
                data.CategoryLists[type].Add(name);
            }
            return data;
        }

        /// <summary>
        /// The tests expect a node's Index to be the media ID and its Name the title, for example
        /// "Photo 7". The names given here become that media's ticked categories.
        /// </summary>
        private static Media Photo(int id, params string[] categories)
        {
            var media = new Media("Photo " + id, "photo" + id + ".jpg", id);
            foreach (var name in categories)
            {
                media.Categories.Add(name);
            }
            return media;
        }

        /// <summary>
        /// Empty fields leave double spaces inside, and TrimEnd drops trailing ones. A rename with
        /// a null CheckState gives "Rename 0 Holidays Travel" (Name, then PrevName), and a tick on
        /// media 7 with no PrevName gives "ChangedState 7 Work  True".
        /// </summary>
        private static string Describe(Actions a) => $"{a.Type} {a.MediaID} {a.Name} {a.PrevName} {a.CheckState}".TrimEnd();

        [Fact]
        public void Run_LoadsOneNodePerMedia_TheFirstTask_OrThePickerTicks()
        {
            var media = new List<IMedia> { Photo(7, "Travel"), Photo(9, "Work", "Family") };
            var controller = new Controller(Tree(CategoryType.Media, "Family", "Travel", "Work"), CategoryType.Media, null, null);
            // The selection goes on the root work item, reached through this new parent, and Run
            // is expected to find it there.
            controller.WorkItem.Parent = new WorkItem();
            controller.WorkItem.RootWorkItem.State["SelectedMedia"] = media;
            controller.Run();

            Assert.Equal(GlobalStrings.CategorizeMediaTitle, controller.Title);
            var nodes = controller.Model.LoadAllNodes();
            Assert.Equal(new[] { 7, 9 }, nodes.Select(n => n.Index));
            Assert.Equal(new[] { "Photo 7", "Photo 9" }, nodes.Select(n => n.Name));
            Assert.All(nodes, n => Assert.Equal(new[] { "Family", "Travel", "Work" }, n.Categories.Select(c => c.Name)));
            // Photo 7 carries only Travel, so over Family, Travel, Work its ticks are false, true,
            // false.
            Assert.Equal(new bool?[] { false, true, false }, nodes[0].Categories.Select(c => c.CheckState));
            Assert.Equal(new bool?[] { true, false, true }, nodes[1].Categories.Select(c => c.CheckState));

            var tasks = new List<ITask> { new TaskItem { ID = 3, Text = "Find the will" }, new TaskItem { ID = 4, Text = "Other" } };
            tasks[0].Categories.Add("Kent");
            controller = new Controller(Tree(CategoryType.Location, "Kent", "York"), CategoryType.Location, "SelectedTasks", tasks);
            controller.Run();
            Assert.Equal(GlobalStrings.CategoryLocationCaption, controller.Title);
            // Two tasks are selected but only the first, ID 3, becomes a node.
            var task = Assert.Single(controller.Model.LoadAllNodes());
            Assert.Equal(3, task.Index);
            Assert.Equal(new bool?[] { true, false }, task.Categories.Select(c => c.CheckState));

            controller = new Controller(Tree(CategoryType.Location, "Kent", "York"), CategoryType.Location, "SelectedCategories", new List<string> { "York" });
            controller.Run();
            // The picker gives a single node with Index 0, ticked from the list of names it was
            // given.
            var picker = Assert.Single(controller.Model.LoadAllNodes());
            Assert.Equal(0, picker.Index);
            Assert.Equal(new bool?[] { false, true }, picker.Categories.Select(c => c.CheckState));
            picker.Categories[0].CheckState = true;
            controller.Model.ApplyChanged(new[] { picker });
            // After Kent is ticked, ApplyChanged fills Selected in list order.
            Assert.Equal(new[] { "Kent", "York" }, controller.Selected);
        }

        [Fact]
        public void ApplyChanged_ListsCategoryActionsFirst_ThenEachChangedTick()
        {
            var controller = new Controller(Tree(CategoryType.Media, "Family", "Travel", "Work"), CategoryType.Media,
                "SelectedMedia", new List<IMedia> { Photo(7, "Travel"), Photo(9, "Work") });
            controller.Run();
            var nodes = controller.Model.LoadAllNodes();
            // Applying unedited nodes records nothing.
            controller.Model.ApplyChanged(nodes);
            Assert.Empty(controller.Model.ChangedCategories);

            // The same list edits are made on every node. School is ticked only on media 9.
            foreach (var node in nodes)
            {
                node.Categories.First(c => c.Name == "Travel").Name = "Holidays";
                node.Categories.Remove(node.Categories.First(c => c.Name == "Family"));
                node.Categories.Add(new CategoryModel(3, "School", node.Index == 9));
            }
            nodes[0].Categories.First(c => c.Name == "Work").CheckState = true;
            nodes[1].Categories.First(c => c.Name == "Work").CheckState = false;
            controller.Model.ApplyChanged(nodes);

            // List actions come first and are recorded once, with MediaID 0, though every node
            // made them. Tick changes then follow in node order. Work goes false to true on 7 and
            // true to false on 9. The new School is recorded as a tick only where it was added
            // ticked, on 9.
            Assert.Equal(new[]
            {
                "Delete 0 Family",
                "Rename 0 Holidays Travel",
                "Add 0 School",
                "ChangedState 7 Work  True",
                "ChangedState 9 Work  False",
                "ChangedState 9 School  True",
            }, controller.Model.ChangedCategories.Select(Describe));
            // Media changes never reach Selected.
            Assert.Empty(controller.Selected);
        }

        [Fact]
        public void ApplyToDatabase_WritesNamesAndTicksBack_AndReportsEachChangedMediaOnce()
        {
            var data = Tree(CategoryType.Media, "Family", "Travel", "Work");
            var media = new List<IMedia> { Photo(7, "Travel"), Photo(9, "Work"), Photo(11) };
            var controller = new Controller(data, CategoryType.Media, "SelectedMedia", media);
            var reported = new List<List<IMedia>>();
            controller.MediaChanged += (s, e) => reported.Add(e.Data.Item1.Media);
            controller.Run();
            var nodes = controller.Model.LoadAllNodes();
            foreach (var node in nodes)
            {
                node.Categories.First(c => c.Name == "Travel").Name = "Holidays";
                node.Categories.Remove(node.Categories.First(c => c.Name == "Family"));
                node.Categories.Add(new CategoryModel(3, "School", node.Index != 11));
                node.Categories.Add(new CategoryModel(4, "Sport", false));
            }
            // Photo 11 starts with no categories and gets School unticked, so it should not count
            // as changed.
            nodes[1].Categories.First(c => c.Name == "Work").CheckState = false;
            controller.Model.ApplyChanged(nodes);

            controller.ApplyToDatabase();
            controller.NotifyMediaChanged();

            // The rename keeps Travel's place in the list, Family goes, and the added names follow
            // at the end.
            Assert.Equal(new[] { "Holidays", "Work", "School", "Sport" }, data.CategoryLists[CategoryType.Media]);
            Assert.Equal(new[] { "Travel", "School" }, media[0].Categories);
            // Media 9 loses the unticked Work and gains School. Media 11 is left empty because
            // nothing on it was ticked.
            Assert.Equal(new[] { "School" }, media[1].Categories);
            Assert.Empty(media[2].Categories);
            // NotifyMediaChanged raises one event for the whole change, listing only media 7 and
            // 9.
            var changed = Assert.Single(reported);
            Assert.Equal(new[] { 7, 9 }, changed.Select(m => m.ID));

            var tasks = new List<ITask> { new TaskItem { ID = 3, Owner = new Person("Ann Smith") } };
            data = Tree(CategoryType.Location, "Kent");
            controller = new Controller(data, CategoryType.Location, "SelectedTasks", tasks);
            controller.Run();
            var taskNode = controller.Model.LoadAllNodes().Single();
            taskNode.Categories.Single().CheckState = true;
            taskNode.Categories.Add(new CategoryModel(1, "York", true));
            controller.Model.ApplyChanged(new[] { taskNode });
            // For a task the list addition comes before the tick change. Running the DbActions in
            // that order adds York to the list before the task is given it.
            var actions = controller.GetApplyToDatabaseActions();
            Assert.Equal(new[] { "Add", "ChangedState" }, actions.Select(a => a.Type.ToString()));
            foreach (var action in actions)
            {
                action.DbAction();
            }
            Assert.Equal(new[] { "Kent", "York" }, data.CategoryLists[CategoryType.Location]);
            // The task ends with both the existing Kent, now ticked, and the new York.
            Assert.Equal(new[] { "Kent", "York" }, tasks[0].Categories);

            // The picker, for a task not yet made, writes only the list change.
            data = Tree(CategoryType.Location, "Kent");
            controller = new Controller(data, CategoryType.Location, "SelectedCategories", new List<string>());
            controller.Run();
            var pickerNode = controller.Model.LoadAllNodes().Single();
            pickerNode.Categories.Add(new CategoryModel(1, "York", true));
            controller.Model.ApplyChanged(new[] { pickerNode });
            controller.ApplyToDatabase();
            Assert.Equal(new[] { "Kent", "York" }, data.CategoryLists[CategoryType.Location]);
        }

        [Fact]
        public void NodeViewModel_KeepsCategoriesSorted_ChangesThemByIndex_AndReportsTicks()
        {
            // The model holds Work before Family. The view model is expected to show them sorted
            // by name.
            var node = new NodeViewModel(new NodeModel(7, "Photo", new List<CategoryModel>
            {
                new CategoryModel(0, "Work", false), new CategoryModel(1, "Family", true),
            }));
            var changes = new List<string>();
            node.CategoriesChanged += (s, e) => changes.Add($"{e.Action} {e.Model.Name} {e.OldState}->{e.NewState}");

            Assert.Equal(new[] { "Family", "Work" }, node.Categories.Select(c => c.Name));
            node.AddCategory(new CategoryModel(2, "Army", false));
            Assert.Equal(new[] { "Army", "Family", "Work" }, node.Categories.Select(c => c.Name));
            // The argument is matched by its index, not its name: index 0 is Work, renamed to
            // Career in both the view model and its model.
            node.RenameCategory(new CategoryModel(0, "", null), "Career");
            Assert.Equal(new[] { "Army", "Career", "Family" }, node.Categories.Select(c => c.Name));
            Assert.Contains(node.Model.Categories, c => c.Name == "Career");
            // Index 1 is Family. It is removed from the model as well, leaving two categories.
            node.RemoveCategory(new CategoryModel(1, "", null));
            Assert.Equal(new[] { "Army", "Career" }, node.Categories.Select(c => c.Name));
            Assert.Equal(2, node.Model.Categories.Count);

            // Ticking Army raises one ChangedState event. ClearAllSelection(false) then unticks
            // every model category without adding events, so the list keeps a single entry.
            node.Categories[0].CheckState = true;
            node.ClearAllSelection(false);
            Assert.Equal(new[] { "ChangedState Army False->True" }, changes);
            Assert.All(node.Model.Categories, c => Assert.False(c.CheckState));
            Assert.False(node.IsSummary);
        }

        [Fact]
        public void CategoryNameViewModel_AcceptsOnlyANewNonEmptyName_AndReturnsItTrimmed()
        {
            bool? result = null;
            bool closed = false;
            // The names passed in are the existing ones a new name must not match.
            var dialog = new CategoryNameViewModel("Add Category", "", new List<string> { "Family", "Work" })
            {
                ActionSetDialogResult = r => result = r,
                ActionCloseWindow = () => closed = true,
            };
            // An empty name shows no error but still keeps OK disabled.
            Assert.Equal("", dialog["CategoryName"]);
            Assert.False(dialog.OkCommand.CanExecute(null));

            // A blank name gives the enter-name message. " Work " is trimmed before the duplicate
            // check, so the message names "Work".
            dialog.CategoryName = "  ";
            Assert.Equal(Resources.MessageAddCategoryEnterName, dialog["CategoryName"]);
            dialog.CategoryName = " Work ";
            Assert.Equal(string.Format(Resources.MessageAddCategoryExist, "Work"), dialog["CategoryName"]);
            Assert.False(dialog.OkCommand.CanExecute(null));

            int enabledChanges = 0;
            // The handler is attached only now, so the one expected change is OK becoming enabled
            // for " School ".
            dialog.OkCommand.CanExecuteChanged += (s, e) => enabledChanges++;
            dialog.CategoryName = " School ";
            Assert.Equal("", dialog["CategoryName"]);
            Assert.True(dialog.OkCommand.CanExecute(null));
            Assert.Equal(1, enabledChanges);

            // Executing OK stores the trimmed name, sets the dialog result to true and closes the
            // window.
            dialog.OkCommand.Execute(null);
            Assert.Equal("School", dialog.CategoryName);
            Assert.True(result);
            Assert.True(closed);
        }
    }
}
