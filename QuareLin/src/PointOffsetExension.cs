/*
 * Adds an extension that returns a point shifted by given X and Y amounts.
 */
using System.Windows;

namespace QuareLin
{
    public static class PointOffsetExension
    {
        public static Point GetOffset(this Point point, double X, double Y)
        {
            return new Point(point.X + X, point.Y + Y);
        }
    }
}
