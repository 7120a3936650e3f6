/*
 * Mutable 2D point that defaults to the origin; Distance is Euclidean, so (0,0) to (3,4) gives 5.
 */
using System;

namespace Dorlario
{
	public class Point2D
	{
		public Point2D()
		{
			X = 0;
			Y = 0;
		}

		public Point2D(double _X, double _Y)
		{
			X = _X;
			Y = _Y;
		}

		public static double Distance (Point2D p1, Point2D p2)
		{
			return Math.Sqrt(
				Math.Pow (p2.X - p1.X, 2) +
				Math.Pow (p2.Y - p1.Y, 2));
		}

		public double X { get; set; }
		public double Y { get; set; }
	}
}
