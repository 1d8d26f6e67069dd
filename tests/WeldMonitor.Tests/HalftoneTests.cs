using System.Drawing;
using System.IO;
using System.Linq;
using ScanPackHelper;
using Xunit;

namespace WeldMonitor.Tests
{
    public class HalftoneTests
    {
        public HalftoneTests()
        {
            // The shipped tile beside ScanPackHelper.dll, copied to the path the code builds from
            // the loaded (shadow) copy of the DLL; on Linux that name ends in "\tile.bmp".
            string shipped = Path.Combine(Path.GetDirectoryName(new System.Uri(typeof(SPKPointsFromBitmap).Assembly.CodeBase).LocalPath), "tile.bmp");
            string read = Path.GetDirectoryName(typeof(SPKPointsFromBitmap).Assembly.Location) + "\\" + "tile.bmp";
            if (shipped != read)
            {
                File.Copy(shipped, read, true);
            }
        }

        // levels[row, column]
        static Bitmap Gray(int[,] levels)
        {
            Bitmap bmp = new Bitmap(levels.GetLength(1), levels.GetLength(0));
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    bmp.SetPixel(x, y, Color.FromArgb(levels[y, x], levels[y, x], levels[y, x]));
            return bmp;
        }

        static string Points(Point_3d_type[] points)
        {
            return string.Join(" ", points.Select(p => p.x + "," + p.y));
        }

        [Fact]
        public void PixelsBrighterThanTheShippedTileBecomePointsAndInvertingGivesTheOthers()
        {
            // Mid grey over the 4x4 Bayer tile (levels 8, 24, ... 248): the eight cells darker than
            // 128 give points, in the tile's dither pattern.
            SPKPointsFromBitmap halftone = new SPKPointsFromBitmap();
            halftone.SetBitmap(Gray(new[,] { { 128, 128, 128, 128 }, { 128, 128, 128, 128 }, { 128, 128, 128, 128 }, { 128, 128, 128, 128 } }));

            // Centre at (width/2, height/2), y up, raster order.
            Assert.Equal("-2,2 0,2 -1,1 1,1 -2,0 0,0 -1,-1 1,-1", Points(halftone.ConvertBmp2Points()));

            halftone.InvertColor = true;
            Assert.Equal("-1,2 1,2 -2,1 0,1 -1,0 1,0 -2,-1 0,-1", Points(halftone.ConvertBmp2Points()));
        }

        [Fact]
        public void AnImageThatCannotBeLoadedGivesNull()
        {
            SPKPointsFromBitmap halftone = new SPKPointsFromBitmap { ImageFileName = "no-such-image.bmp" };
            halftone.SetBitmap();

            Assert.Null(halftone.ConvertBmp2Points());
        }
    }
}
