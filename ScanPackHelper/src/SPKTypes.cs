using System;
using System.Runtime.InteropServices;

namespace ScanPackHelper
{
    /// <summary>
    /// A 3D transform as the ScanPack calls take it by ref: a homogeneous 4x4 matrix of floats,
    /// inline, row after row. No managed code reads its elements.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Xform_3d_type
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public float[] Matrix;
    }

    /// <summary>
    /// The public subset of the laser specification filled by ScanPackLib.GetLaserDescription.
    /// </summary>
    public struct LaserDescription
    {
        public string Model;
        public string SN;
        public float MaxFreq;   // kHz
        public float MinFreq;   // kHz
        public ControlType Control;
        public float MaxPower;  // W
        public float MinPower;  // W
    }

    /// <summary>
    /// A point as MakeFloatArray flattens it: x, y, z.
    /// </summary>
    public struct Point_3D
    {
        public const int Dimension = 3;
        public float X, Y, Z;
    }

    /// <summary>
    /// A vector from Start to End, flattened by MakeFloatArray for spk_output_vectors.
    /// </summary>
    public struct LineSegment
    {
        public const int NumPoints = 2;
        public Point_3D Start, End;
    }
}
