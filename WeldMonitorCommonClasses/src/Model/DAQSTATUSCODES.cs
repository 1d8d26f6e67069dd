/*
 * Status codes of an acquisition run: success, waiting and receiving states, and errors of
 * connecting, recording, temp files, database and timeouts. The lower block gives second names to
 * the same numbers, so OK equals SUCCESS, and ToString of such a value may give either name.
 */
namespace WeldMonitorCommonClasses.Model
{
    public enum DAQSTATUSCODES
    {
        SUCCESS = 0,
        WAITING_FOR_DATA = 1,
        /// <summary>
        /// No member has the value 2.
        /// </summary>
        RECEIVING_DATA = 3,
        ERROR_CONNECTING_OR_OPENING_DEVICE = 4,
        ERROR_RECORDING = 5,
        ERROR_NO_CHANNELS_SELECTED = 6,
        ERROR_READING_TEMP_FILE = 7,
        ERROR_DESTINATION_DIRECTORY_NOT_FOUND = 8,
        STATUS_NOT_SET = 9,
        FORCED_EXIT_BY_USER = 10,
        ERROR_WRITING_TEMP_FILE = 11,
        WAITING_FOR_GAP_IN_TRANSMISSIONS = 12,
        WAITING_FOR_GAP_IN_TRANSMISSIONS_FAILED = 13,
        ERROR_DATABASE_NOT_PRESENT = 14,
        ERROR_TIMED_OUT_WAITING_FOR_DATA = 15,
        INITIALIZED = 16,
        INVALID_STREAM_HEADER = 17,
        /// <summary>
        /// The names the DAQ board driver (WeldMonitor EVRARIADaqBoard) uses for the codes above.
        /// </summary>
        OK = SUCCESS,
        WAITING_FOR_PROBE_TO_RESPOND = WAITING_FOR_DATA,
        DATA_COLLECTING_SAMPLES = RECEIVING_DATA,
        UNABLE_TO_OPEN_CONNECTION = ERROR_CONNECTING_OR_OPENING_DEVICE,
        UNABLE_TO_CREATE_TEMP_FILE = ERROR_WRITING_TEMP_FILE,
        RECORDING_FORCE_EXIT = FORCED_EXIT_BY_USER,
        TIMEOUT_WHILE_WAITING_FOR_RESULT = ERROR_TIMED_OUT_WAITING_FOR_DATA,
        /// <summary>
        /// The only negative value and the only alias with no name in the upper block.
        /// </summary>
        INFORMATIVE_MESSAGE_ONLY = -1,
    }
}
