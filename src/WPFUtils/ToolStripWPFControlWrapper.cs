/*
 * Moves a WPF-hosting ElementHost into a ToolStripControlHost so the content can sit in a
 * toolstrip or menu. Each override sends its property to the toolstrip item returned by
 * ToToolStripItem instead of the base control. Members it does not override, such as TabIndex,
 * Top, Left, MinimumSize or BringToFront, still act on the ElementHost itself.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls.WPFUtils
{
    /// <summary>
    /// Wrapper around a ToolStripControlHost instance allowing hosting of WPF content in a toolstrip or menu
    /// </summary>
    public abstract class ToolStripWpfControlWrapper : WpfControlWrapper
    {
        /// <summary>
        /// Built in the constructor around the ElementHost, which the base constructor has already
        /// created.
        /// </summary>
        protected ToolStripControlHost ToolStripItem;

        #region Properties

        public override string Name
        {
            get => ToToolStripItem().Name;
            set => ToToolStripItem().Name = value;
        }

        public override bool Visible
        {
            get => ToToolStripItem().Visible;
            set => ToToolStripItem().Visible = value;
        }

        public override DockStyle Dock
        {
            get => ToToolStripItem().Dock;
            set => ToToolStripItem().Dock = value;
        }

        public override bool AutoSize
        {
            get => ToToolStripItem().AutoSize;
            set => ToToolStripItem().AutoSize = value;
        }

        public override bool AllowDrop
        {
            get => ToToolStripItem().AllowDrop;
            set => ToToolStripItem().AllowDrop = value;
        }

        public override bool Enabled
        {
            get => ToToolStripItem().Enabled;
            set => ToToolStripItem().Enabled = value;
        }

        public override int Height
        {
            get => ToToolStripItem().Height;
            set => ToToolStripItem().Height = value;
        }

        public override int Width
        {
            get => ToToolStripItem().Width;
            set => ToToolStripItem().Width = value;
        }

        public override Color BackColor
        {
            get => ToToolStripItem().BackColor;
            set => ToToolStripItem().BackColor = value;
        }

        public override Color ForeColor
        {
            get => ToToolStripItem().ForeColor;
            set => ToToolStripItem().ForeColor = value;
        }

        public override Size Size
        {
            get => ToToolStripItem().Size;
            set => ToToolStripItem().Size = value;
        }

        public override Padding Margin
        {
            get => ToToolStripItem().Margin;
            set => ToToolStripItem().Margin = value;
        }

        public override Padding Padding
        {
            get => ToToolStripItem().Padding;
            set => ToToolStripItem().Padding = value;
        }

        public override System.ComponentModel.IContainer Container => ToToolStripItem().Container;

        /// <summary>
        /// Only the getter is overridden; assigning Bounds still runs the base setter, which writes
        /// the ElementHost's bounds.
        /// </summary>
        public override Rectangle Bounds => ToToolStripItem().Bounds;

        /// <summary>
        /// New virtual properties with no counterpart in the base wrapper; they exist only for the
        /// toolstrip item.
        /// </summary>
        public virtual ToolStripItemAlignment Alignment
        {
            get => ToToolStripItem().Alignment;
            set => ToToolStripItem().Alignment = value;
        }

        public virtual ToolStripItemDisplayStyle DisplayStyle
        {
            get => ToToolStripItem().DisplayStyle;
            set => ToToolStripItem().DisplayStyle = value;
        }

        #endregion

        // Implicit operator allows the wrapper to be passed directly into any function with a ToolStripItem argument 
        //   without needing to explicitly call ToToolStripItem()
        public static implicit operator ToolStripItem(ToolStripWpfControlWrapper wrapper)
        {
            // A null wrapper yields null. The base class's implicit conversion to Control still
            // exists and gives the ElementHost, not this item.
            return wrapper?.ToToolStripItem();
        }

        protected ToolStripWpfControlWrapper()
        {
            // Runs after the base constructor, so the host wraps the ElementHost before any
            // subclass assigns its child.
            ToolStripItem = new ToolStripControlHost(ElementHost);
        }

        /// <summary>
        /// Every property here calls this on each access, so a subclass returning another item
        /// redirects all of them at once.
        /// </summary>
        protected virtual ToolStripItem ToToolStripItem()
        {
            return ToolStripItem;
        }
    }
}
