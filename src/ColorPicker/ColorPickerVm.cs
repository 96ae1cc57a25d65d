/*
 * View model for a color picker: it draws a hue/saturation square at lightness 0.5, picks pixels
 * from it with the mouse, and keeps the RGB fields, lightness slider, cursor position and the
 * selected custom swatch in step. Color arrives through mouse picks, the basic-color lists, the
 * RGB properties or the swatch toggles, and each route funnels into UpdateColorComponents and
 * OnColorUpdated. _chosenColor is the shared reference color from which the lightness, cursor and
 * gradient brush are recomputed. The Lightness setter is the one path that changes the components
 * without replacing _chosenColor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using FTM.Shared.Controls.ImageProcessing;
using SysColorTranslator = System.Drawing.ColorTranslator;
using SysColor = System.Drawing.Color;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace FTM.Shared.Controls.ColorPicker
{
	public class ColorPickerVm: ColorSelectorBaseVm, IColorPickerVm
	{
		#region Member Variable


		/// <summary>
		/// Each getter builds a new list, so changes made by a caller are not kept.
		/// </summary>
		public static List<string> BasicColors1
		{
			get
			{
				return new List<string> { "#FFDC143C", "#FFB22222", "#FF8B0000", "#FFFFA07A", "#FFE9967A", "#FFF08080", "#FFCD5C5C", "#FFFA8072" };
			}
		}
		public static List<string> BasicColors2
		{
			get
			{
				return new List<string> { "#FF7FFF00", "#FF32CD32", "#FF9ACD32", "#FFADFF2F", "#FF228B22", "#FFADFF2F", "#FF808000", "#FF6B8E23" };
			}
		}
		public static List<string> BasicColors3
		{
			get
			{
				return new List<string> { "#FFE0FFFF", "#FF7FFFD4", "#FFAFEEEE", "#FF008B8B", "#FF5F9EA0", "#FFF08080", "#FF40E0D0", "#FF66CDAA" };
			}
		}
		public static List<string> BasicColors4
		{
			get
			{
				return new List<string> { "#FF000080", "#FF191970", "#FF0000CD", "#FF00BFFF", "#FF800080", "#FF9370DB", "#FFFF00FF", "#FFEE82EE" };
			}
		}
		/// <summary>
		/// Write-only sink for a list's selected item; the hex string is parsed with FromHtml, and
		/// a null selection is ignored.
		/// </summary>
		public string BasicColorSelectedItem1
		{
			set
			{
				if(value != null)
				UpdateColor(ColorCodingUtil.ToMediaColor(SysColorTranslator.FromHtml(value)));
			}
		}
		public string BasicColorSelectedItem2
		{
			set
			{
				if (value != null)
				UpdateColor(ColorCodingUtil.ToMediaColor(SysColorTranslator.FromHtml(value)));
			}
		}
		public string BasicColorSelectedItem3
		{
			set
			{
				if (value != null)
				UpdateColor(ColorCodingUtil.ToMediaColor(SysColorTranslator.FromHtml(value)));
			}
		}
		public string BasicColorSelectedItem4
		{
			set
			{
				if (value != null)
				UpdateColor(ColorCodingUtil.ToMediaColor(SysColorTranslator.FromHtml(value)));
			}
		}
		private bool _isCanvasMouseDown = false;
		private int _selectedCustomColorIndex;
		private int _lightness = 50;
		private Color _chosenColor;
		private BitmapSource _gradientImage;
		private readonly int _gradientImageSize;

		/// <summary>
		/// Degrees of hue per pixel column; with the default size 190 this is about 1.895, so
		/// column 95 maps to hue 180.
		/// </summary>
		private double HueCoef => 360.0 / _gradientImageSize;

		// Canvas mouse events
		public RelayCommand<IInputElement> CommandCanvasMouseDown { get; }
		public RelayCommand<IInputElement> CommandCanvasMouseUp { get; }
		public RelayCommand<IInputElement> CommandCanvasMouseMove { get; }

		// Binding properties
		public BitmapSource GradientImage => _gradientImage;

		private Brush _hueLinearGradient;
		public Brush HueLinearGradient
		{
			get { return _hueLinearGradient; }
			set
			{
				if (!Equals(_hueLinearGradient, value))
				{
					_hueLinearGradient = value;
					RaisePropertyChanged(nameof(HueLinearGradient));
				}
			}
		}

		/// <summary>
		/// Keeps hue and saturation of the chosen color and swaps only lightness; _chosenColor
		/// itself is left unchanged, so moving the slider back restores the original tone.
		/// </summary>
		public int Lightness
		{
			get { return _lightness; }
			set
			{
				if (_lightness != value)
				{
					_lightness = value;
					// Hue and saturation come from _chosenColor rather than the current R/G/B, so
					// repeated slider moves do not compound rounding.
					var hslColor = ColorFormatConvertor.RgbtoHsl(
						new ColorFormatConvertor.RgbColor(_chosenColor.R, _chosenColor.G, _chosenColor.B));
					// The slider range 0–100 maps to HSL lightness 0.0–1.0; for example 75 becomes
					// 0.75.
					hslColor.L = value / 100.0;
					var rgbColor = ColorFormatConvertor.HsltoRgb(hslColor);
					var newColor = Color.FromRgb((byte)rgbColor.R, (byte)rgbColor.G, (byte)rgbColor.B);
					UpdateColorComponents(newColor);
					// Only the swatch is recolored here; OnColorUpdated is not called, so the
					// cursor and gradient stay where they were.
					this[_selectedCustomColorIndex] = new SolidColorBrush(newColor);
					RaisePropertyChanged(nameof(Lightness));
				}

			}
		}

		private int _colorR;
		public int ColorR
		{
			get { return _colorR; }
			set
			{
				if (_colorR != value)
				{
					_colorR = value;
					RaisePropertyChanged(nameof(ColorR));
					// The chosen color is rebuilt from all three component fields, so editing one
					// channel keeps the other two.
					OnColorUpdated(true);
				}
			}
		}

		private int _colorG;
		public int ColorG
		{
			get { return _colorG; }
			set
			{
				if (_colorG != value)
				{
					_colorG = value;
					RaisePropertyChanged(nameof(ColorG));
					OnColorUpdated(true);
				}
			}
		}

		private int _colorB;
		public int ColorB
		{
			get { return _colorB; }
			set
			{
				if (_colorB != value)
				{
					_colorB = value;
					RaisePropertyChanged(nameof(ColorB));
					OnColorUpdated(true);
				}
			}
		}

		private bool _isCheckedCustomColor1;
		public bool IsCheckedCustomColor1
		{
			get { return _isCheckedCustomColor1; }
			set
			{
				// Unchecking only stores the flag; the swatch index and color change only when a
				// toggle becomes true.
				_isCheckedCustomColor1 = value;
				if (!_isCheckedCustomColor1)
					return;

				_selectedCustomColorIndex = 0;
				RaisePropertyChanged(nameof(IsCheckedCustomColor1));
				// The slot must hold a SolidColorBrush or the cast throws; alpha is forced to 255,
				// and UpdateColor then writes this color back into the same slot.
				var newColor = Color.FromArgb(255, ((SolidColorBrush)this[0]).Color.R, ((SolidColorBrush)this[0]).Color.G,((SolidColorBrush)this[0]).Color.B);
				UpdateColor(newColor);
			}
		}

		private bool _isCheckedCustomColor2;
		public bool IsCheckedCustomColor2
		{
			get { return _isCheckedCustomColor2; }
			set
			{
				_isCheckedCustomColor2 = value;
				if (!_isCheckedCustomColor2)
					return;

				_selectedCustomColorIndex = 1;
				RaisePropertyChanged(nameof(IsCheckedCustomColor2));
				var newColor = Color.FromArgb(255, ((SolidColorBrush)this[1]).Color.R, ((SolidColorBrush)this[1]).Color.G, ((SolidColorBrush)this[1]).Color.B);
				UpdateColor(newColor);
			}
		}

		private bool _isCheckedCustomColor3;
		public bool IsCheckedCustomColor3
		{
			get { return _isCheckedCustomColor3; }
			set
			{
				_isCheckedCustomColor3 = value;
				if (!_isCheckedCustomColor3)
					return;

				_selectedCustomColorIndex = 2;
				RaisePropertyChanged(nameof(IsCheckedCustomColor3));
				var newColor = Color.FromArgb(255, ((SolidColorBrush)this[2]).Color.R, ((SolidColorBrush)this[2]).Color.G, ((SolidColorBrush)this[2]).Color.B);
				UpdateColor(newColor);

			}
		}

		private bool _isCheckedCustomColor4;
		public bool IsCheckedCustomColor4
		{
			get { return _isCheckedCustomColor4; }
			set
			{
				_isCheckedCustomColor4 = value;
				if (!_isCheckedCustomColor4)
					return;

				_selectedCustomColorIndex = 3;
				RaisePropertyChanged(nameof(IsCheckedCustomColor4));
				var newColor = Color.FromArgb(255, ((SolidColorBrush)this[3]).Color.R, ((SolidColorBrush)this[3]).Color.G, ((SolidColorBrush)this[3]).Color.B);
				UpdateColor(newColor);
			}
		}

		private int _cursorX;
		public int CursorX
		{
			get { return _cursorX; }
			set
			{
				if (_cursorX != value)
				{
					_cursorX = value;
					RaisePropertyChanged(nameof(CursorX));
				}
			}
		}

		private int _cursorY;
		public int CursorY
		{
			get { return _cursorY; }
			set
			{
				if (_cursorY != value)
				{
					_cursorY = value;
					RaisePropertyChanged(nameof(CursorY));
				}
			}

		}

		private bool _isVisibleCursor = true;
		public bool IsVisibleCursor
		{
			get { return _isVisibleCursor; }
			set
			{
				if (_isVisibleCursor != value)
				{
					_isVisibleCursor = value;
					RaisePropertyChanged(nameof(IsVisibleCursor));
				}
			}
		}
		#endregion //Member Variable

		#region Constructors
		public ColorPickerVm(CustomColorSelectorType colorSelectorType, IList<Brush> colors=null, int size = 190) : base(colors)
		{
			ColorSelectorType = colorSelectorType;
			// Must be set before CreateGradientImage, because HueCoef divides by it.
			_gradientImageSize = size;
			_gradientImage = CreateGradientImage();
			CommandCanvasMouseDown = new RelayCommand<IInputElement>(Canvas_OnMouseDown);
			CommandCanvasMouseUp = new RelayCommand<IInputElement>(Canvas_OnMouseUp);
			CommandCanvasMouseMove = new RelayCommand<IInputElement>(Canvas_OnMouseMove);
			// Runs last so that slot 0 becomes the initial chosen color once the image and
			// commands exist.
			IsCheckedCustomColor1 = true;
		}
		#endregion //Constructors

		#region Events Handler
		private void Canvas_OnMouseUp(IInputElement image)
		{
			_isCanvasMouseDown = false;
			IsVisibleCursor = true;
		}

		private void Canvas_OnMouseDown(IInputElement image)
		{
			_isCanvasMouseDown = true;
			// Mouse.GetPosition is relative to the passed element and is truncated to whole
			// pixels.
			GrabColor((int)Mouse.GetPosition(image).X, (int)Mouse.GetPosition(image).Y);

		}

		private void Canvas_OnMouseMove(IInputElement image)
		{
			if(_isCanvasMouseDown)
			{
				GrabColor((int)Mouse.GetPosition(image).X, (int)Mouse.GetPosition(image).Y);
				// The cursor is hidden only while dragging, and Canvas_OnMouseUp shows it again.
				IsVisibleCursor = false;
			}
		}

		#endregion //Events Handler

		#region Private Helper Methods
		private Brush GetLinearGradient()
		{
			var lg = new LinearGradientBrush();
			var hslColor = ColorFormatConvertor.RgbtoHsl(
				new ColorFormatConvertor.RgbColor(_chosenColor.R, _chosenColor.G, _chosenColor.B));
			var gradColor = ColorFormatConvertor.HsltoRgb(
				new ColorFormatConvertor.HslColor(hslColor.H, hslColor.S, 0.5));
			lg.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0));
			lg.GradientStops.Add(new GradientStop(Color.FromArgb(255, (byte)gradColor.R, (byte)gradColor.G, (byte)gradColor.B), 0.5));
			lg.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 0, 0), 1));
			// Runs diagonally from the top-right corner (white) to the bottom-left corner (black).
			lg.StartPoint = new Point(1, 0);
			lg.EndPoint = new Point(0, 1);
			return lg;
		}

		private void GrabColor(int imageX, int imageY)
		{
			// Points outside the bitmap are ignored, so dragging past the edge leaves the last
			// color.
			if (imageX < 0 || imageX >= _gradientImage.PixelWidth) return;
			if (imageY < 0 || imageY >= _gradientImage.PixelHeight) return;

			CroppedBitmap cb = new CroppedBitmap(_gradientImage, new Int32Rect(imageX, imageY, 1, 1));

			var pixels = new byte[4];  // For 32 bpp
			// The stride is 4 because a single Bgra32 pixel is copied.
			cb.CopyPixels(pixels, 4, 0);

			// Bgra32 stores bytes as blue, green, red, alpha, so index 2 is red and index 0 is
			// blue.
			Color color = Color.FromArgb(255, pixels[2], pixels[1], pixels[0]);
			UpdateColor(color);
			HueLinearGradient = GetLinearGradient();
		}

		/// <summary>
		/// Passing false keeps _chosenColor and only refreshes the views derived from it.
		/// </summary>
		private void UpdateColor(Color color, bool updateChosenColor = true)
		{
			// The components are written first because OnColorUpdated rebuilds _chosenColor from
			// these fields.
			UpdateColorComponents(color);
			OnColorUpdated(updateChosenColor);
		}

		private void OnColorUpdated(bool updateChosenColor)
		{
			if ( updateChosenColor )
				_chosenColor = Color.FromArgb(255, (byte)_colorR, (byte)_colorG, (byte)_colorB);

			HueLinearGradient = GetLinearGradient();
			var hslColor = ColorFormatConvertor.RgbtoHsl(
				new ColorFormatConvertor.RgbColor(_chosenColor.R, _chosenColor.G, _chosenColor.B));
			// The backing field is set directly, so the Lightness setter's recoloring does not
			// run; the raised notification only moves the slider.
			_lightness = (int)(hslColor.L * 100);
			RaisePropertyChanged(nameof(Lightness));
			SetCursorPositionByHslColor(hslColor);
			this[_selectedCustomColorIndex] = new SolidColorBrush(_chosenColor);
		}

		private void SetCursorPositionByHslColor(ColorFormatConvertor.HslColor hslColor)
		{
			// Inverts the image mapping; for example, with size 190, H = 180 gives 180 / 1.895 =
			// column 95.
			CursorX = (int)(hslColor.H / HueCoef);
			// Only (100 - S*100) is truncated before the integer scaling; S = 0.5 gives 50 * 190 /
			// 100 - 6 = 89 for the default size.
			CursorY = (int)(100 - (hslColor.S * 100)) * _gradientImageSize / 100 - 6;
		}

		private void UpdateColorComponents(Color color)
		{
			// Writing the fields instead of the properties skips their setters, so OnColorUpdated
			// does not fire once per channel; callers decide when to call it.
			_colorR = color.R;
			_colorG = color.G;
			_colorB = color.B;
			RaisePropertyChanged(nameof(ColorR));
			RaisePropertyChanged(nameof(ColorG));
			RaisePropertyChanged(nameof(ColorB));
		}

		private BitmapSource CreateGradientImage()
		{
			var dpi = ImageUtils.GetSystemDpi();
			var wbm = new WriteableBitmap(_gradientImageSize, _gradientImageSize, dpi.X, dpi.Y, PixelFormats.Bgra32, null);
			int bytesPerPixel = (wbm.Format.BitsPerPixel / 8);
			byte[] bits = new byte[wbm.PixelHeight * wbm.PixelWidth * bytesPerPixel];
			int i = 0;

			// Rows are emitted from y = height-1 down to 0, so the top row of the bitmap has the
			// highest saturation and the bottom row is gray.
			for (double y = wbm.PixelHeight - 1; y >= 0; y--)
				for (int x = 0; x < wbm.PixelWidth; x++)
				{
					// Hue grows left to right by HueCoef, saturation is y divided by the width,
					// and lightness is fixed at 0.5.
					var rgbColor = ColorFormatConvertor.HsltoRgb(new ColorFormatConvertor.HslColor((int)(x * HueCoef), y / wbm.PixelWidth, 0.5));
					bits[i] = (byte)rgbColor.B;
					bits[i + 1] = (byte)rgbColor.G;
					bits[i + 2] = (byte)rgbColor.R;
					bits[i + 3] = 255;
					i += bytesPerPixel;
				}

			// The stride is one full row in bytes, matching the flat buffer filled row by row
			// above.
			wbm.WritePixels(new Int32Rect(0, 0, wbm.PixelWidth, wbm.PixelHeight), bits, wbm.PixelWidth * bytesPerPixel, 0);

			return wbm;
		}
		#endregion //Private Helper Methods
	}
}
