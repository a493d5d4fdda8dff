/*
 * Holds the settings for one slideshow run: the target screen size (1366x768 by default), the
 * output directory, which info lines to draw and in what order, and the InmuebleNoImage bytes.
 */
using System.Collections.Generic;

namespace SolraRix.DorleVanTV
{
    public class TV_arg
    {
        public int TargetScreenWidth = 1366;
        public int TargetScreenHeight = 768;
        private string DorleVanDirectory;
        public byte[] InmuebleNoImage = null;
        public List<Info> Info = new List<Info>();

        public TV_arg(string directory_path)
        {
            this.TargetScreenWidth = 1366;
            this.TargetScreenHeight = 768;

            this.SetDirectory(directory_path);
        }

        public string Directory { get { return this.DorleVanDirectory; } }
        private void SetDirectory(string directory_path) { this.DorleVanDirectory = directory_path; }

        /// <summary>
        /// Copies the sizes and the directory, but the Info list and the byte array stay the same
        /// objects as in the original.
        /// </summary>
        internal TV_arg Clone()
        {
            TV_arg ret = new TV_arg(this.Directory);
            ret.TargetScreenHeight = this.TargetScreenHeight;
            ret.TargetScreenWidth = this.TargetScreenWidth;
            ret.Info = this.Info;
            ret.InmuebleNoImage = this.InmuebleNoImage;

            return ret;
        }
    }
}
