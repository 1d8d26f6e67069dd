/*
 * Prebuilds two fixed 16-byte command messages for a controller, one that sets and one that clears
 * a port bit, and hands them out on request. The constructor calls SendCommand once for each
 * state. Each message is four 32-bit words packed from the enum constants below and copied into
 * bytes in the machine's byte order. SignalOn and SignalOff return the cached arrays, so nothing
 * is rebuilt after construction.
 */
using System;

namespace DataAcquisitionLayer.Model
{
    class ControllerCommands
    {
        /// <summary>
        /// Top-level command numbers; the values from 64 upward are the 0x40–0x45 codes of
        /// EciCommandCodes written in decimal.
        /// </summary>
        enum EciCmds
        {
            ECI_CMD_MASK = 0x7F,
            ECI_CMD_AXIS = 1,
            ECI_CMD_LASER = 2,
            ECI_CMD_FLOW = 3,
            ECI_CMD_TIME = 4,
            ECI_CMD_STAGE = 5,
            ECI_CMD_EVENT = 6,
            ECI_CMD_MISCO = 7,
            ECI_CMD_READ_BRIDGE = 64,
            ECI_CMD_AUTOSTATUS = 65,
            ECI_CMD_STATUS_CHANGE = 66,
            ECI_CMD_VERSION_RETRIEVAL = 68,
            ECI_CMD_INTERNAL_REPLY = 67,
            ECI_CMD_PROBE = 69,
        };

        enum EciCommandCodes
        {
            ECI_COMMAND_LEGACY_XYZ_LASER = 1,
            ECI_COMMAND_SET_WAIT = 2,
            ECI_COMMAND_END_OF_JOB = 3,
            ECI_COMMAND_LEGACY_FLOAT = 4,
            ECI_SW_COMMAND_BUFFER_STATUS = 0x40,
            ECI_SW_AUTO_STATUS = 0x41,
            ECI_SW_COMMAND_STATUS_CHANGED = 0x42,
            ECI_SW_COMMAND_INTERNAL_REPLY = 0x43,
            ECI_SW_VERSION_RETRIEVAL = 0x44,
            ECI_SW_PROBE = 0x45,
            ECI_SW_SYS_STATUS = 0x46
        };

        /// <summary>
        /// Bit layout of a 32-bit header word: command in bits 0–6, a read flag in bit 7,
        /// sub-command in bits 8–15, length in bits 16–23, flags in bits 24–29, and single-bit
        /// fields at 30 and 31.
        /// </summary>
        enum EciHeader
        {
            ECI_HEADER_COMMAND_SHIFT = 0,
            ECI_HEADER_COMMAND_MASK = 0x7f << (int)ECI_HEADER_COMMAND_SHIFT,
            ECI_HEADER_TT_READ_SHIFT = 7,
            ECI_HEADER_TT_READ_MASK = 0x1 << (int)ECI_HEADER_TT_READ_SHIFT,
            ECI_HEADER_SUB_SHIFT = 8,
            ECI_HEADER_SUB_MASK = 0xff << (int)ECI_HEADER_SUB_SHIFT,
            ECI_HEADER_LENGTH_SHIFT = 16,
            ECI_HEADER_LENGTH_MASK = 0xff << (int)ECI_HEADER_LENGTH_SHIFT,
            ECI_HEADER_FLAGS_SHIFT = 24,
            ECI_HEADER_FLAGS_MASK = 0x3F << (int)ECI_HEADER_FLAGS_SHIFT,
            ECI_HEADER_TT_RREQ_SHIFT = 30,
            ECI_HEADER_TT_RREQ_MASK = 0x1 << (int)ECI_HEADER_TT_RREQ_SHIFT,
            ECI_HEADER_TT_RESP_SHIFT = 31,
        };

        private const int OFF = 0x200;
        private const int ON = 0x202;

