/*
 * Exposes LaserLib.dll and ScanPack.dll, plus a few Kernel32 and version.dll functions, to C#
 * through P/Invoke, together with the structs and enums those native calls read and fill and a
 * handful of managed helpers. Most native calls take a uint sync-domain handle first and return a
 * uint status, while results come back through ref structs, ref scalars or fixed-size Bag buffers
 * that pair a capacity argument with a returned count. GetLaserDescription wraps the private
 * GetLaserType. FloatArray2Point3d and MakeFloatArray reshape coordinates into the array types
 * spk_output_points and spk_output_vectors take. ScanPackDllFilePath reports where the loaded
 * ScanPack.dll lives, and VALUES_PER_VECTOR is the only managed static state.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace ScanPackHelper
{
   /// <summary>
   /// Holds no instance state; every member is static, so native calls go straight through the
   /// runtime marshaller with no wrapper object to create or dispose. Each DllImport resolves its
   /// DLL by bare name on first use, through the standard Windows library search.
   /// </summary>
   public static class ScanPackLib
   {
      /// <summary>
      /// Number of floats describing one line segment: points per segment times coordinates per
      /// point, computed once when the class is first initialized. MakeFloatArray uses it as the
      /// offset between consecutive segments, so segment i starts at element i * VALUES_PER_VECTOR;
      /// with two points of three coordinates that is 6, which puts segment 2 at element 12.
      /// </summary>
      public static int VALUES_PER_VECTOR = LineSegment.NumPoints * Point_3D.Dimension;

      /// <summary>
      /// None of the laser-control imports here pass strings, so the Ansi CharSet has no effect on
      /// them; it matters only for imports with string parameters such as spk_copy_file,
      /// spk_check_scanner and CheckScanner.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint InitLaserLIB();

      /// <summary>
      /// The current setting is written into u, which must already hold a value because it is
      /// passed by ref; the uint return is the library's status code, separate from the value read.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint GetUnits(ref uint u);

      /// <summary>
      /// GetUnits and SetUnits take no sync-domain handle, unlike the laser calls that follow.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint SetUnits(
                             uint u);

      /// <summary>
      /// LASER_SELECT is an int-based enum, so it crosses the boundary as a 32-bit integer holding
      /// one of the codes 0 through 4.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint EnableLaser(
                             uint sdh,
                             LASER_SELECT Laser);

      /// <summary>
      /// Unlike EnableLaser and TurnOnLaser, the disable and turn-off calls take only the handle,
      /// with no LASER_SELECT argument.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint DisableLaser(
                             uint sdh);

      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint TurnOnLaser(
                             uint sdh, 
                             LASER_SELECT Laser );

      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint TurnOffLaser(
                             uint sdh);

      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint InitScanner(
                             uint sdh);

      /// <summary>
      /// Kept private because its struct is private; callers use GetLaserDescription instead, which
      /// copies the fields of interest into a LaserDescription.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi) ]
      private static extern uint GetLaserType(
                             uint sdh,
                             ref Laser_specification_type laserSpec);

      /// <summary>
      /// Creates a zeroed Laser_specification_type, lets GetLaserType fill it by ref, then copies
      /// model, serial number, frequency range, control type and power range into a new
      /// LaserDescription, and returns the native status unchanged. The copy happens whatever the
      /// status is, so after a failed call lDescr still gets a description built from whatever the
      /// struct holds; check the return value before relying on it. Type, PulseWidthNs, Guide,
      /// pulse energy, M2, wavelength, duty and the reserved fields are marshalled but not passed
      /// on.
      /// </summary>
      public static uint GetLaserDescription(uint sdh, out LaserDescription lDescr)
      {
         Laser_specification_type specType = new Laser_specification_type();
         uint result = GetLaserType(sdh, ref specType);

         LaserDescription d  = new LaserDescription();
         d.Model    = specType.Model;
         d.SN       = specType.SN;
         d.MaxFreq  = specType.MaxFreqKHz;
         d.MinFreq  = specType.MinFreqKHz;
         // Control is a plain int; the cast to ControlType does not check that the value is a
         // defined member, so an unknown code passes through as a bare number.
         d.Control  = (ControlType)specType.Control;
         d.MaxPower = specType.MaxPowerW;
         d.MinPower = specType.MinPowerW;
         // The out parameter is assigned only after every field is set, so lDescr is definitely
         // assigned on return, as C# requires for out.
         lDescr     = d;

         return result;
      }

      /// <summary>
      /// Consecutive codes, not bit flags, so pass exactly one. OR-ing GUIDE (1) with FOCUS (2)
      /// gives 3, which is already FOCUS_WITHOUT_GUIDE.
      /// </summary>
      public enum LASER_SELECT
      {
         MAIN    = 0x0000,
         GUIDE   = 0x0001,
         FOCUS   = 0x0002,
         FOCUS_WITHOUT_GUIDE   = 0x0003,
         GUIDE_WITHOUT_FOCUS   = 0x0004,}

      /// <summary>
      /// Single-bit values that can be OR-ed together, for example DIS_STAGE_A | ROTARY_SEL_GP1 =
      /// 0x21. Bits 0x2 and 0x8 have no member here.
      /// </summary>
      public enum ROTARY_CONFIG
      {
         DIS_STAGE_A = 0x0001,
         DIS_STAGE_C = 0x0004,
         ROTARY_SEL_GP0 = 0x0010,
         ROTARY_SEL_GP1 = 0x0020
      }

      /// <summary>
      /// Bit masks in two groups: the low byte selects stages and job behaviour, and bits 16 to 22
      /// request waits. The enum is int-based and has no [Flags] attribute, so combine members and
      /// cast the result before storing it in a uint field, for example (uint)(USE_STAGE_A |
      /// STAGE_MASTER) = 0x11.
      /// </summary>
      public enum COORDINATI0N_FLAGS
      {
         /// <summary>
         /// The three WAIT_INVIEW values equal WAIT_EVENT_TYPES.IN_VIEW_X/Y/Z, and the three
         /// WAIT_POS_RESET values equal WAIT_EVENT_TYPES.ENC_RESET_A/B/C, bit for bit.
         /// </summary>
         WAIT_INVIEW_X     = 0x00010000,
         WAIT_INVIEW_Y     = 0x00020000,
         WAIT_INVIEW_Z     = 0x00040000,
         WAIT_POS_RESET_A  = 0x00100000,
         WAIT_POS_RESET_B  = 0x00200000,
         WAIT_POS_RESET_C  = 0x00400000,
         USE_STAGE_A       = 0x00000001,  /* in coordination mode only, use Stage A */
         USE_STAGE_B       = 0x00000002,  /* in coordination mode only, use Stage B */
         USE_STAGE_C       = 0x00000004,  /* in coordination mode only, use Stage C */
         STAGE_MASTER      = 0x00000010,  /* Stage is master for X,Y */
         RETURN_TO_ZERO    = 0x00000020,  /* Return Stages to Zero at end of job */
         REORDER_EXECUTION = 0x00000040,  /* Reorder execution for shorter in view times */
         AUTO_RESET_TRACK  = 0x00000080,  /* Issue a spk_reset_tracking on click start (laser on) */
      };

      /// <summary>
      /// Bits 0 to 7 describe the stage hardware interface, and bits 16 to 20 cover initialization
      /// at job start and encoder simulation. Members combine with |, for example OUTPUT_EN |
      /// PULSE_DIR = 0x18.
      /// </summary>
      public enum STAGE_CONFIG
      {
         HOME_POLARITY    = 0x00000001,  /* Invert Home Polarity */
         HOME_SINGE_ENDED = 0x00000002,  /* Single ended Home switch */
         DIRECTION        = 0x00000004,  /* Stage direction sense */
         OUTPUT_EN        = 0x00000008,  /* Enable output to stage. 1 = enabled */
         PULSE_DIR        = 0x00000010,  /* 0 = CW/CCW, 1 = Pulse & Diriection */
         CC_CCW           = 0x00000020,  /* 0 = CCW = Positive. 1 = CW = Positive (for CW/CCW only) */
         CLEAR_EN         = 0x00000040,  /* Positive edge is active clear command */
         AUTO_WRAP        = 0x00000080,  /* 0 = Target position maintains sign with wrap, 1 = Target position is always positive or zero */
         AUTO_INIT_STAGES = 0x00010000,  /* Automatically initialize stages (home, move to zero) at start of job. */
         AUTO_CLR_STAGES  = 0x00020000,  /* Automatically clear any stage error conditions during initialization. (Causes failure if stage in error) */
         FORCE_INIT_STAGES= 0x00040000,  /* Force stages to be initialized with every job. */
         FIRST_INIT_STAGES= 0x00080000,  /* Initialize stages only on first job. */
         SIMULATE_ENCOD   = 0x00100000   /* Generate simulated encoder counts */
      };

      /// <summary>
      /// Plain sequential codes 0 to 4, of which one is chosen, unlike the flag enums around it.
      /// Zero, the default value of an unset uint field, is COORDINATION_OFF.
      /// </summary>
      public enum COORDINATI0N_MODE
      {
         COORDINATION_OFF = 0,
         STAGE_TRACKING   = 1,
         ROBOT_TRACKING   = 2,
         ROBOT_STATIONARY = 3,
         STAGE_AUTO       = 4
      }

      /// <summary>
      /// Single-bit masks: XY_POSITION through INTERLK_OK occupy bits 0 to 5, GPI0 and GPI1 bits 8
      /// and 9, the in-view, coord-done and encoder-reset events bits 16 to 22, and the move-done
      /// events bits 24 to 26. They OR into one value, for example TIMER | GPI0 = 0x102, which must
      /// be cast to uint for the uint parameters here.
      /// </summary>
      public enum WAIT_EVENT_TYPES
      {
         XY_POSITION     = 0x00000001,  /* 2D Position Mask */
         TIMER           = 0x00000002,  /* Time Mask */
         START           = 0x00000004,  /* Rising Edge: high=enable, low=disable */
         STOP_           = 0x00000008,  /* Rising Edge: high=enable, low=disable */
         POWEROK         = 0x00000010,  /* Rising Edge: high=enable, low=disable */
         INTERLK_OK      = 0x00000020,  /* Rising Edge: high=enable, low=disable */
         GPI0            = 0x00000100,  /* Rising Edge: high=enable, low=disable */
         GPI1            = 0x00000200,  /* Rising Edge: high=enable, low=disable */
         IN_VIEW_X       = 0x00010000,  /* Rising Edge: high=enable, low=disable */
         IN_VIEW_Y       = 0x00020000,  /* Rising Edge: high=enable, low=disable */
         IN_VIEW_Z       = 0x00040000,  /* Rising Edge: high=enable, low=disable */
         COORD_DONE      = 0x00080000,  /* Rising Edge: high=enable, low=disable */
         ENC_RESET_A     = 0x00100000,  /* Rising Edge: high=enable, low=disable: Set encoder counts to 0 */
         ENC_RESET_B     = 0x00200000,  /* Rising Edge: high=enable, low=disable: Set encoder counts to 0 */
         ENC_RESET_C     = 0x00400000,  /* Rising Edge: high=enable, low=disable: Set encoder counts to 0 */
         MOVE_DONE_A     = 0x01000000,  /* Level: high=enable, low=disable: Move has completed */
         MOVE_DONE_B     = 0x02000000,  /* Level: high=enable, low=disable: Move has completed */
         MOVE_DONE_C     = 0x04000000,  /* Level: high=enable, low=disable: Move has completed */
      };

      /// <summary>
      /// Fills a Laser_Status_Record in place; Message can hold at most 79 ANSI characters because
      /// of its 80-byte fixed buffer.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint GetLaserStatus(
                             uint sdh,
                             ref Laser_Status_Record status);

      /// <summary>
      /// Marker_Config is passed by value, so the native side receives a copy and any change it
      /// makes there is not seen; Config_Data and Config_Status are passed by ref and can be read
      /// back after the call.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint ConfigVectors(
                            uint sdh,
                            Marker_Config MConfig,
                            ref Config_Data Data,
                            ref Config_Status Report);

      /// <summary>
      /// Same entry point with the report typed as IntPtr, so a caller can pass a raw pointer such
      /// as IntPtr.Zero instead of marshalling the 1,076-byte Config_Status.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint ConfigVectors(
                            uint sdh,
                            Marker_Config MConfig,
                            ref Config_Data Data,
                            IntPtr Report);

      /// <summary>
      /// Reads into the same Config_Data and Config_Status pair that ConfigVectors uses, with no
      /// Marker_Config argument.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint GetVectorConfig(
                            uint sdh,
                            ref  Config_Data Data,
                            ref  Config_Status Report);

      /// <summary>
      /// Mirrors ConfigVectors: the same by-value Marker_Config, and the same two overloads for the
      /// report, by ref or as IntPtr.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint ConfigPoints(
                            uint sdh,
                            Marker_Config MConfig,
                            ref Config_Data Data,
                            ref Config_Status Report);

      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint ConfigPoints(
                            uint sdh,
                            Marker_Config MConfig,
                            ref Config_Data Data,
                            IntPtr Report);

      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint GetPointConfig(
                            uint sdh,
                            ref  Config_Data Data,
                            ref  Config_Status Report);

      /// <summary>
      /// Windows matches DLL names without regard to case, so the LaserLIB.dll spelling used from
      /// here on loads the same module as LaserLib.dll above.
      /// </summary>
      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint SoftwareReset();

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint GetFocusCheckPosition(
                             uint sdh,
                             ref Point_3d_type p);

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint GetJobEventHandle(
                             uint syncDomain,
                             ref uint h);

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint ConfigVectWeld(
                             uint syncdomain,
                             ref Weld_Config_Data data);

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint ConfigPointWeld(
                             uint syncdomain,
                             ref Weld_Point_Config_Data data);

      /// <summary>
      /// laser_table_in goes to native code as a plain C array whose element count is passed
      /// separately, since native code cannot see the managed length. Entries come back through a
      /// Laser_Table_Entry_Bag of fixed Size 8. laser_table_out_size describes that capacity, and
      /// laser_table_out_count receives the count the native side writes.
      /// </summary>
      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint ConfigVectorsScan(
                             uint syncdomain,
                             ref Scan_Vectors_Config_Data data,
                             Laser_Table_Entry[] laser_table_in,
                             int laser_table_in_count,
                             ref Laser_Table_Entry_Bag laser_table_out,
                             uint laser_table_out_size,
                             ref uint laser_table_out_count);

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint ConfigPointsScan(
                             uint syncdomain,
                             ref Scan_Points_Config_Data data);

      /// <summary>
      /// Get, Set and Save share one signature, so the compiler cannot tell them apart by argument;
      /// the entry point name alone distinguishes them.
      /// </summary>
      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint GetRotaryConfig(
                             uint syncdomain,
                             ref Rotary_Config_type data );

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint SetRotaryConfig(
                             uint syncdomain,
                             ref Rotary_Config_type data );

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint SaveRotaryConfig(
                             uint syncdomain,
                             ref Rotary_Config_type data );

      /// <summary>
      /// Three overloads of one entry point: both structs by ref, or an IntPtr in place of either
      /// one. Overload resolution picks by argument type, so passing IntPtr.Zero for the transform
      /// or the rotary config selects the matching pointer variant.
      /// </summary>
      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint SaveStageTransform(
                             uint syncdomain,
                             ref Xform_3d_type T,
                             ref Rotary_Config_type R );

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint SaveStageTransform(
                             uint syncdomain,
                             IntPtr T,
                             ref Rotary_Config_type R );

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint SaveStageTransform(
                             uint syncdomain,
                             ref Xform_3d_type T,
                             IntPtr R );

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint HomeOrclearStages(
                             uint syncdomain,
                             uint stages );

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint GetStage2WorldXform(
                             uint syncDomain,
                             ref Xform_3d_type xForm);

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint SetStage2WorldXform(
                             uint syncDomain,
                             ref Xform_3d_type xForm);

      /// <summary>
      /// First import from ScanPack.dll. The spk_ functions from here on come from that DLL, while
      /// a few LaserLib calls such as MoveStage, GetSpecialMode and CheckScanner are interleaved
      /// below.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_stage_position(
                                   uint syncDomain,
                                   ref Point_3d_type stage_pt
                                   );

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_stage_position(
                                   uint syncDomain,
                                   ref Point_3d_type stage_pt
                                   );

      /// <summary>
      /// stageId picks one stage by number, unlike the init, turn-off and clear-count calls, which
      /// take a stageSelectMask.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_stage_parameters(
                              uint syncDomain,
                              uint stageId,
                              ref Stage_params_type pValue
                              );

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_stage_parameters(
                              uint syncDomain,
                              uint stageId,
                              ref Stage_params_type pValue
                              );

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_init_stage(
                                uint syncDomain,
                                uint stageSelectMask);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_turn_off_stage(
                                uint syncDomain,
                                uint stageSelectMask);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_wait_stage_done( uint syncDomain );

      /// <summary>
      /// Same signature as LaserLib's GetStage2WorldXform above, but bound to ScanPack.dll.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_stage_2_world_xform(
                                uint syncDomain,
                                ref Xform_3d_type pXform);
      
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_stage_2_world_xform(
                                uint syncDomain,
                                ref Xform_3d_type pXform);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_stage_status(
                                uint syncDomain,
                                uint stageId,
                                ref Stage_status_type status);

      /// <summary>
      /// Reads or writes the whole Coordination_params_type in one call, so to change one field a
      /// caller reads the struct first and writes it back, keeping the fields it does not touch.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_coordination_parameters(
                                uint syncDomain,
                                ref Coordination_params_type pCoordination);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_coordination_parameters(
                                uint syncDomain,
                                ref Coordination_params_type pCoordination);

      /// <summary>
      /// The in-view window, its hysteresis, the field size and, further down, the canvas size all
      /// travel as a Linesegment_type by ref.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_in_view(
                                uint syncDomain,
                                ref Linesegment_type pView);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_in_view(
                                uint syncDomain,
                                ref Linesegment_type pView);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_in_view_hysteresis(
                                uint syncDomain,
                                ref Linesegment_type pView);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_in_view_hysteresis(
                                uint syncDomain,
                                ref Linesegment_type pView);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_field_size(
                                uint syncDomain,
                                ref Linesegment_type pView);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_clear_stage_count(
                                uint syncDomain,
                                uint stageSelectMask);

      /// <summary>
      /// Velocity is given as a point in world coordinates with a single acceleration float,
      /// whereas spk_move_stage below takes a target point plus scalar accel and velocity.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_jog_stage(
                                uint syncDomain,
                                float accel,
                                ref Point_3d_type pVelocity_in_world_coord);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_move_stage(
                                uint syncDomain,
                                float accel,
                                float velocity,
                                ref Point_3d_type stage_pt );

      /// <summary>
      /// LaserLib counterpart of spk_move_stage that takes only the target point, with no
      /// acceleration or velocity arguments.
      /// </summary>
      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint MoveStage(
                             uint sdh,
                             ref Point_3d_type stage_pt);

      /// <summary>
      /// Targets one stage by stageId with an integer Position, unlike the float point used by
      /// spk_move_stage.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_move_axis(
                                uint syncDomain,
                                uint stageId,
                                float accel,
                                float velocity,
                                int Position );

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_jog_axis(
                                uint syncDomain,
                                uint stageId,
                                float accel,
                                float velocity );

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_job_id(
                                uint syncDomain,
                                uint id);

      /// <summary>
      /// Focus and guide power are passed as unsigned integers, not as floats.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_focus_power(
                                uint syncDomain,
                                uint power);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_guide_power(
                                uint syncDomain,
                                uint power);

      /// <summary>
      /// The trajectory calls form a group: clear takes only the handle, add passes one transform
      /// with a double time and uint flags, and get passes a time in and receives a transform and
      /// flags by ref.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_clear_work_2_world_xform_trajectory(
                                uint syncDomain);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_add_work_2_world_xform_trajectory_point(
                                uint syncDomain,
                                ref Xform_3d_type xform,
                                double time,
                                uint flags);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_work_2_world_xform_trajectory_xform(
                                uint syncDomain,
                                ref Xform_3d_type xform,
                                double time,
                                ref uint flags);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_work_2_world_xform(uint syncDomain, ref Xform_3d_type xform);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_work_2_world_xform(uint syncDomain, ref Xform_3d_type xform);

      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint GetSpecialMode(ref uint u);

      [ DllImport("LaserLib.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint SetSpecialMode(uint u);

      /// <summary>
      /// Fills a VersionInfoBag of Size (32) entries. vi_array_length states that capacity to the
      /// native side, and p_num_items receives the number of entries written.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_version_information(
                                   uint syncDomain,
                                   ref VersionInfoBag v_info,
                                   uint  vi_array_length,
                                   ref uint p_num_items);

      /// <summary>
      /// The setter takes the parameters as an IntPtr, while the getter below uses ref
      /// Servo_params_type. To set from a struct, marshal it into unmanaged memory first, for
      /// example with Marshal.AllocHGlobal and Marshal.StructureToPtr, and free that memory after
      /// the call.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_servo_parameters(
                                   uint syncDomain,
                                   uint ServoID,
                                   IntPtr pServoParams);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_servo_parameters(
                                   uint syncDomain,
                                   uint ServoID,
                                   ref Servo_params_type pServoParams);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_open();

      /// <summary>
      /// Because of CharSet.Ansi, the three strings are marshalled as null-terminated ANSI copies,
      /// so characters outside the system code page do not survive. direction passes as its enum's
      /// underlying integer.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_copy_file(
                                   uint syncDomain,
                                   string filename,
                                   string local_path,
                                   string remote_path,
                                   CopyDirection direction
                                   );
    
      /// <summary>
      /// Each string in SyncDomainInformation comes back cut to at most 39 characters by its
      /// 40-byte fixed buffer.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_sync_domain_info(
                                   uint syncDomain,
                                   ref  SyncDomainInformation info);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_check_sync_domain(
                                   uint syncDomain,
                                   ref uint status);

      /// <summary>
      /// The scanner check exists in both DLLs with the same string and ref uint shape; name goes
      /// out as ANSI text and status is written through ref.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_check_scanner(
                                   string name,
                                   ref  uint status);

      [ DllImport("LaserLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint CheckScanner(
                                   string name,
                                   ref uint status);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_close();

      /// <summary>
      /// Passes pName as ANSI text and receives a uint through pSyncDomain.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_sync_domain(
                                   string pName,
                                   ref uint pSyncDomain);

      /// <summary>
      /// Both overloads bind to the same native symbol. P/Invoke does not check argument lists, so
      /// exactly the arguments of the overload the compiler picks are pushed.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_sync_domain_descriptor(
                                   uint syncDomain,
                                   String pName,
                                   ref uint pSyncDomain);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_sync_domain_descriptor(
                                   uint syncDomain,
                                   ref SyncDomainDescriptor xxx);

      /// <summary>
      /// sdds_length gives the capacity, matching SyncDomainDescriptorBag.Size (256), and
      /// p_num_sdds receives the number filled. At 164 bytes per descriptor the whole buffer is
      /// 41,984 bytes.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_sync_domains(
                                   ref SyncDomainDescriptorBag sdds,
                                   uint sdds_length,
                                   ref uint p_num_sdds);

      /// <summary>
      /// [In, Out] copies the floats in and any native changes back into the same managed array; a
      /// float array is blittable, so the marshaller pins it rather than copying. vectorCount is
      /// passed separately from the array length.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_output_vectors(uint syncDomain,
                                                   [In, Out] float[] vectors,
                                                   int vectorCount);

      /// <summary>
      /// Point_3d_type[] is passed as a pointer to its first element. FloatArray2Point3d builds
      /// this array type from a flat x, y, z float list.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet = CharSet.Ansi) ]
      public static extern uint spk_output_points(uint syncDomain,
                                                  Point_3d_type[] points,
                                                  int pointCount);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_exit_output(uint syncDomain);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_abort_output(uint syncDomain);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_clear_exit(uint syncDomain);

      /// <summary>
      /// Two overloads of spk_park: the float[] one passes a pointer to the first array element,
      /// and the ref Point_3d_type one passes a pointer to a single struct. Rate is a float in
      /// both.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=
         System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_park(uint syncDomain,
                                         float Rate,
                                         float[] points);

      [ DllImport("ScanPack.dll", CharSet=
         System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_park(uint syncDomain,
                                         float Rate,
                                         ref Point_3d_type park_pt);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_wait(uint syncDomain, float wait_time);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_reset_tracking(uint syncDomain);

      /// <summary>
      /// Fills a Bridge_status_t, whose explicit Sequential and Ansi layout matches what the other
      /// structs here get by default.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_sync_domain_status(uint syncDomain,
                                                           ref Bridge_status_t bridgeStatus);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_reset_bridge(uint syncDomain);
   
      /// <summary>
      /// Same capacity and count pattern as the other Bags: each SyncDomainNames entry is an
      /// 80-byte name plus five uints, 100 bytes, so 256 entries take 25,600 bytes.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_sync_domain_names(
                                      ref SyncDomainNamesBag sync_domains,
                                      uint sync_domains_length,
                                      ref uint p_num_sync_domains );

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_close_sync_domain(uint sdh); 

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_lock_sync_domain(uint sdh); 

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_unlock_sync_domain(uint sdh); 

      /// <summary>
      /// ScannerFileBag holds 256 entries of 96 bytes; files_length gives that capacity and
      /// p_num_files receives the count written.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_scanner_file_list(uint sdh,
                                                      ref ScannerFileBag files,
                                                      uint files_length,
                                                      ref uint p_num_files); 

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_scanner_file_remove(uint sdh,
                                                        string file_name); 

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_canvas_size(uint sdh,
                                                    ref Linesegment_type pSize); 

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_port_a(uint sdh,
                                               uint Location,
                                               ref uint pvalue); 

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_port_b(uint sdh,
                                               uint Location,
                                               ref uint pvalue); 

      /// <summary>
      /// Port C is driven through separate set and clear calls, each taking a uint Mask of bits.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_port_c(uint sdh,
                                               uint Mask); 

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_clear_port_c(uint sdh,
                                                 uint Mask); 

      /// <summary>
      /// Event is a uint; WAIT_EVENT_TYPES members must be cast to uint to be passed here, since
      /// the enum is int-based.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_wait_on_event(uint sdh,
                                                      uint Event); 

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_object_xform(uint sdh,
                                                     ref Xform_3d_type pXform); 

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_object_xform(uint sdh,
                                                     ref Xform_3d_type pXform); 

      /// <summary>
      /// Unlike most imports here, spk_get_temp and spk_get_photo return int, so their status comes
      /// back signed. Select is passed by value and the reading is written into pValue.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern int spk_get_temp(uint sdh,
                                            uint Select,
                                            ref float pValue); 

      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern int spk_get_photo(uint sdh,
                                             uint Select,
                                             ref float pValue); 

      /// <summary>
      /// Regroups a flat float array into x, y, z triples. The loop advances index three times per
      /// pass, so pointIndex = index / 3 is exact: for {1,2,3,4,5,6}, index 0 fills point 0 with
      /// (1,2,3) and index 3 fills point 1 with (4,5,6). The length must be a multiple of three;
      /// with one or two leftover floats the last pass addresses a point past the end of result and
      /// throws IndexOutOfRangeException. An empty array returns an empty result.
      /// </summary>
      public static Point_3d_type[] FloatArray2Point3d(float[] values)
      {
         // Integer division sets the point count: 9 floats give 3 points.
         Point_3d_type[] result = new Point_3d_type[values.Length / 3];
      
         int arrayLength = values.Length;

         // index is incremented in the body, once per coordinate, rather than in the for header.
         for (int index = 0; index < arrayLength; )
         {
            int pointIndex = index / 3;
            result[pointIndex].x = values[index++];
            result[pointIndex].y = values[index++];
            result[pointIndex].z = values[index++];
         }

         return result;
      }

      /// <summary>
      /// Flattens segments into one float array, writing Start X, Y, Z and then End X, Y, Z for
      /// each segment at offset i * VALUES_PER_VECTOR. With two segments of six floats the array
      /// has 12 elements, and the second segment's Start.X lands at index 6. An empty input gives
      /// an empty array.
      /// </summary>
      public static float[] MakeFloatArray(LineSegment[] LineSegments)
      {
         // Sized from the same two constants that define VALUES_PER_VECTOR, so the total matches
         // the stride used in the loop.
         int numElements = LineSegments.Length * Point_3D.Dimension * LineSegment.NumPoints;

         float[] result = new float[numElements];

         for (int i = 0; i < LineSegments.Length; i++)
         {
            int j = i * VALUES_PER_VECTOR;
            result[j+0] = LineSegments[i].Start.X;
            result[j+1] = LineSegments[i].Start.Y;
            result[j+2] = LineSegments[i].Start.Z;
            result[j+3] = LineSegments[i].End.X;
            result[j+4] = LineSegments[i].End.Y;
            result[j+5] = LineSegments[i].End.Z;
         }

         return result;
      }

      /// <summary>
      /// Returns the handle of a module already loaded into this process without loading it; the
      /// Unicode CharSet passes the name as UTF-16.
      /// </summary>
      [System.Runtime.InteropServices.DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
      public static extern IntPtr GetModuleHandleW(string module_name);

      /// <summary>
      /// Writes the module path into the caller's char buffer and returns the number of characters
      /// copied, not counting the terminator; maxPath is the buffer length in characters.
      /// </summary>
      [System.Runtime.InteropServices.DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
      public static extern UInt32 GetModuleFileNameW(IntPtr handle, [System.Runtime.InteropServices.Out] char[] fileName, UInt32 maxPath);

      /// <summary>
      /// Returns the full path of the ScanPack.dll loaded in this process. The runtime loads that
      /// DLL on the first call to any spk_ import, so call this afterwards: before then
      /// GetModuleHandleW returns IntPtr.Zero, and GetModuleFileNameW given a zero handle reports
      /// the path of the running executable instead.
      /// </summary>
      public static string ScanPackDllFilePath()
      {
         string moduleName = "ScanPack.dll";
         IntPtr module = GetModuleHandleW(moduleName);

         // 260 is the Windows MAX_PATH length in characters; a longer path is cut to fit the
         // buffer.
         UInt32 maximumFilePath = 260;
         char[] fileName = new char[maximumFilePath];

         UInt32 actualLength = GetModuleFileNameW(module, fileName, maximumFilePath);

         // Only the first actualLength characters are used, which drops the unused tail of the
         // buffer; a failed lookup returns 0 and yields an empty string.
         return new String(fileName, 0, (int)actualLength);
      }

      /// <summary>
      /// Returns the size in bytes of the file's version resource, or 0 if it has none or the call
      /// fails; the API sets fpandle to zero.
      /// </summary>
      [System.Runtime.InteropServices.DllImport("version.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
      public static extern UInt32 GetFileVersionInfoSizeW([System.Runtime.InteropServices.In] string filePath, [System.Runtime.InteropServices.Out] out UInt32 fpandle);

      /// <summary>
      /// Size is in bytes while the buffer is a UInt32 array, so the array needs at least Size / 4
      /// elements, rounded up; a 1,000-byte resource needs 250.
      /// </summary>
      [System.Runtime.InteropServices.DllImport("version.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
      public static extern UInt32 GetFileVersionInfoW([System.Runtime.InteropServices.In] string filePath, UInt32 fpandle, [System.Runtime.InteropServices.In] UInt32 Size, [System.Runtime.InteropServices.Out] UInt32[] VersionInfo);

      /// <summary>
      /// The transform generators take no sync-domain handle; each fills pXform from the angles,
      /// scale factors or offsets given by value.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_gen_rotate_xform_x(
                                  float RotationX,
                                  ref Xform_3d_type pXform);

      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_gen_rotate_xform_y(
                                  float RotationY,
                                  ref Xform_3d_type pXform);

      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_gen_rotate_xform_z(
                                  float RotationZ,
                                  ref Xform_3d_type pXform);

      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_scale_xform(float X,
                                                float Y,
                                                float Z,
                                                ref Xform_3d_type pXform);

      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_gen_translate_xform(
                                  float TranslationX,
                                  float TranslationY,
                                  float TranslationZ,
                                  ref Xform_3d_type pXform);

      /// <summary>
      /// All three transforms are passed by ref, so each argument must be an assigned variable
      /// rather than a temporary.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_mult_xform( ref Xform_3d_type pXformA,
                                                ref Xform_3d_type pXformB,
                                                ref Xform_3d_type pXformC);

      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_inv_xform(ref Xform_3d_type pXform,
                                              ref Xform_3d_type pXformInv);

      /// <summary>
      /// spk_eul_2_xform_zyx takes the angles by value in Z, Y, X order, and spk_xform_2_eul_zyx
      /// writes them back in the same Z, Y, X order through ref floats.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_eul_2_xform_zyx(
                                  float RotationZ,
                                  float RotationY,
                                  float RotationX,
                                  ref Xform_3d_type pXform);

      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_xform_2_eul_zyx(
                                  ref float RotationZ,
                                  ref float RotationY,
                                  ref float RotationX,
                                  ref Xform_3d_type pXform);

      /// <summary>
      /// MeasData is passed as a pointer to its first Linesegment_type, and the native side learns
      /// its length only from MeasPointCount.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_generate_affine_transform_3d(
                                  Linesegment_type[] MeasData,
                                  uint MeasPointCount,
                                  ref Xform_3d_type pXform);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_stream_enable(
                                   uint sdh,
                                   uint Enable);

      /// <summary>
      /// Robot, trajectory and trajectory-start times all come back as doubles through ref, the
      /// same type as the time argument of the trajectory point calls.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_robot_time(
                                   uint sdh,
                                   ref double pTime);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_trajectory_time(
                                   uint sdh,
                                   ref double pTime);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_trajectory_start_time(
                                   uint sdh,
                                   ref double pTime);

      /// <summary>
      /// MessageBag is one 1024-byte ANSI buffer; passing MessageBag.Size as max_length describes
      /// it, and the returned text holds at most 1023 characters.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_lock_owner(
                                   uint sdh,
                                   ref MessageBag bag,
                                   uint max_length);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_vector_parameters(
                                   uint sdh,
                                   ref Vector_params_type VectorParams);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_vector_parameters(
                                   uint sdh,
                                   ref Vector_params_type VectorParams);

      /// <summary>
      /// spk_clear_vector_laser_table takes only the handle, and entries go in one at a time
      /// through spk_add_vector_laser_table_entry, each Vector_laser_entry_type passed by ref.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_clear_vector_laser_table(uint sdh);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_add_vector_laser_table_entry(
                                   uint sdh,
                                   ref Vector_laser_entry_type LaserVectorEntry);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_set_laser_off_parameters(
                                   uint sdh,
                                   ref Laser_setting_type LaserOffParams);

      [ DllImport("ScanPack.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi) ]
      public static extern uint spk_get_system_parameters(
                                   uint sdh,
                                   ref SystemParams dt);

      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_get_frame_number(
                                  uint sdh,
                                  ref Int32 FrameNumber);

      /// <summary>
      /// The flat float array travels with PointCount, StartPoint and PointStride, plus its length
      /// in pointArraylength, since native code cannot see the managed length.
      /// </summary>
      [ DllImport("ScanPack.dll", CharSet=CharSet.Ansi) ]
      public static extern uint spk_xform_point_field(
                                  ref Xform_3d_type pXform,
                                  uint PointCount,
                                  uint StartPoint,
                                  uint PointStride,
                                  float[] PointArray,
                                  Int32 pointArraylength);   

      /////////////////////////////////////////////////////////////
      //                  Structs 
      /////////////////////////////////////////////////////////////

      private struct Laser_specification_type
      {
         /// <summary>
         /// Field order and types must stay as they are, because the struct is marshalled
         /// sequentially. Model and SN are fixed 80-byte ANSI buffers holding at most 79 characters
         /// each, and the reserved floats at the end keep their slots in the layout.
         /// </summary>
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
         public string Model;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
         public string SN;
         public int Type;
         public float MaxFreqKHz;
         public float MinFreqKHz;
         public float PulseWidthNs;
         public int Control;
         public uint Guide;
         public float MaxPowerW;
         public float MinPowerW;
         public float MaxPulseEnergyJ;
         public float M2;
         public float WavelengthNm;
         public float MaxDuty;
         public float ResvA;
         public float ResvB;
         public float ResvC;
         public float ResvD;
      }

      /// <summary>
      /// Twelve UInt32 counters and status words followed by four reserved floats, 64 bytes in all.
      /// </summary>
      [StructLayoutAttribute(LayoutKind.Sequential,
                               CharSet = CharSet.Ansi)]
      public struct Bridge_status_t
      {
         public UInt32 OutObjectCount;
         public UInt32 OutStalled;
         public UInt32 OutByteCount;
         public UInt32 EventStatus;
         public UInt32 WaitEventStatus;
         public UInt32 Warning;
         public UInt32 OutJobCount;
         public UInt32 JobID;
         public UInt32 ObjectID;
         public UInt32 FrameID;
         public UInt32 IssuedObjectID;
         public UInt32 OutFrameCount;
         public float  ResvA;
         public float  ResvB;
         public float  ResvC;
         public float  ResvD;
      }

      /// <summary>
      /// Eleven 4-byte fields, 44 bytes; RelSpeed, Energy and Pitch repeat the fields of
      /// Marker_Config, which ConfigVectors and ConfigPoints take alongside it.
      /// </summary>
      public struct Config_Data
      {
         public float PeakVelocity;
         public float PeakFrequency; 
         public float PeakPower;
         public uint  Units;
         public float RelSpeed;
         public float Energy;
         public float Pitch;
         public float ResvA;
         public float ResvB;
         public float ResvC;
         public float ResvD;
      }

      /// <summary>
      /// Twelve floats and an int come before a 1024-byte ANSI Message, 1,076 bytes in all; moving
      /// Message or any other field would shift where the native side's writes land.
      /// </summary>
      public struct Config_Status
      {
         public float Max_Speed;
         public float RelStartPt;
         public float Kqual;     //Laser Pulse Energy Quality (1.0 is good, <1.0 bad)
         public float Emin;      //Laser Min Useable Pulse Energy {mJ}
         public float Emax;      //Laser Max Useable Pulse Energy {mJ}
         public float Pmax;      //Laser Max Useable Power {W}
         public float V0;        //Min Power on Velocity
         public float V1;        //Max Power on Velocity
         public float MidVelocity;
         public float EndVelocity;
         public float Acceleration;
         public float MaxRadialError;
         public int Mode;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=1024)]
         public string Message;
      }

      /// <summary>
      /// Seven floats, 28 bytes, passed by value to ConfigVectors and ConfigPoints.
      /// </summary>
      public struct Marker_Config
      {
         public float RelSpeed;     // as percent of max system capability.
         public float Energy;       // Joules/mm
         public float Pitch;
         public float ResvA;
         public float ResvB;
         public float ResvC;
         public float ResvD;
      }

      /// <summary>
      /// Four floats and no strings, 16 bytes, so an array of these is blittable and reaches native
      /// code as a plain pointer.
      /// </summary>
      public struct Laser_Table_Entry
      {
         public float Velocity;
         public float Frequency;
         public float Power;
         public float PulseWidth;
      }
      
      /// <summary>
      /// Marshals as exactly Size (8) inline entries, 8 × 16 = 128 bytes; laser_table_out_size in
      /// ConfigVectorsScan describes this capacity.
      /// </summary>
      public struct Laser_Table_Entry_Bag
      {
         public const int Size = 8;
         [ MarshalAs(UnmanagedType.ByValArray, SizeConst=Size) ]
         public Laser_Table_Entry[] laser_table_entries;
      }


      /// <summary>
      /// Seventeen 4-byte fields with WobbleType as the only uint; ToString prints the thirteen
      /// working fields and leaves out the reserved ones.
      /// </summary>
      public struct Weld_Config_Data
      {
         public float  KeyHoleTime;
         public  float  KeyHoleDelay;
         public  float  KeyHoleLaserPower;
         public  float  KeyHolePulseWidth;
         public  float  KeyHolePulseFreq;
         public  float  WeldVelocity;
         public  float  WeldLaserPower;
         public  float  WeldPulseFreq;
         public  float  WeldPulseWidth;
         public  uint   WobbleType;
         public  float  WobbleFreq;
         public  float  WobbleAmplitude;
         public  float  WobbleTimeDelay;
         public  float  ResvA;
         public  float  ResvB;
         public  float  ResvC;
         public  float  ResvD;

         /// <summary>
         /// Builds one name = value line per non-reserved field; string concatenation formats each
         /// float with the current culture, so the decimal separator can be a comma.
         /// </summary>
         public override string ToString()
         {
            return ("\\n" +
               "KeyHoleTime = " + KeyHoleTime + " \n" +
               "KeyHoleDelay = " + KeyHoleDelay + " \n" +
               "KeyHoleLaserPower = " + KeyHoleLaserPower + " \n" +
               "KeyHolePulseWidth = " + KeyHolePulseWidth + " \n" +
               "KeyHolePulseFreq = " + KeyHolePulseFreq + " \n" +
               "WeldVelocity = " + WeldVelocity + " \n" +
               "WeldLaserPower = " + WeldLaserPower + " \n" +
               "WeldPulseFreq = " + WeldPulseFreq + " \n" +
               "WeldPulseWidth = " + WeldPulseWidth + " \n" +
               "WobbleType = " + WobbleType + " \n" +
               "WobbleFreq = " + WobbleFreq + " \n" +
               "WobbleAmplitude = " + WobbleAmplitude + " \n" +
               "WobbleTimeDelay = " + WobbleTimeDelay + " \n");
         }
      }

      /// <summary>
      /// Twelve 4-byte fields with the same names, types and order as Scan_Points_Config_Data, so
      /// the two are laid out identically, but they are separate types with no conversion between
      /// them.
      /// </summary>
      public struct Weld_Point_Config_Data
      { 
         public float  WeldTime;
         public float  WeldLaserPower;  
         public float  WeldPulseFreq;
         public float  WeldPulseWidth;
         public uint   WobbleType;
         public float  WobbleFreq;
         public float  WobbleAmplitude;
         public float  WobbleTimeDelay;
         public float  ResvA;           
         public float  ResvB;           
         public float  ResvC;           
         public float  ResvD;           

         /// <summary>
         /// Same format as Weld_Config_Data.ToString, covering the eight non-reserved fields.
         /// </summary>
         public override string ToString()
         {
            return ("\\n" +
               "WeldTime = " + WeldTime + " \n" +
               "WeldLaserPower = " + WeldLaserPower + " \n" +
               "WeldPulseFreq = " + WeldPulseFreq + " \n" +
               "WeldPulseWidth = " + WeldPulseWidth + " \n" +
               "WobbleType = " + WobbleType + " \n" +
               "WobbleFreq = " + WobbleFreq + " \n" +
               "WobbleAmplitude = " + WobbleAmplitude + " \n" +
               "WobbleTimeDelay = " + WobbleTimeDelay + " \n");
         }
      }

      /// <summary>
      /// Eleven floats, 44 bytes, with seven working fields and four reserved; ConfigVectorsScan
      /// takes it by ref.
      /// </summary>
      public struct Scan_Vectors_Config_Data
      {
         public float   VelocityInitial;
         public float   VelocityMaximum;
         public float   Acceleration;
         public float   LinkRate;     // velocity at the end of a laser entry
         public float   LinkSettle;
         public float   LaserOnAdjust;
         public float   LaserOffAdjust;
         public float   ResvA;
         public float   ResvB;
         public float   ResvC;
         public float   ResvD;

         public override string ToString()
         {
            return ("\\n" +
               "VelocityInitial = " + VelocityInitial + " \n" +
               "VelocityMaximum = " + VelocityMaximum + " \n" +
               "Acceleration = " + Acceleration + " \n" +
               "LinkRate = " + LinkRate + " \n" +
               "LinkSettle = " + LinkSettle + " \n" +
               "LaserOnAdjust = " + LaserOnAdjust + " \n" +
               "LaserOffAdjust = " + LaserOffAdjust + " \n");
         }
      }
   
      /// <summary>
      /// Passed by ref to ConfigPointsScan; its layout matches Weld_Point_Config_Data field for
      /// field.
      /// </summary>
      public struct Scan_Points_Config_Data
      {
         public float   WeldTime;
         public float   WeldLaserPower;
         public float   WeldPulseFreq;
         public float   WeldPulseWidth;
         public uint    WobbleType;
         public float   WobbleFreq;
         public float   WobbleAmplitude;
         public float   WobbleTimeDelay;
         public float   ResvA;
         public float   ResvB;
         public float   ResvC;
         public float   ResvD;

         public override string ToString()
         {
            return ("\\n" +
               "WeldTime = " + WeldTime + " \n" +
               "WeldLaserPower = " + WeldLaserPower + " \n" +
               "WeldPulseFreq = " + WeldPulseFreq + " \n" +
               "WeldPulseWidth = " + WeldPulseWidth + " \n" +
               "WobbleType = " + WobbleType + " \n" +
               "WobbleFreq = " + WobbleFreq + " \n" +
               "WobbleAmplitude = " + WobbleAmplitude + " \n" +
               "WobbleTimeDelay = " + WobbleTimeDelay + " \n");
         }
      }

      /// <summary>
      /// Status, Power and InterlockOpen take 12 bytes ahead of an 80-byte ANSI Message;
      /// InterlockOpen is a uint, not a bool, so test it against zero.
      /// </summary>
      public struct Laser_Status_Record
      {
         public uint Status;
         public float Power;
         public uint InterlockOpen;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
         public string Message;
      }

      /// <summary>
      /// Only the first member has an explicit value and the rest count up from it:
      /// TEMPERATURE_ALARM 0, OK 1, BACK_REFLECTION 2, SYSTEM_ALARM 3, POWER_SUPPLY_ALARM 4,
      /// LASER_NOT_READY 5. A zeroed status therefore reads as TEMPERATURE_ALARM, not OK.
      /// </summary>
      public enum LASER_STATUS
      {
         TEMPERATURE_ALARM= 0x00,
         OK                 ,
         BACK_REFLECTION    ,
         SYSTEM_ALARM       ,
         POWER_SUPPLY_ALARM ,
         LASER_NOT_READY    }

      /// <summary>
      /// Seven fixed 40-byte ANSI strings, 280 bytes, each holding at most 39 characters; because
      /// every field is a string, the struct is not blittable and the marshaller copies it in and
      /// out on each call.
      /// </summary>
      public struct SyncDomainInformation
      {
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=40)]
         public string m_LaserIpaddress;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=40)]
         public string m_LaserFileHostname;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=40)]
         public string m_LaserFileIpaddress;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=40)]
         public string m_LaserPathConfiguration;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=40)]
         public string m_LaserPathHome;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=40)]
         public string m_LaserPathVersion;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=40)]
         public string m_LaserUsername;
      }

      /// <summary>
      /// Every field is uint or float; storing a value from one of this class's int-based enums
      /// here takes a cast.
      /// </summary>
      public struct Coordination_params_type
      {
         public uint Mode;
         public uint Flags;
         public uint WaitInvert;
         public uint WaitEdge;
         public float ResvA;
         public float ResvB;
         public float ResvC;
         public float ResvD;
      }

      /// <summary>
      /// CountMin and CountMax are signed Int32, CountWrap and Config are uint, and the rest are
      /// floats: fifteen 4-byte fields, 60 bytes.
      /// </summary>
      public struct Stage_params_type
      {
         public uint Config;
         public float PulseWidthUsec;
         public Int32 CountMin;
         public Int32 CountMax;
         public uint CountWrap;
         public float VelocityMax;
         public float VelocityHome;
         public float VelocityTrack;
         public float BandWidthTrack;
         public float AccelMax;
         public float AccelTrack;
         public float ResvA;
         public float ResvB;
         public float ResvC;
         public float ResvD;
      }

      /// <summary>
      /// Fourteen floats, 56 bytes; the getter fills it by ref, while the setter needs a copy in
      /// unmanaged memory because it takes an IntPtr.
      /// </summary>
      public struct Servo_params_type
      {
         public float CommandGain;
         public float BandWidthHz;
         public float Damping;
         public float IntegratorBandWidthHz;
         public float PositionFF;
         public float VelocityFF;
         public float AccelFF;
         public float FilterTimeSec;
         public float MaxVelocity;
         public float MaxAccel;
         public float ResvA;
         public float ResvB;
         public float ResvC;
         public float ResvD;
      }

      /// <summary>
      /// A uint handle followed by two 80-byte ANSI names, 164 bytes; each name holds at most 79
      /// characters.
      /// </summary>
      public struct SyncDomainDescriptor
      {
         public uint handle;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
         public string name;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
         public string shortname;
      }

      /// <summary>
      /// 256 inline descriptors form the 41,984-byte block that spk_get_sync_domains fills.
      /// </summary>
      public struct SyncDomainDescriptorBag
      {
         public const int Size = 256;

         [ MarshalAs(UnmanagedType.ByValArray,SizeConst=Size) ]
         public SyncDomainDescriptor[] sdds;
      }

      public struct SyncDomainNames
      {
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
         public string name;
         public UInt32 ConnectionStatus;
         public UInt32 ResvA;
         public UInt32 ResvB;
         public UInt32 ResvC;
         public UInt32 ResvD;

      }

      /// <summary>
      /// Like the other Bags, the ByValArray attribute lays sdn out inline as exactly Size entries.
      /// </summary>
      public struct SyncDomainNamesBag
      {
         public const int Size = 256;

         [MarshalAs(UnmanagedType.ByValArray, SizeConst=Size)]
         public SyncDomainNames[] sdn;
      }


      /// <summary>
      /// Three 80-byte ANSI strings, 240 bytes per entry.
      /// </summary>
      public struct VersionInformation
      {
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
         public string description;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
         public string part_number;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
         public string version_number;
      }

      /// <summary>
      /// 32 entries of 240 bytes, 7,680 bytes, filled by spk_get_version_information.
      /// </summary>
      public struct VersionInfoBag
      {
         public const int Size = 32;

         [MarshalAs(UnmanagedType.ByValArray,SizeConst=Size)]
         public VersionInformation[] v_info;
      }

      /// <summary>
      /// An 80-byte name plus four reserved uints, 96 bytes.
      /// </summary>
      public struct ScannerFile
      {
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
         public string name;
         public UInt32 ResvA;
         public UInt32 ResvB;
         public UInt32 ResvC;
         public UInt32 ResvD;
      }

      /// <summary>
      /// 256 entries of 96 bytes, 24,576 bytes, filled by spk_scanner_file_list.
      /// </summary>
      public struct ScannerFileBag
      {
         public const int Size = 256;

         [MarshalAs(UnmanagedType.ByValArray, SizeConst=Size)]
         public ScannerFile[] scanner_file;
      }

      /// <summary>
      /// A single 1024-byte ANSI buffer wrapped in a struct so it can be passed by ref; text longer
      /// than 1023 characters is cut off.
      /// </summary>
      public struct MessageBag
      {
         public const int Size = 1024;

         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=Size)]
         public string           Message;
      }
   }
}
