/*
 * Validation rule for text entry of a color component that accepts only integers between Min and
 * Max inclusive.
 */
using System.Globalization;
using System.Windows.Controls;

namespace FTM.Shared.Controls.ColorPicker
{
	internal class ColorValidatorRule: ValidationRule
	{
		public int Min { get; set; }
		public int Max { get; set; }


		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			int number;
			// The value is cast to string, so the bound input must be text.
			if (int.TryParse((string)value, out number))
			{
				if (number < Min || number > Max)
				{
					return new ValidationResult(false,
							  "Please enter color component in the range: " + Min + " - " + Max + ".");
				}
			}
			else
				return new ValidationResult(false,
				  "Illegal characters");


			return ValidationResult.ValidResult;
		}
	}
}
