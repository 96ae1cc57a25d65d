using System;
using System.Windows;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
    public interface IDropVisualizer
    {
        void Prepare( IDropVisualizerContext context );
        void UpdateLocation( IDropVisualizerContext context );
        void Release( IDropVisualizerContext context );
    }

    /// <summary>
    /// Created a context interface because I ran into a situation in which I needed to
    /// pass a custom object as the dragObject. I needed DropVisualizers to work naturally
    /// with normal UIElements as the drag object.  I needed a different way to get
    /// the position as well.
    /// </summary>
    public interface IDropVisualizerContext
    {
        UIElement DropElement { get; }
        UIElement OriginalDropElement { get; }

        IDataObject Data { get; }
        DragDropKeyStates KeyStates { get; }
        DragDropEffects AllowedEffects { get; }

        /// <summary>
        /// Position is taken from the context, so the same call works whether the drag object is a
        /// UIElement or a custom object.
        /// </summary>
        Point GetPosition( IInputElement relativeTo );
    }


}
