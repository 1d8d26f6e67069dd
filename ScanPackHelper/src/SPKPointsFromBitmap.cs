using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Drawing.Imaging;
namespace ScanPackHelper
{
    /// <summary>
    /// Holds the source picture and the options that turn it into marking points; a fresh instance
    /// has no bitmap until one of the SetBitmap overloads runs.
    /// </summary>
    [Serializable()]
    public class SPKPointsFromBitmap
    {
        public string ImageFileName;
        public Bitmap Bmp
        {
            get;
            set;
        }
        public bool InvertColor
        {
            get;
            set;
        }
        public float Spacing
        {
            get;
            set;
        }
        public float Rotation
        {
            get;
            set;
        }


        //constructor
        public SPKPointsFromBitmap()
        {
            InvertColor = false;
            Spacing = 1.0f;
            Rotation = 0.0f;
        }
        //set bmp
        public void SetBitmap(Bitmap bmp)
        {
            Bmp = bmp;
        }
        public void SetBitmap()
        {
            try
            {
                // Any load failure leaves Bmp null, and ConvertBmp2Points then reaches its catch
                // and returns null.
                Bmp = (Bitmap)Image.FromFile(ImageFileName);
            }
            catch
            {
                Bmp = null;
            }
        }
        //convert bmp to points
        public Point_3d_type[] ConvertBmp2Points()
        {
            //storage for point
            List<Point_3d_type> plist = new List<Point_3d_type>();
            // Every failure in here, a missing tile.bmp, a null Bmp or a failed save, is swallowed
            // and comes back as null, the same result as an image with no points.
            try
            {
                //read tile image
                string spk_tile_pattern_file_path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                spk_tile_pattern_file_path += "\\" + "tile.bmp";
                // The threshold tile is read from the assembly's own folder, so tile.bmp has to
                // ship beside the binary.
                Bitmap tile_pattern_bmp = (Bitmap)Image.FromFile(spk_tile_pattern_file_path);
                //generated half tone image
                string halftone_strip_file_path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // halftone.bmp is overwritten on each call, and the points are returned only if
                // that save succeeds.
                halftone_strip_file_path += "\\" + "halftone.bmp";

                //width and height for tile image
                int tw = tile_pattern_bmp.Width;
                int th = tile_pattern_bmp.Height;

                //image to be converted
                Bitmap halftone_strip_img = new Bitmap(Bmp.Width, Bmp.Height);
                //color for converted image
                Color c_black = Color.FromArgb(0, 0, 0);
                Color c_white = Color.FromArgb(255, 255, 255);
                // The scan is row by row from the top, so the points come out in raster order: top
                // row first, left to right within each row.
                for (int y = 0; y < Bmp.Height; y++)
                {
                    for (int x = 0; x < Bmp.Width; x++)
                    {
                        //get image pixel color
                        Color orgC = Bmp.GetPixel(x, y);
                        float orgBrightness = orgC.GetBrightness();
                        //get tile image reapeatly
                        Color tileC = tile_pattern_bmp.GetPixel(x % tw, y % th);
                        float tileBrightness = tileC.GetBrightness();
                        //set half-toned strip image
                        if (orgBrightness > tileBrightness)//set white
                        {
                            halftone_strip_img.SetPixel(x, y, c_white);
                        }
                        else//set black
                        {
                            halftone_strip_img.SetPixel(x, y, c_black);
                        }

                        //gen points list
                        if (!InvertColor)
                        {
                            // The point test repeats the halftone test, so the points match the
                            // white pixels of the saved image.
                            if (orgBrightness > tileBrightness)
                            {
                                Point_3d_type pt = new Point_3d_type();
                                //set point position follow spacing
                                pt.x = (x - Bmp.Width / 2) * Spacing;
                                //because bitmap image absolute zero coordinate is at left upper conner, so I used Height - y 
                                pt.y = (Bmp.Height / 2 - y) * Spacing;
                                //rotate
                                if (Rotation != 0.0f)
                                {
                                    RotatePoint(Rotation, ref pt);
                                }
                                //save to points list
                                plist.Add(pt);
                            }
                        }
                        else //if inverted
                        {
                            // Strictly less than, so pixels equal to the tile value produce no
                            // point in either mode, and inverted output is not the exact
                            // complement of the normal output.
                            if (orgBrightness < tileBrightness)
                            {
                                Point_3d_type pt = new Point_3d_type();
                                //set point position follow spacing
                                pt.x = (x - Bmp.Width / 2) * Spacing;
                                //because bitmap image absolute zero coordinate is at left upper conner, so I used Height - y 
                                pt.y = (Bmp.Height / 2 - y) * Spacing;
                                //rotate
                                if (Rotation != 0.0f)
                                {
                                    RotatePoint(Rotation, ref pt);
                                }
                                //save to points list
                                plist.Add(pt);
                            }
                        }
                    }
                }
                //save half toned strip image
                halftone_strip_img.Save(halftone_strip_file_path, ImageFormat.Bmp);
                //check count
                if (plist.Count == 0)
                {
                    // An image with no points returns null rather than an empty array, so callers
                    // must check for null in both cases.
                    return null;
                }
                //return point array
                return plist.ToArray();
            }
            catch
            {
            }
            return null;
        }

        //rotate a point
        private void RotatePoint(float angle, ref Point_3d_type pt)
        {
            // The angle is in degrees; rotating (1, 0) by 90 gives (0, -1), which is clockwise
            // with +y pointing up.
            double angleRadians = angle * Math.PI / 180;
            double sinAngle = Math.Sin(angleRadians);
            double cosAngle = Math.Cos(angleRadians);
            double xRot = (pt.x * cosAngle) + (pt.y * sinAngle);
            double yRot = (-pt.x * sinAngle) + (pt.y * cosAngle);
            // Only x and y change; z keeps whatever value it held.
            pt.x = (float)xRot;
            pt.y = (float)yRot;
        }
    }
}
