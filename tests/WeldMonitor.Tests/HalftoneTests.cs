using System.Drawing;
using System.Drawing.Imaging;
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
            // The threshold tile, at the path the code builds beside ScanPackHelper.dll: dark, then light.
            using (Bitmap tile = Gray(new[,] { { 64, 192 } }))
                tile.Save(Path.GetDirectoryName(typeof(SPKPointsFromBitmap).Assembly.Location) + "\\" + "tile.bmp", ImageFormat.Bmp);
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
        public void PixelsBrighterThanTheTileBecomePointsAndInvertingGivesTheOthers()
        {
            SPKPointsFromBitmap halftone = new SPKPointsFromBitmap { Spacing = 2 };
            halftone.SetBitmap(Gray(new[,] { { 128, 128, 255, 0 }, { 0, 255, 128, 128 } }));

            // Centre at (width/2, height/2), y up, raster order.
            Assert.Equal("-4,2 0,2 -2,0 0,0", Points(halftone.ConvertBmp2Points()));

            halftone.InvertColor = true;
            Assert.Equal("-2,2 2,2 -4,0 2,0", Points(halftone.ConvertBmp2Points()));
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
