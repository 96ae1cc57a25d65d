/*
 * Maps values along a quadratic Bezier curve that runs from Start to End with Abutting as its
 * control point. GetValue treats its input as an x coordinate, solves for the curve parameter t in
 * [0, 1], and returns the curve's y there; GetExponent goes the other way, from y to x. SetValue
 * and the two-point SetPoints put the control point at the start's x and the end's y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Services
{
    public class BezierCurveService : IZoomService
    {
        #region [ Properties ]
        #region [ Public ]
        public Point Start { get; private set; }
        public Point End { get; private set; }
        public Point Abutting { get; private set; }
        #endregion  // Public
        #endregion  // Properties

        #region [ Constructor ]
        #region [ Public ]
        public BezierCurveService()
            : this(new Point(), new Point(), new Point())
        {
        }

        public BezierCurveService(Point start, Point end, Point abutting)
        {
            SetPoints(start, end, abutting);
        }
        #endregion  // Public
        #endregion  // Constructor

        #region [ Functions ]
        #region [ Private ]
        /// <summary>
        /// Solves x(t) = (1-t)²·Start.X + 2t(1-t)·Abutting.X + t²·End.X. With a and b as below,
        /// this is a·t² - 2b·t + Start.X - x = 0, giving t = (b ± √(Abutting.X² - Start.X·End.X +
        /// a·x)) / a. When a is zero, the equation is linear and its one root is added without the
        /// range check.
        /// </summary>
        private IReadOnlyList<double> CalculateParamByX(double x)
        {
            var a = Start.X - 2 * Abutting.X + End.X;
            var list = new List<double>();
            if (Math.Abs(a) < double.Epsilon)
            {
                list.Add((x - Start.X) / (2 * (Abutting.X - Start.X)));
                return list;
            }
            var b = Start.X - Abutting.X;
            var j = Math.Sqrt(a * x + Abutting.X * Abutting.X - (Start.X * End.X));
            // A negative discriminant gives NaN from Sqrt; setting it to 0 makes both roots b/a.
            j = double.IsNaN(j) ? 0 : j;
            AddResult((b - j) / a, list);
            AddResult((b + j) / a, list);
            return list;
        }

        private IReadOnlyList<double> CalculateParamByY(double y)
        {
            var a = Start.Y - 2 * Abutting.Y + End.Y;
            var list = new List<double>();
            if (Math.Abs(a) < double.Epsilon)
            {
                list.Add((y - Start.Y) / (2 * (Abutting.Y - Start.Y)));
                return list;
            }
            var b = Start.Y - Abutting.Y;
            var j = Math.Sqrt(a * y + Abutting.Y * Abutting.Y - (Start.Y * End.Y));
            j = double.IsNaN(j) ? 0 : j;
            AddResult((b - j) / a, list);
            AddResult((b + j) / a, list);
            return list;
        }

        private IEnumerable<double> CalculateXByY(double y)
        {
            // Each parameter found is put back into the curve's x formula.
            return CalculateParamByY(y).Select(item => (1 - item) * (1 - item) * Start.X + 2 * item * (1 - item) * Abutting.X + item * item * End.X);
        }

        private IEnumerable<double> CalculateYByX(double x)
        {
            return CalculateParamByX(x)
                .Select(item => (1 - item) * (1 - item) * Start.Y + 2 * item * (1 - item) * Abutting.Y + item * item * End.Y);
        }

        /// <summary>
        /// The rounded value is used only for the range test, so a root such as 1.0000001 is kept,
        /// and the unrounded value is what gets added.
        /// </summary>
        private void AddResult(double result, IList<double> list)
        {
            var j = Math.Round(result, 6);
            if (0 <= j && 1 >= j)
            {
                list.Add(result);
            }
        }
        #endregion  // Private

        #region [ Interface realizations ]
        #region [ IZoomService ]
        #region [ Public ] 
        public void SetValue(double start, double end)
        {
            var s = new Point(start, start);
            var e = new Point(end, end);
            SetPoints(s, e);
        }

        public void SetPoints(Point start, Point end, Point abutting)
        {
            Start = start;
            End = end;
            Abutting = abutting;
        }

        public void SetPoints(Point start, Point end)
        {
            SetPoints(start, end, new Point(start.X, end.Y));
        }

        /// <summary>
        /// Example: SetValue(1, 10) gives Start (1, 1), End (10, 10) and Abutting (1, 10), so a is
        /// 9 and b is 0. GetValue(3.25) finds the roots -0.5 and 0.5, keeps 0.5, and returns 0.25·1
        /// + 0.5·10 + 0.25·10 = 7.75. Inputs at or past End.X return End.X, and when no root lies
        /// in range FirstOrDefault gives 0.
        /// </summary>
        public double GetValue(double value)
        {
            if (End.X <= value)
            {
                return End.X;
            }
            return CalculateYByX(value).FirstOrDefault();
        }

        public double GetExponent(double value)
        {
            return CalculateXByY(value).FirstOrDefault();
        }
        #endregion  // Public
        #endregion  // IZoomService
        #endregion  // Interface realizations
        #endregion  // Functions
    }
}
