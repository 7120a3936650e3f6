/*
 * A map tile: its corner points stored under integer keys, a bounding box built from them, the
 * image name and path, and a decal id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Dorlario.Ortho
{
	public class Tile
	{
		private Dictionary<int, Point3D>	points;
		
		public BoundingBox					boundingBox;

		private string	imgName;
		private string	imgPath;
		
		private int	decalID;

		/// <summary>
		/// Leaves points and the bounding box null.
		/// </summary>
		public Tile()
		{	
		}

		public Tile(Dictionary<int, Point3D> points)
		{
			this.points = points;
			boundingBox = new BoundingBox(points);
		}

		public string ImgName
		{
			get { return imgName; }
			set { imgName = Path.GetFileName(value); }
		}

		public string ImgPath
		{
			get { return imgPath; }
			set
			{
				// One leading "./" or ".\" is removed and forward slashes become backslashes, so
				// "./img/a.png" is stored as "img\a.png".
				if (value.StartsWith("./") || value.StartsWith(".\\"))
				{
					value = value.Remove(0, 2);
				}

				if(value.Contains("/"))
				{
					value = value.Replace('/','\\');
				}

				imgPath = value;
			}
		}

		public BoundingBox BoundingBox
		{
			get { return boundingBox; }
			set { boundingBox = value; }
		}

		public int DecalID
		{
			get { return decalID; }
			set { decalID = value; }
		}
	}
}
