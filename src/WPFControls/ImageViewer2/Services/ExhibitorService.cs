/*
 * Maps values along an exponential curve, y = OffsetByY + e^(x - OffsetByX), fitted through Start
 * and End. GetExponent evaluates that curve at an x. GetValue is its inverse: it returns the x at
 * which the curve reaches a value, clamped at Start.X and End.X. Both methods throw until
 * SetPoints or SetValue has set the coefficients.
 */
using System;
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Services
{
    public class ExhibitorService : IZoomService
    {
        #region [ Property ]

        #region [ Public ]
        public Point Start { get; private set; }
        public Point End { get; private set; }
        #endregion  // Public

        #region [ Private ]
        private double Base
        {
            get { return Math.E; }
        }
        private double OffsetByX { get; set; }
        private double OffsetByY { get; set; }
        #endregion  // Private
        #endregion  // Property

        #region [ Constructor ]
        #region [ Public ]
        public ExhibitorService()
        {
        }

        public ExhibitorService(Point start, Point end)
        {
            SetPoints(start, end);
        }
        #endregion  // Public
        #endregion  // Constructor

        #region [ Functions ]
        #region [ Interface realizations ]
        #region [ IZoomService ]
        #region [ Public ]
        public double GetValue(double value)
        {
            // The parameterless constructor leaves both offsets at 0, which this check reads as
            // not yet set up.
            if (0 == OffsetByX && 0 == OffsetByY)
            {
                throw new Exception("Class object is not initialized");
            }
            if (value <= Start.X)
            {
                return Start.X;
            }
            if (value >= End.X)
            {
                return End.X;
            }
            return Math.Log(value - OffsetByY, Base) + OffsetByX;
        }

        public double GetExponent(double value)
        {
            if (0 == OffsetByX && 0 == OffsetByY)
            {
                throw new Exception("Class object is not initialized");
            }
            return OffsetByY + Math.Pow(Base, value - OffsetByX);
        }

        public void SetPoints(Point start, Point end)
        {
            if (start.Y == end.Y)
            {
                throw new ArgumentException("Points cannot have equal Y value");
            }
            if (start.X == end.X)
            {
                throw new ArgumentException("Points cannot have equal X value");
            }
            Start = start;
            End = end;
            CalculateCoefficients();
        }

        public void SetValue(double start, double end)
        {
            var s = new Point(start, start);
            var e = new Point(end, end);
            SetPoints(s, e);
        }
        #endregion  // Public
        #endregion  // IZoomService
        #endregion  // Interface realizations            
        #region [ Private ]
        /// <summary>
        /// With K = (Start.Y - End.Y) / (e^Start.X - e^End.X), the curve is y = OffsetByY + K·e^x,
        /// and OffsetByX is -ln K, which is finite only when Y rises with X. Example: SetValue(1,
        /// 10) gives K ≈ 4.09e-4, OffsetByY ≈ 0.9989 and OffsetByX ≈ 7.80, so GetValue(5.5) ≈ 9.31
        /// and GetExponent(1) returns 1.
        /// </summary>
        private void CalculateCoefficients()
        {
            OffsetByY = Start.Y - Math.Pow(Base, Start.X) * (Start.Y - End.Y) / (Math.Pow(Base, Start.X) - Math.Pow(Base, End.X));
            OffsetByX = Math.Log((Math.Pow(Base, Start.X) - Math.Pow(Base, End.X)) / (Start.Y - End.Y), Base);
        }
        #endregion  // Private
        #endregion  // Functions
    }
}
