/*
 * Computes one outer rectangle for a set of tiles lying in a common plane. CalculateBoundingValues
 * keeps only the tile corners that lie within 0.1 of no corner of another tile. It projects them
 * onto axes taken from the first tile owning such a corner, then rebuilds four corners from the
 * min and max of those plane coordinates. SetLocalParams reads those corners to derive a center
 * and a bottom-edge vector, so it runs after the corners are set.
 */
using System;
using System.Collections.Generic;
using Dorlario.Ortho.Parser;

namespace Dorlario.Ortho
{
    public static class DimensionConverter
    {
        private const int CORNER_COUNT = 4;

        public struct sBoundingRect
        {
            public double minX;
            public double minY;
            public double minZ;
            public double maxX;
            public double maxY;
            public double maxZ;
        };

        /// <summary>
        /// Returns a new BoundingBox. When the list is empty or every corner is shared, the box
        /// comes back as constructed, with no corner assigned. Each tile's four corners are
        /// compared with the four corners of every other tile, so the work grows with the square of
        /// the tile count.
        /// </summary>
        public static BoundingBox CalculateBoundingValues(List<Tile> tiles)
        {
            List<Tile> cornerTiles = new List<Tile>();
            List<Point3D> cornerPoints = new List<Point3D>();
            // One flag per corner key, reused for every tile; true means that corner coincides
            // with some corner of another tile.
            Dictionary<int, bool> isShared = new Dictionary<int, bool>();

            foreach (Tile tile in tiles)
            {
                // The flags are reset for each tile. Keys 1 to 4 must match the keys of
                // BoundingBox.Points, which is read with entry.Key below.
                isShared[(int)eTileParams.TOP_LEFT] = false;
                isShared[(int)eTileParams.TOP_RIGHT] = false;
                isShared[(int)eTileParams.BOTTOM_LEFT] = false;
                isShared[(int)eTileParams.BOTTOM_RIGHT] = false;

                foreach (Tile otherTile in tiles)
                {
                    // Skipping the tile itself matters, since each of its corners would otherwise
                    // match itself and be marked shared.
                    if (otherTile != tile)
                    {
                        foreach (var point in tile.BoundingBox.Points)
                        {
                            foreach (var otherPoint in otherTile.BoundingBox.Points)
                            {
                                // A match needs every axis to differ by less than 0.1, and any
                                // corner of the other tile counts, not only the opposite one.
                                // Example: (10, 5, 0) and (10.05, 5, 0) match, but (10.1, 5, 0)
                                // does not.
                                double EPSILON = 0.1;

                                // To determine edge corner, we compare coordinates 
                                // between all corners of all tiles.
                                // It would be perfect comparing with edge coordinates.

                                double diffX = Math.Abs(otherPoint.Value.X - point.Value.X);
                                double diffY = Math.Abs(otherPoint.Value.Y - point.Value.Y);
                                double diffZ = Math.Abs(otherPoint.Value.Z - point.Value.Z);

                                if (diffX < EPSILON && diffY < EPSILON && diffZ < EPSILON)
                                {
                                    isShared[point.Key] = true;
                                }
                            }
                        }
                    }
                }

                // Unshared corners lie on the outer edge of the tiled area. Example: two 10 by 5
                // tiles side by side share the middle edge, so two corners of each are kept, four
                // points in all.
                foreach (var entry in isShared)
                {
                    if (entry.Value == false)
                    {
                        Point3D globalCorner = tile.BoundingBox.Points[entry.Key];
                        cornerPoints.Add(globalCorner);
                        // The tile is added once per kept corner, so cornerTiles lines up with
                        // cornerPoints; only its first entry and its count are read below.
                        cornerTiles.Add(tile);
                    }
                }

            }

            BoundingBox bB = new BoundingBox();

            if (cornerTiles.Count > 0)
            {
                                
                // The first tile that owns an outline corner sets the plane: its top-left corner
                // is the origin, and its top and left edges give the axes.
                Tile tilePlaneRef = cornerTiles[0];
                // Both vectors point away from the top-left corner, so the sign is flipped for Y by
                // making beta negative. uX and uY then become unit axes pointing right and up from
                // that corner. A tile with zero width or height divides by zero here.
                Vector3D uVecX = Vector3D.Substract(tilePlaneRef.BoundingBox.TopLeftCorner, tilePlaneRef.BoundingBox.TopRightCorner);
                Vector3D uVecY = Vector3D.Substract(tilePlaneRef.BoundingBox.TopLeftCorner, tilePlaneRef.BoundingBox.BottomLeftCorner);

                Point3D ptRef = new Point3D(tilePlaneRef.BoundingBox.TopLeftCorner.X,
                                            tilePlaneRef.BoundingBox.TopLeftCorner.Y,
                                            tilePlaneRef.BoundingBox.TopLeftCorner.Z);

                double alpha = Point3D.Distance(tilePlaneRef.BoundingBox.TopRightCorner,
                                                tilePlaneRef.BoundingBox.TopLeftCorner);
                double beta = -Point3D.Distance(tilePlaneRef.BoundingBox.BottomLeftCorner,
                                               tilePlaneRef.BoundingBox.TopLeftCorner);
                

                // Plan unit vectors
                Vector3D uX = new Vector3D(uVecX.X/alpha,
                                                     uVecX.Y/alpha,
                                                     uVecX.Z/alpha);

                Vector3D uY = new Vector3D(uVecY.X/beta,
                                            uVecY.Y/beta,
                                            uVecY.Z/beta);

                // Plan coordinates
                double xMin = 99999.0;
                double yMin = 99999.0;
                double xMax = -99999.0;
                double yMax = -99999.0;

                // Each outline point is projected with dot products on uX and uY. These equal
                // in-plane coordinates only when the reference tile's edges are perpendicular, and
                // any offset along the plane's normal is dropped. The ±99999 starting values are
                // replaced as projected points are compared.
                for (int i = 0; i < cornerPoints.Count; i++)
                {
                    Point3D pt = cornerPoints[i];
                    // Substract gives pt minus ptRef, so each local coordinate is the offset from
                    // ptRef. Example: a point 10 units to the right of ptRef gives x = 10.
                    Vector3D diffVector = Vector3D.Substract(ptRef, pt);
                    double x = (diffVector.X * uX.X) + (diffVector.Y * uX.Y) + (diffVector.Z * uX.Z);
                    double y = (diffVector.X * uY.X) + (diffVector.Y * uY.Y) + (diffVector.Z * uY.Z);

                    if (x > xMax)
                        xMax = x;
                    if (y > yMax)
                        yMax = y;
                    if (x < xMin)
                        xMin = x;
                    if (y < yMin)
                        yMin = y;
                }

                // Bounding coordinates in plan
                Point2D topLeft = new Point2D(xMin, yMax);
                // Top takes the largest y and left the smallest x, giving a rectangle aligned with
                // the reference tile's edges. Example: projected points (0, 0), (0, -5), (20, 0)
                // and (20, -5) give top-left (0, 0) and bottom-right (20, -5).
                Point2D topRight = new Point2D(xMax, yMax);
                Point2D bottomLeft = new Point2D(xMin, yMin);
                Point2D bottomRight = new Point2D(xMax, yMin);


                // Rebuilding bounding box
                bB.TopLeftCorner.X = ptRef.X + topLeft.X * uX.X + topLeft.Y * uY.X;
                // Each corner returns to 3D as ptRef plus x times uX plus y times uY, using the
                // same origin and axes as the projection, so the box lies in the reference tile's
                // plane.
                bB.TopLeftCorner.Y = ptRef.Y + topLeft.X * uX.Y + topLeft.Y * uY.Y;
                bB.TopLeftCorner.Z = ptRef.Z + topLeft.X * uX.Z + topLeft.Y * uY.Z;

                bB.TopRightCorner.X = ptRef.X + topRight.X * uX.X + topRight.Y * uY.X;
                bB.TopRightCorner.Y = ptRef.Y + topRight.X * uX.Y + topRight.Y * uY.Y;
                bB.TopRightCorner.Z = ptRef.Z + topRight.X * uX.Z + topRight.Y * uY.Z;

                bB.BottomLeftCorner.X = ptRef.X + bottomLeft.X * uX.X + bottomLeft.Y * uY.X;
                bB.BottomLeftCorner.Y = ptRef.Y + bottomLeft.X * uX.Y + bottomLeft.Y * uY.Y;
                bB.BottomLeftCorner.Z = ptRef.Z + bottomLeft.X * uX.Z + bottomLeft.Y * uY.Z;

                bB.BottomRightCorner.X = ptRef.X + bottomRight.X * uX.X + bottomRight.Y * uY.X;
                bB.BottomRightCorner.Y = ptRef.Y + bottomRight.X * uX.Y + bottomRight.Y * uY.Y;
                bB.BottomRightCorner.Z = ptRef.Z + bottomRight.X * uX.Z + bottomRight.Y * uY.Z;
            }

            return bB;
        }

        // Initialization related to Dimension
        public static void SetLocalParams(ref BoundingBox bB)
        {
            // The center is the midpoint of the top-left to bottom-right diagonal. Example: (0, 5,
            // 0) and (20, 0, 0) give (10, 2.5, 0). The corners must already be set, and results
            // are written into the box passed by reference.
            bB.CenterX = (bB.TopLeftCorner.X + bB.BottomRightCorner.X) / 2.0;
            bB.CenterY = (bB.TopLeftCorner.Y + bB.BottomRightCorner.Y) / 2.0;
            bB.CenterZ = (bB.TopLeftCorner.Z + bB.BottomRightCorner.Z) / 2.0;

            // The Colinear values form the bottom edge vector from bottom-left to bottom-right,
            // not scaled to length one; a 20-unit bottom edge along X gives (20, 0, 0).
            bB.ColinearXVec = (bB.BottomRightCorner.X - bB.BottomLeftCorner.X);
            bB.ColinearYVec = (bB.BottomRightCorner.Y - bB.BottomLeftCorner.Y);
            bB.ColinearZVec = (bB.BottomRightCorner.Z - bB.BottomLeftCorner.Z);
        }
    }
}
