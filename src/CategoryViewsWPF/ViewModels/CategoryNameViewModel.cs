/*
 * View model for the category-name dialog. It checks the typed name through IDataErrorInfo against
 * the existing names and the starting name, and enables OkCommand only for a valid name. It
 * reports the outcome to the window through ActionSetDialogResult and ActionCloseWindow.
 */
namespace FTM.Shared.Controls.CategoryViewsWPF.ViewModels
{
    using FTM.Shared.Controls.Properties;
    using FTM.Shared.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Input;

    public class CategoryNameViewModel : ViewModelBase, IDataErrorInfo
    {
        private string _categoryName;
        /// <summary>
        /// The first indexer call only sets this flag and returns no error, so the dialog opens
        /// without a message; real validation starts on later calls.
        /// </summary>
        private bool _isInit = false;
        public string CategoryName { get => _categoryName; set { _categoryName = value; RaisePropertyChanged("CategoryName"); } }
        public string WindowTitle { get; set; }

        public ICommand CancelCommand { get; set; }
        public RelayCommand OkCommand { get; set; }

        public Action ActionCloseWindow { get; set; }
        public Action<bool?> ActionSetDialogResult { get; set; }

        private IList<string> Categories { get; set; }
        private string DefaultName { get; set; }
        /// <summary>
        /// Starts false, so Ok stays disabled until a later validation passes.
        /// </summary>
        private bool IsValidName { get; set; }

        public CategoryNameViewModel(string title, string defaultName, IList<string> categories)
        {
            InitCommand();

            WindowTitle = title;
            Categories = categories;
            // The field is assigned directly, so no CategoryName change notification is raised
            // here.
            DefaultName = _categoryName = defaultName;
        }

        private void InitCommand()
        {
            CancelCommand = new RelayCommand(CloseWindow);
            OkCommand = new RelayCommand(ApplyCategoryName, () => IsValidName);
        }

        private void ApplyCategoryName()
        {
            // The caller reads CategoryName after the dialog closes, so it gets the trimmed name.
            CategoryName = CategoryName?.Trim();
            ActionSetDialogResult?.Invoke(true);
            ActionCloseWindow?.Invoke();
        }

        private void CloseWindow()
        {
            ActionSetDialogResult?.Invoke(false);
            ActionCloseWindow?.Invoke();
        }

        #region IDataErrorInfo

        public string this[string columnName] => FormatErrorMessage(columnName);

        private string FormatErrorMessage(string columnName)
        {
            string errorMessage = string.Empty;
            // The name is compared after trimming, with case-sensitive equality. If "Work" exists,
            // " Work " is a duplicate. An empty name, or one equal to the starting name, asks for
            // a new name.
            if (_isInit && columnName.Equals("CategoryName"))
            {
                IsValidName = true;
                string name = CategoryName?.Trim();
                if (Categories != null && Categories.Contains(name))
                {
                    IsValidName = false;
                    errorMessage = string.Format(Resources.MessageAddCategoryExist, name);
                }
                else if (_isInit && (string.IsNullOrEmpty(name) || DefaultName.Equals(name)))
                {
                    IsValidName = false;
                    errorMessage = Resources.MessageAddCategoryEnterName;
                }
                // OkCommand re-reads IsValidName after each validation.
                OkCommand.RaiseCanExecuteChanged();
            }

            _isInit = true;

            return errorMessage;
        }

        /// <summary>
        /// No object-level error is reported; only CategoryName is validated.
        /// </summary>
        public string Error { get { return null; } }
        #endregion
    }
}
