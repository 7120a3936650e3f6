/*
 * Holds four corner points in a dictionary keyed by eTileParams values cast to int, with named
 * properties reading and writing those entries. It also has public center and vector fields that
 * this class only stores.
 */
using System.Collections.Generic;
using Dorlario.Ortho.Parser;

namespace Dorlario.Ortho
{
    public class BoundingBox
    {
        private Dictionary<int, Point3D> points;

        public double CenterX;
        public double CenterY;
        public double CenterZ;
        public double ColinearXVec;
        public double ColinearYVec;
        public double ColinearZVec;

        /// <summary>
        /// Keeps the caller's dictionary itself rather than a copy, so later changes on either side
        /// are shared. It must hold all four corner keys before any corner property is read.
        /// </summary>
        public BoundingBox(Dictionary<int, Point3D> points)
        {
            this.points = points;
        }

        /// <summary>
        /// Starts with four new Point3D corners so every corner property works straight away.
        /// </summary>
        public BoundingBox()
        {
            points = new Dictionary<int, Point3D>();
            points[(int)eTileParams.TOP_RIGHT] = new Point3D();
            points[(int)eTileParams.TOP_LEFT] = new Point3D();
            points[(int)eTileParams.BOTTOM_RIGHT] = new Point3D();
            points[(int)eTileParams.BOTTOM_LEFT] = new Point3D();
        }

        #region Properties

        public Dictionary<int, Point3D> Points
        {
            get { return points; }
            set { points = value; }
        }

        public Point3D TopRightCorner
        {
            get { return points[(int)eTileParams.TOP_RIGHT]; }
            set { points[(int)eTileParams.TOP_RIGHT] = value; }
        }

        public Point3D TopLeftCorner
        {
            get { return points[(int)eTileParams.TOP_LEFT]; }
            set { points[(int)eTileParams.TOP_LEFT] = value; }
        }

        public Point3D BottomRightCorner
        {
            get { return points[(int)eTileParams.BOTTOM_RIGHT]; }
            set { points[(int)eTileParams.BOTTOM_RIGHT] = value; }
        }

        public Point3D BottomLeftCorner
        {
            get { return points[(int)eTileParams.BOTTOM_LEFT]; }
            set { points[(int)eTileParams.BOTTOM_LEFT] = value; }
        }

        #endregion Properties
    }
}
