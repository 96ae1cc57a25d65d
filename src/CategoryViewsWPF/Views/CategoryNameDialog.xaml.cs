namespace FTM.Shared.Controls.CategoryViewsWPF.Views
{
    /// <summary>
    /// Asks for a category name, for Add and Rename.
    /// </summary>
    public partial class CategoryNameDialog
    {
        public CategoryNameDialog()
        {
            InitializeComponent();
        }

        public void SetDialogResult(bool? result)
        {
            DialogResult = result;
        }
    }
}