        enum EciLaserOffsetSubCmds
        {
            ECI_SUBCMD_PORT_OFFSET = 0x80,
            ECI_SUBCMD_PULSEA_OFFSET = 0x88,
            ECI_SUBCMD_PULSEB_OFFSET = 0x90,
            ECI_SUBCMD_PULSEC_OFFSET = 0x98
        };

        /// <summary>
        /// These values already sit in the sub-command byte (bits 8–15), so they are ORed into a
        /// header without shifting.
        /// </summary>
        enum EciPortSubCmds
        {
            ECI_SUBCMD_PORTA = 0x4000, // read port A
            ECI_SUBCMD_RESET = 0x8000, // reset processor
            ECI_SUBCMD_PORTB = 0x8100, // read port B
            ECI_SUBCMD_PORTC = 0x8200, // read port C
            ECI_SUBCMD_PORTC_SET = 0x8300,
            ECI_SUBCMD_PORTC_CLR = 0x8400,
            ECI_SUBCMD_OUTCNTRL_SET = 0x8500, // set output controls
            ECI_SUBCMD_OUTCNTRL_CLR = 0x8600, // clear output controls
            ECI_SUBCMD_WAIT = 0x8700,
        };

        private uint mask = 0x2;
        private byte[] turnOn;
        private byte[] turnOff;

        public ControllerCommands()
        {
            turnOn = SendCommand(ON);
            turnOff = SendCommand(OFF);
        }


        /// <summary>
        /// Packs a header, the constant OFF, a second header and mask into four words, then copies
        /// them into 16 bytes. Only whether signalValue equals ON matters: ON picks the PORTC_SET
        /// header and any other value picks PORTC_CLR. Example: LASER 2 | PORTC_SET 0x8300 | (1
        /// &lt;&lt; 16) gives 0x00018302, and with PORTC_CLR the third word is 0x00018402.
        /// </summary>
        private byte[] SendCommand(uint signalValue)
        {
            byte[] commandBytes = new byte[0];

            UInt32[] commandBytes32;
            commandBytes32 = new UInt32[4];

            int i = 0;
            commandBytes32[i++] = Convert.ToUInt32(ControllerCommands.EciCmds.ECI_CMD_LASER) | (Convert.ToUInt32(ControllerCommands.EciPortSubCmds.ECI_SUBCMD_PORTC_SET)) | Convert.ToUInt32((Convert.ToUInt32(1) << Convert.ToInt32(EciHeader.ECI_HEADER_LENGTH_SHIFT)));
            // The second word is OFF in both messages, so only the third word differs between
            // them.
            commandBytes32[i++] = OFF;
            if (signalValue == ON)
            {
                commandBytes32[i++] = Convert.ToUInt32(ControllerCommands.EciCmds.ECI_CMD_LASER) | Convert.ToUInt32(ControllerCommands.EciPortSubCmds.ECI_SUBCMD_PORTC_SET) | Convert.ToUInt32((Convert.ToUInt32(1) << Convert.ToInt32(EciHeader.ECI_HEADER_LENGTH_SHIFT)));
            }
            else
            {
                commandBytes32[i++] = Convert.ToUInt32(ControllerCommands.EciCmds.ECI_CMD_LASER) | Convert.ToUInt32(ControllerCommands.EciPortSubCmds.ECI_SUBCMD_PORTC_CLR) | Convert.ToUInt32((Convert.ToUInt32(1) << Convert.ToInt32(EciHeader.ECI_HEADER_LENGTH_SHIFT)));
            }
            commandBytes32[i++] = mask;

            // Buffer.BlockCopy copies raw memory, so each word lands in the platform's byte order
            // (little-endian on x86 and x64).
            commandBytes = new byte[commandBytes32.Length * 4];
            Buffer.BlockCopy(commandBytes32, 0, commandBytes, 0, commandBytes.Length);
            return commandBytes;
        }

        /// <summary>
        /// Returns the same array instance on every call, so a caller that edits it changes what
        /// later calls return.
        /// </summary>
        public byte[] SignalOn()
        {
            return turnOn;
        }

        public byte[] SignalOff()
        {
            return turnOff;
        }

    }

}
