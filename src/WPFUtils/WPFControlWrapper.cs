/*
 * Exposes an ElementHost as a WinForms control so WPF content can be placed in WinForms layouts.
 * Every property and both z-order methods forward to the object returned by ToControl on each
 * access, and nothing is cached. All of them are virtual, so a subclass can redirect them to
 * another host object. An implicit conversion lets the wrapper be passed where a Control is
 * expected.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace FTM.Shared.Controls.WPFUtils
{
    /// <summary>
    /// Wrapper around an ElementHost instance allowing hosting of wpf controls in winforms
    /// </summary>
    public abstract class WpfControlWrapper
    {
        /// <summary>
        /// Created by this class's constructor before any subclass constructor runs; subclasses
        /// give it its WPF child.
        /// </summary>
        protected readonly ElementHost ElementHost;

        // Implicit operator allows the wrapper to be passed directly into winforms code without passing ToControl explicitly
        public static implicit operator Control(WpfControlWrapper wrapper)
        {
            // A null wrapper converts to null instead of throwing, through the null-conditional
            // call.
            return wrapper?.ToControl();
        }


        #region Properties

        public virtual string Name
        {
            get => ToControl().Name;
            set => ToControl().Name = value;
        }

        public virtual bool Visible
        {
            get => ToControl().Visible;
            set => ToControl().Visible = value;
        }

        public virtual DockStyle Dock
        {
            get => ToControl().Dock;
            set => ToControl().Dock = value;
        }

        public virtual bool AutoSize
        {
            get => ToControl().AutoSize;
            set => ToControl().AutoSize = value;
        }

        public virtual bool AllowDrop
        {
            get => ToControl().AllowDrop;
            set => ToControl().AllowDrop = value;
        }

        public virtual bool Enabled
        {
            get => ToControl().Enabled;
            set => ToControl().Enabled = value;
        }

        public virtual int Height
        {
            get => ToControl().Height;
            set => ToControl().Height = value;
        }

        public virtual int Width
        {
            get => ToControl().Width;
            set => ToControl().Width = value;
        }

        public virtual int TabIndex
        {
            get => ToControl().TabIndex;
            set => ToControl().TabIndex = value;
        }

        public virtual Color BackColor
        {
            get => ToControl().BackColor;
            set => ToControl().BackColor = value;
        }

        public virtual Color ForeColor
        {
            get => ToControl().ForeColor;
            set => ToControl().ForeColor = value;
        }

        public virtual Rectangle Bounds
        {
            get => ToControl().Bounds;
            set => ToControl().Bounds = value;
        }

        public virtual Size Size
        {
            get => ToControl().Size;
            set => ToControl().Size = value;
        }

        /// <summary>
        /// Top and Left are in the parent's client coordinates, as WinForms defines them.
        /// </summary>
        public virtual int Top
        {
            get => ToControl().Top;
            set => ToControl().Top = value;
        }

        public virtual int Left
        {
            get => ToControl().Left;
            set => ToControl().Left = value;
        }

        public virtual Size MinimumSize
        {
            get => ToControl().MinimumSize;
            set => ToControl().MinimumSize = value;
        }

        public virtual Size MaximumSize
        {
            get => ToControl().MaximumSize;
            set => ToControl().MaximumSize = value;
        }

        public virtual Padding Margin
        {
            get => ToControl().Margin;
            set => ToControl().Margin = value;
        }

        public virtual Padding Padding
        {
            get => ToControl().Padding;
            set => ToControl().Padding = value;
        }

        /// <summary>
        /// Container, Bottom, Right and CanFocus are read-only and only mirror the host control.
        /// </summary>
        public virtual System.ComponentModel.IContainer Container => ToControl().Container;
        public virtual int Bottom => ToControl().Bottom;

        public virtual int Right => ToControl().Right;

        public virtual bool CanFocus => ToControl().CanFocus;

        #endregion


        /// <summary>
        /// The host exists from construction on, so properties can be read before any WPF content
        /// is attached.
        /// </summary>
        protected WpfControlWrapper()
        {
            ElementHost = new ElementHost();
        }

        /// <summary>
        /// The single point of indirection: overriding it changes the target of every property and
        /// of BringToFront and SendToBack.
        /// </summary>
        protected virtual Control ToControl()
        {
            return ElementHost;
        }

        /// <summary>
        /// Changes z-order among the host control's siblings in its parent's control collection.
        /// </summary>
        public void BringToFront()
        {
            ToControl().BringToFront();
        }

        public void SendToBack()
        {
            ToControl().SendToBack();
        }
    }
}
