/*
 * Mutable 3D vector; Substract returns p2 minus p1, so p1 (1,1,1) and p2 (4,5,6) give (3,4,5).
 */
namespace Dorlario
{
	public class Vector3D
	{
		public Vector3D()
		{
			X = 0;
			Y = 0;
			Z = 0;
		}

		public Vector3D(double _X, double _Y, double _Z)
		{
			X = _X;
			Y = _Y;
			Z = _Z;
		}

		public static Vector3D Substract (Point3D p1, Point3D p2) 
		{
			return new Vector3D(p2.X - p1.X,p2.Y - p1.Y,p2.Z - p1.Z);
		}

		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
	}
}
