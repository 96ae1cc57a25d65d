using System;
using System.Globalization;

namespace MyFamily.Shared
{
    /// <summary>
    /// A calendar day.
    /// </summary>
    public struct SDNDate
    {
        public SDNDate(DateTime date)
        {
            Date = date.Date;
        }

        public DateTime Date { get; }
    }

    /// <summary>
    /// The date of a fact, with an optional qualifier such as "abt.".
    /// </summary>
    public class FactDate
    {
        public FactDate(DateTime date, string modifier = null)
        {
            Date = date.Date;
            Modifier = modifier;
        }

        public DateTime Date { get; }

        public string Modifier { get; }

        public static explicit operator SDNDate(FactDate date) => new SDNDate(date.Date);

        public string ToString(DateFormatInfo format)
        {
            string day = Date.ToString(format.Pattern, CultureInfo.InvariantCulture);
            return format.SuppressModifier || string.IsNullOrEmpty(Modifier) ? day : Modifier + " " + day;
        }

        public override string ToString() => ToString(DateFormatInfo.Default);
    }

    /// <summary>
    /// How fact dates are written.
    /// </summary>
    public class DateFormatInfo : ICloneable
    {
        public static DateFormatInfo Default { get; } = new DateFormatInfo();

        /// <summary>
        /// The day's pattern, as for DateTime.ToString.
        /// </summary>
        public string Pattern { get; set; } = "d MMM yyyy";

        /// <summary>
        /// Leaves out qualifiers such as "abt.".
        /// </summary>
        public bool SuppressModifier { get; set; }

        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// The time from one day to a later one, in whole years, or months or days below a year.
    /// </summary>
    public class Age
    {
        public Age(SDNDate start, SDNDate end)
        {
            if (end.Date < start.Date)
            {
                throw new ArgumentException("The end lies before the start.", nameof(end));
            }
            int months = (end.Date.Year - start.Date.Year) * 12 + end.Date.Month - start.Date.Month - (end.Date.Day < start.Date.Day ? 1 : 0);
            Years = months / 12;
            Months = months % 12;
            Days = (end.Date - start.Date.AddMonths(months)).Days;
        }

        public int Years { get; }

        public int Months { get; }

        public int Days { get; }

        public override string ToString()
        {
            if (Years > 0)
            {
                return Years + (Years == 1 ? " year" : " years");
            }
            if (Months > 0)
            {
                return Months + (Months == 1 ? " month" : " months");
            }
            return Days + (Days == 1 ? " day" : " days");
        }
    }
}
