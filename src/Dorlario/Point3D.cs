/*
 * Mutable 3D point that defaults to the origin; Distance is the Euclidean length, so (0,0,0) to
 * (1,2,2) gives 3.
 */
using System;

namespace Dorlario
{
	public class Point3D
	{
		public Point3D()
		{
			X = 0;
			Y = 0;
			Z = 0;
		}

		public Point3D(double _X, double _Y, double _Z)
		{
			X = _X;
			Y = _Y;
			Z = _Z;
		}

		public static double Distance (Point3D p1, Point3D p2)
		{
			return Math.Sqrt(
				Math.Pow (p2.X - p1.X, 2) + 
				Math.Pow (p2.Y - p1.Y, 2) +
				Math.Pow (p2.Z - p1.Z, 2));
		}

		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
	}
}
