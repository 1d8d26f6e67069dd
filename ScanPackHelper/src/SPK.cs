using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace ScanPackHelper
{
    /// <summary>
    /// Every position in these structures uses this type, in microns, and the file's own points
    /// leave z at zero.
    /// </summary>
    public struct Point_3d_type
    { // In physical units, microns
        public float x, y, z;  // position
    }  

/* System Configuration */
/***********************/

    public struct Rotary_Config_type {
        public UInt32 Enable;
        public float
        Radius,            // radius in microns
        Width,             // rad x copper thickness, microns
        CountsPerRev,      // encoder counts per revolution
        Inclination,       // angle w/sensor: + front, - back
        AxisHeight;        // height of rotary axis above model, microns
        public int Flags;
        public float
        ResvA,
        ResvB,
        ResvC,
        ResvD;
    }

/* Surface model params */
    public struct Model_Params_type {
        /// <summary>
        /// Setting PolyOrder to zero asks for automatic selection, and PolyLength is filled in by
        /// the controller, so values written to it on input have no effect.
        /// </summary>
        public int Dimensions,      // 2 or 3  
        PolyOrder,                  // Poly order; set to zero for auto-determine
        PolyOrderZ,                 // Z poly order; can setting independetly, 	
        PolyLength;                 // Actual # coefficients, output only
        /// <summary>
        /// This field is private and never written, so it stays zero, which is a null pointer.
        /// </summary>
        IntPtr Reserved;            // reserved
    }

/* statistical param for calibration */
    public struct Correct_3d_outlier 
    {
        public int pointNum;
        public double stdeps;
    } 

/* report type   ?? */
    [StructLayout(LayoutKind.Sequential)]
    public struct Correct_3d_report_type
    {
        public int PolyOrderXY;
        public int PolyOrderZ;
        public double modelFitX;
        public double modelFitY;
        public double modelFitZ; 
        public int Dimension;
        /// <summary>
        /// Counts anomalous data points; at most six of them have detail in outliers.
        /// </summary>
        public int Anomalies;  // # anomalous data points
        public float
        ResvA,
        ResvB;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public Correct_3d_outlier[] outliers;
    }   

/* Correction System Params 20070409 */
    public struct Correct_3d_control_type {
        /// <summary>
        /// Any nonzero value turns on correction for that axis.
        /// </summary>
        public int                    // Nonzero values enables correction for all 3, NEW
        Xenable,            // 20070326
        Yenable,            // 20070326
        Zenable; 
        /// <summary>
        /// These bounds are accepted but not used yet, so changing them has no effect on
        /// correction.
        /// </summary>
        public float                  // Bounds on measurement errors for these dimensions, not used yet 
        MeasErrorX,
        MeasErrorY,
        MeasErrorZ;
        public int
        MaxPolyOrderXY,        // Max Poly order for X and Y
        MaxPolyOrderZ,         // Max Poly order for Z
        ObsoleteA;
        /// <summary>
        /// The table size is counted per dimension, and the Start and End fields below give the
        /// field span that the table covers.
        /// </summary>
        public int                    // Output correction table size in counts per dimensions
        XOutSize,
        YOutSize,
        ZOutSize;
        public float                  // Start pos and end pos of field size in correction table 
        XOutStart ,
        YOutStart ,
        ZOutStart ,
        XOutEnd ,
        YOutEnd,
        ZOutEnd,
        ResvA,
        ResvB,
        ResvC,
        ResvD;
    }  
     

/* Segment type */  
    public struct Linesegment_type { 
        public Point_3d_type Start, End;
    }
     
/* 20060725
* new structures to correctly handle alternate stage configurations
*/
    public struct Stage_status_type {
        public UInt32
        CmdStatus,           // last command status 0 - busy
        Initialized,         // initialized 1=done 0=not
        HomeSensor;          // 0 = Off; 1 = Not Found; 2 = OK; 3 = On 
        public int            
        Count,                 // size of path in memory
        PosError;              // difference between desired and actual pos
        public UInt32 
        ResvA,
        ResvB,
        ResvC,
        ResvD;
    }
    /* Stage setup encapsulation */
    public enum STAGE_CMD
    {
        /// <summary>
        /// These numbers are sent as command codes, so existing values must keep their numbers; new
        /// commands need new numbers.
        /// </summary>
        OFF = 0, SETPOS = 1, HOME = 2, JOG = 3, MOVE = 4, ATRACK = 5, PTRACK = 6, ERR = 7
    }

    /* connection status */
    public enum CONNECTION_STATUS
    {
        AVAILABLE = 1,
        BUSY = 2
    }

/* Laser Configuration */
/***********************/

    public struct Laser_setting_type {
        /// <summary>
        /// Frequency is in Hz, while width and power are in controller units rather than physical
        /// ones.
        /// </summary>
        public float
        PWMFrequency,     // Hz
        PWMWidth,         // control units
        Power,            // control units
        ResvA,
        ResvB,
        ResvC,
        ResvD;
    }

    public struct Vector_laser_entry_type
    {   // used by SPK_ReadVectorLaserDef
        public float
        Velocity,        // microns per second
        PWMFrequency,    // Hz
        PWMWidth,        // control units
        Power,           // control units
        ResvA,
        ResvB,
        ResvC,
        ResvD;
    }

    /* power control type */
    public enum ControlType
    {
        /// <summary>
        /// These take the default values 0, 1 and 2, so reordering the list changes what is sent.
        /// </summary>
        POWER,
        ENERGYPOWER,
        ENERGY
    }

    /* copy direction */
    public enum CopyDirection
    {
        TO_LASER,
        FROM_LASER
    }

/* Calibration structures */
/* 20080523
 * for removal of Park, Measurement
 */
    public struct SystemParams {
        public float
        timePeriod;          // control period, seconds
        /// <summary>
        /// Private padding keeps the structure at its full size; it is never written, so it goes
        /// out as zeros.
        /// </summary>
        private float
        ResvA,
        ResvB,
        ResvC,
        ResvD;
    }

/* Vector mode params */
    public struct Vector_params_type {
      public int
        Mode;                // ScannerCmd
      public float
        EndVelocity,  // microns per second
        MidVelocity,  // microns per second
        Accel,        // microns per second per second
        MaxRadialError,  // microns
        VertexSettleTc,  // seconds
        LinkRate,        // jump loading speed, microns per second
        LinkSettleTc,    // seconds after which to assert sync_go after finished jump
        MaxAccelRatio;   // for new-style acceleration control; 0.0 = no acceleration
      public int
        Acknowledge,         // GPO
        AckEvent;            // Zero means no acknowledge
      public float
        LaserOnAdjust,   // microseconds
        LaserOffAdjust,  	
        ResvA,
        ResvB,
        ResvC,
        ResvD;
    }

    /* Return result from SPK_WaitforStatus calls */
    public enum SPK_RC 
    {
        /// <summary>
        /// These codes are compared by number with what the controller returns, so existing values
        /// must never be renumbered.
        /// </summary>
        SPK_OPERATION_OK = 0, 
        SPK_OPERATION_FAILED = 1, 
        SPK_BUSY = 2, 
        SPK_UNKNOWN_EXCEPTION_CAUGHT = 3, 
        /// <summary>
        /// This code is returned by an obsolete call.
        /// </summary>
        SPK_OBSOLETE_FUNCTION = 4, // SPK_SyncRequest obsolete
        SPK_CANT_WAIT = 5, 
        SPK_DEVICE_OPEN_ERROR = 6, 
        SPK_DEVICE_CLOSE_ERROR = 7, 
        SPK_DEVICE_LOCK_ERROR = 8, 
        SPK_DEVICE_UNLOCK_ERROR = 9, 
        SPK_TRAJECTORY_IS_EMPTY = 10, 
        SPK_TRAJECTORY_TIME_ERROR = 11, 
        SPK_INVALID_COMMAND = 100,
        SPK_TIMEOUT = 102,
        SPK_NOT_INITIALIZED = 103,
        SPK_CREATE_EVENT_FAILED = 111,
        SPK_REGISTER_EVENT_FAILED = 112,
        SPK_NOT_CONCURRENT = 113,
        SPK_FAILED_INSTRUCTION_FRAME = 114,
        SPK_SYNC_DOMAIN_UNAVAILABLE = 115,
        SPK_USBIO_THREAD_NOT_RUNNING = 116,
        SPK_BAD_MICROVECTOR_CMD_CODE = 117,
        SPK_BAD_GPO_CODE = 118,
        SPK_USB_MESSAGE_PENDING = 119,
        SPK_NO_HC3_CARD_AT_ADDRESS = 200,
        SPK_ONLY_ONE_INSTANCE = 201,
        SPK_HC_ACCESS_ERROR = 202,
        SPK_NO_DEVICES = 203,
        SPK_GCX_FILE_NOT_FOUND = 300,
        SPK_DATA_OVERFLOW = 301,
        SPK_WRONG_GCX_FILE_FORMAT = 302,
        SPK_MEMORY_ERROR = 303,
        SPK_FILE_MAPPING_ERROR = 304,
        SPK_HC_QUEUE_ERROR = 309,
        SPK_CORR_FILE_NOT_FOUND = 311, // SPK_Load2DCorrection
        SPK_WRONG_CORR_FILE_FORMAT = 312, // SPK_Load2DCorrection
        /// <summary>
        /// Returned when laser parameters fall outside their allowed bounds, while loading power
        /// calibration or writing a laser definition.
        /// </summary>
        SPK_LASER_PARAMETER_BOUNDS = 313, // SPK_LoadPowerCal, SPK_WriteLaserDef
        SPK_DATA_PRECISION_TOO_LOW = 314, // SPK_UploadPower (not used anymore);
        SPK_POWER_FILE_NOT_FOUND = 315, // SPK_LoadPowerCal
        SPK_WRONG_POWER_FILE_FORMAT = 316, // SPK_LoadPowerCal
        SPK_WRONG_POWER_FILE_CHECKSUM = 317, // SPK_LoadPowerCal
        SPK_DPL_POWER_OUT_OF_RANGE = 318, // SPK_LoadPowerCal
        SPK_WRONG_INCLUDE_DATA_FORMAT = 319, // SPK_LoadPowerCal, SPK_Load2DCorrection, SPK_LoadUSCorrection, SPK_LoadRotaryCalFile
        SPK_BAD_INCLUDE_DATA = 320, // SPK_LoadPowerCal,  SPK_Load2DCorrection
        SPK_BAD_DATA_POINTER = 321,
        SPK_EVENT_RESET_FAILED = 322,
        SPK_SYSTEM_ERROR = 323,
        SPK_COORDINATE_OUT_OF_RANGE = 330, // SPK_ReadLaserPosition
        SPK_VERSION_UNAVAILABLE = 331,
        SPK_OUTPUT_QUEUE_ERROR = 504,
        SPK_OUTPUT_FIFO_ERROR = 505,
        SPK_OUTPUT_FIFOSTART_ERROR = 506,
        SPK_OUTPUT_SOFTWARE_ABORT_ERROR = 507,
        SPK_OUTPUT_UPCALL_ERROR = 508,
        SPK_OUTPUT_UNEXPECTED_F2_ERROR = 509,
        SPK_OUTPUT_UPCALL_FIFO_EMPTY = 510,
        SPK_OUTPUT_UPCALL_FIFO_FULL = 511,
        SPK_OUTPUT_UPCALL_FIFO_FUNC1 = 512,
        SPK_OUTPUT_UPCALL_FIFO_HALTED = 513,
        SPK_OUTPUT_UPCALL_FIFO_MARK_ABORT = 514,
        SPK_OUTPUT_UPCALL_UNEXPECTED_INT_REQ_STATUS = 515,
        SPK_NO_DEVICES_FOUND = 516, // SPK_OpenDevice
        SPK_HARDWARE_NOT_CAPABLE = 517, 
        SPK_WAIT_FOR_DO_MARK = 700,
        SPK_INTERNAL_ERROR = 800,
        SPK_HARDWARE_STOP = 900,
        SPK_NO_PCI_USB_DEVICE = 1001,
        SPK_FAILED_CREATE_USB_EVENT = 1002,
        SPK_USB_DRIVER_IS_OPEN = 1003,
        SPK_DEVICE_IS_ALREADY_OPEN = 1004,
        SPK_CLOSE_DEVICE_FAILED = 1005,
        SPK_WRONG_DEVICE_INDEX = 1006,
        SPK_DEVICE_STRING_READ = 1010,
        SPK_DEVICE_READ_DATA_ERROR = 1011,
        SPK_DEVICE_WRITE_DATA_ERROR = 1012,
        SPK_DEVICE_READ_CONTROL = 1013,
        SPK_DEVICE_WRITE_CONTROL = 1014,
        SPK_NO_SIMULATOR = 1015,
        SPK_NOT_IMPLEMENTED = 1016,
        SPK_MESSAGE_TOO_LARGE = 1017,
        SPK_MESSAGE_RESPONSE_ERROR = 1018,
        SPK_MESSAGE_HANDLING_ERROR = 1019,
        SPK_MESSAGE_ERROR_AFTER_RETRY = 1020,
        SPK_READ_ERROR = 1021,
        SPK_SIMULATION_ONLY = 1022,
        /// <summary>
        /// This value is reserved; keep it so the following codes keep their numbers.
        /// </summary>
        SPK_reserved_1023 = 1023,
        SPK_MESSAGE_READ_RETURNS_ERROR = 1024,
        SPK_COULD_NOT_OPEN_SIM_PIPE = 1025,
        SPK_TOO_MANY_PROBES_FOR_BUS = 1026,
        SPK_TOO_MANY_PROBES_FOR_DEVICE = 1027,
        SPK_MESSAGE_READ_NOT_ACCEPTED = 1028,
        SPK_PROBE_DATA_FRAMING_ERROR = 1029,
        SPK_NULL_READ_POINTER = 1030,
        SPK_BUFFER_PROVIDED_TOO_SMALL = 1031,
        SPK_SYNC_DOMAIN_DISCONNECTING = 1032,
        SPK_SYNC_DOMAIN_NOT_AVAILABLE = 1033,
        SPK_DUMP_FILE_FAILED_TO_OPEN = 1034,
        SPK_POINT_ARRAY_OVERFLOW = 1035,
        SPK_PROBE_DATA_OVERRUN = 1036,
        SPK_WINSOCK_NOT_RUNNING = 1101,
        SPK_ENET_DEVICE_NOT_OPEN = 1102,
        SPK_KEY_OPEN_ERROR = 1103,
        SPK_KEY_WRITE_ERROR = 1104,
        SPK_KEY_CLOSE_ERROR = 1105,
        SPK_KEY_REMOVE_ERROR = 1106,
        SPK_IPADDRESS_OPEN_ERROR = 1107,
        SPK_IPADDRESS_WRITE_ERROR = 1108,
        SPK_IPADDRESS_CLOSE_ERROR = 1109,
        SPK_IPADDRESS_REMOVE_ERROR = 1110,
        SPK_HOSTNAME_OPEN_ERROR = 1111,
        SPK_HOSTNAME_WRITE_ERROR = 1112,
        SPK_HOSTNAME_CLOSE_ERROR = 1113,
        SPK_HOSTNAME_REMOVE_ERROR = 1114,
        SPK_DEVICE_NOT_FOUND = 1115,
        SPK_SIGNATURE_OPEN_ERROR = 1116,
        SPK_SIGNATURE_WRITE_ERROR = 1117,
        SPK_SIGNATURE_CLOSE_ERROR = 1118,
        SPK_SIGNATURE_REMOVE_ERROR = 1119,
        SPK_SSH2_INIT_ERROR = 1150,
        SPK_SSH2_CHANNEL_FREE_ERROR = 1151,
        SPK_SSH2_CHANNEL_READ_ERROR = 1152,
        SPK_SSH2_CHANNEL_WRITE_ERROR = 1153,
        SPK_SSH2_SCP_RECV_ERROR = 1154,
        SPK_SSH2_SCP_SEND_ERROR = 1155,
        SPK_SSH2_SESSION_INIT_ERROR = 1156,
        SPK_SSH2_SESSION_HANDSHAKE_ERROR = 1157,
        SPK_SSH2_USERAUTH_PUBLICKEY_FROMFILE_ERROR = 1158,
        SPK_SSH2_SFTP_INIT_ERROR = 1159,
        SPK_SSH2_SFTP_OPENDIR_ERROR = 1160,
        SPK_SSH2_SFTP_UNLINK_ERROR = 1161,
        SPK_WSASTARTUP_ERROR = 1200,
        SPK_SOCKET_ERROR = 1201,
        SPK_CONNECT_ERROR = 1202,
        SPK_FOPEN_ERROR = 1250,
        SPK_FWRITE_ERROR = 1251,
        SPK_FCLOSE_ERROR = 1252,
        SPK_VECT_TABLE_ERROR = 2000, // SPK_Load2DCorrection
        SPK_TARGET_ERROR = 2001,
        SPK_NOTPARKED_ERROR = 2002,
        SPK_CANT_SET_OR_CLEAR_PORT_B = 2003,
        SPK_TOO_MANY_PULSES_REQUESTED = 2004,
        SPK_NO_FRAME_FOR_INSTRUCTION = 2005,
        SPK_IS_STATIONARY_PARK_FAILED = 2006,
        SPK_INVALID_SET_WAIT_SELECT = 2007,
        SPK_NO_STATUS_AVAILABLE = 2008,
        SPK_CAL_E_BAD_PARAMETER = 2009,
        SPK_CAL_RANK_DEFICIENT_DATASET = 2010,
        SPK_CAL_UNINITIALIZED = 2011,
        SPK_CAL_ANOMALIES_DETECTED = 2012,
        SPK_CAL_UNSPECIFIED_FAILURE = 2013,
        SPK_TOO_MANY_PROBES_ON_DOMAIN = 2014,
        SPK_PROBE_NOT_FOUND = 2015,
        SPK_GSB_LOCATION_NOT_FOUND = 2016,
        SPK_BAD_CORRECTIONS_IN_CAL_FILE = 2017,
        SPK_BAD_SCALE_IN_CAL_FILE = 2018,
        SPK_XML_PARSE_ERROR_IN_CAL_FILE = 2019,
        SPK_XML_FORMAT_ERROR = 2020,
        SPK_XML_READ_ERROR = 2021,
        SPK_FILE_READ_ERROR = 2022,
        SPK_CAL_FILE_READ_ERROR = 2023,
        SPK_ROTARY_CONFIG_ERROR = 2024,
        SPK_STAGE_CONFIG_ERROR = 2025,
        SPK_STAGE_COMMAND_ERROR = 2040,
        SPK_STAGE_STATUS_ERROR = 2041,
        SPK_DOT_ENERGY_TOO_HIGH = 2101,
        SPK_DOT_ENERGY_TOO_LOW = 2102,
        SPK_DOT_PITCH_TOO_HIGH = 2103,
        SPK_INVALID_LASER_SETTING = 2104,
        SPK_INVALID_LASER_POWER = 2105,
        SPK_INVALID_LASER_FREQ = 2106,
        SPK_INVALID_LASER_PULSE = 2107,
        SPK_INVALID_KEYHOLE_TIME = 2108,
        SPK_INVALID_WOBBLE_FREQ = 2109,
        SPK_INVALID_WOBBLE_AMPL = 2110,
        SPK_INVALID_WOBBLE_TYPE = 2111,
        SPK_INVALID_WOBBLE_TIME = 2112,
        SPK_INVALID_POSITION = 2200,
        SPK_INVALID_VELOCITY = 2201,
        SPK_INVALID_ACCEL = 2202,
        SPK_INVALID_RADIUS = 2203,
        SPK_INVALID_WIDTH = 2204,
        /// <summary>
        /// Covers time parameters for traverse moves.
        /// </summary>
        SPK_INVALID_TIME = 2205, // traverse, spead-mawr
        /// <summary>
        /// Reports that the usable field was reduced, not that the call failed outright.
        /// </summary>
        SPK_FIELD_SIZE_REDUCED = 2206,
        SPK_STAGE_TIMEOUT = 2300,
        SPK_ROBOT_TIMEOUT = 2301,
        SPK_ROBOT_MISSING_TRAJ = 2302,
        SPK_SCANNER_NOT_REGISTERED = 3000,
        SPK_SCANNER_NOT_INITIALIZED = 3001,
        SPK_SCANNER_NOT_CALIBRATED = 3002,
        SPK_SCANNER_NOT_CONFIGURED = 3003,
        SPK_SCANNER_ORPHAN_RECORD = 3010,
        SPK_ASSERTION_FAILURE = 10000,
        SPK_BREAKPOINT_EXCEPTION = 10001
    }  

    public enum ModelType
    {
        UNKNOWN = 0,
        YLP_1_100_20 = 1
    }

    /* support UserUnits enumeration */
    public enum UserUnits
    {        
        /// <summary>
        /// METERS is 0, so a zeroed or unset field selects meters.
        /// </summary>
        METERS = 0,  // default 
        INCHES = 1,
        MILLIMETERS = 2,
        MICRONS = 3
    }

    /* Laser def */
    public enum Laser
    {
        /** Guide laser. */
        Guide = 0,
        /** Simultaneous laser. */
        [System.ComponentModel.Browsable(false)]
        Focus = 1,
        /** Variable laser. */
        Laser = 2
    }

}
