/*
 * Holds the result of parsing one file: the bounding box, the tile list and the file's name, path
 * and folder, each read and written through a plain property.
 */
using System;
using System.Collections.Generic;

namespace Dorlario.Ortho
{
    public class Infos
    {
        /// <summary>
        /// Public, and also reachable through the BoundingBox property; both reach the same field.
        /// </summary>
        public BoundingBox boundingBox;
        private List<Tile> tiles;
        private String fileName;
        private String filePath;
        private String folderPath;

        /// <summary>
        /// The box and the tile list start non-null and empty, while the three strings stay null
        /// until set.
        /// </summary>
        public Infos()
        {
            this.boundingBox = new BoundingBox();
            this.tiles = new List<Tile>();
        }

        public BoundingBox BoundingBox
        {
            get { return this.boundingBox; }
            set { this.boundingBox = value; }
        }

        public List<Tile> Tiles
        {
            get { return this.tiles; }
            set { this.tiles = value; }
        }

        public String FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        public String FilePath
        {
            get { return this.filePath; }
            set { this.filePath = value; }
        }

        public String FolderPath
        {
            get { return this.folderPath; }
            set { this.folderPath = value; }
        }
    }
}
