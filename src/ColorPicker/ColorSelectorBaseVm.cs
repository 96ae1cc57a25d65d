using System.Collections.Generic;
using System.Windows.Media;
using FTM.Shared.ViewModels;

namespace FTM.Shared.Controls.ColorPicker
{
	/// <summary>
	/// What the colour being picked is for.
	/// </summary>
	public enum CustomColorSelectorType
	{
		Foreground,
		Background,
	}

	/// <summary>
	/// The colour picker's view model as its views use it.
	/// </summary>
	public interface IColorPickerVm
	{
		Brush this[int index] { get; set; }

		CustomColorSelectorType ColorSelectorType { get; }

		int ColorR { get; set; }

		int ColorG { get; set; }

		int ColorB { get; set; }

		int Lightness { get; set; }
	}

	/// <summary>
	/// Base of the colour selectors: the custom colour slots, read and written by index.
	/// </summary>
	public abstract class ColorSelectorBaseVm : ViewModelBase
	{
		private readonly IList<Brush> _colors;

		/// <summary>
		/// Without colours of its own, the selector offers four slots: black, white, red and blue.
		/// </summary>
		protected ColorSelectorBaseVm(IList<Brush> colors)
		{
			_colors = colors ?? new List<Brush> { Brushes.Black, Brushes.White, Brushes.Red, Brushes.Blue };
		}

		public CustomColorSelectorType ColorSelectorType { get; protected set; }

		public Brush this[int index]
		{
			get { return _colors[index]; }
			set
			{
				_colors[index] = value;
				RaisePropertyChanged("Item[]");
			}
		}
	}
}
