/*
 * Stores bytes in a fixed-size circular array. Add and FastAdd copy data in at addptr, FastRemove
 * copies it out from remptr, and both pointers wrap to zero at BUFFER_SIZE. Available counts the
 * stored bytes and tells a full buffer (pointers equal, Available above zero) from an empty one
 * (pointers equal, Available zero). Only the update of Available is inside thisLock; the pointers
 * are read and moved without it.
 */
using System;
using NLog;

namespace DataAcquisitionLayer.Model
{
    public class RingBuffer
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private const uint BUFFER_SIZE = 5000000;

        private byte[] ringBuffer = new byte[BUFFER_SIZE];

        private uint addptr = 0;
        private uint remptr = 0;

        public int Available { get; set; } = 0;

        private object thisLock = new object();

        /// <summary>
        /// Copies byte by byte and stops right after the byte that brings addptr onto remptr,
        /// dropping the rest of addData; addData must hold at least nbytes bytes.
        /// </summary>
        public void Add(byte[] addData, uint nbytes)
        {
            long ii;

            if (addptr == remptr && Available > 0)
            {
                logger.Error("Buffer overflow.  addptr: " + addptr.ToString() + ", remptr: " + remptr.ToString());
                return;
            }

            for (ii = 0; ii < nbytes; ii++)
            {
                ringBuffer[addptr++] = addData[ii];
                if (addptr >= BUFFER_SIZE)
                {
                    addptr = 0;
                }
                if (addptr == remptr)
                {
                    logger.Error("Buffer overflow.  addptr: " + addptr.ToString() + ", remptr: " + remptr.ToString());
                    break;
                }
            }
            lock (thisLock)
            {

                // After a break, ii indexes the last byte written, so ii + 1 bytes count: with
                // nbytes 10 and a break at ii 3, Available grows by 4.
                Available += Convert.ToInt32(ii < nbytes ? (ii + 1) : nbytes);
                // Reaching the size is only logged; nothing is rejected here.
                if (Available >= BUFFER_SIZE)
                {
                    logger.Error("Buffer overflow.  datasize: " + Available.ToString());

                }
            }
        }

        /// <summary>
        /// Same contract as Add, but copies in blocks: each block runs to the end of the data or
        /// the end of the array, whichever comes first, and is cut short at remptr.
        /// </summary>
        public void FastAdd(byte[] addData, uint nbytes)
        {
            if (addptr == remptr && Available > 0)
            {
                logger.Error("Buffer overflow.  addptr: " + addptr.ToString() + ", remptr: " + remptr.ToString());
                return;
            }

            uint numBytes = 0;
            uint srcIndex = 0;
            while (srcIndex < nbytes)
            {
                if ((addptr + nbytes - srcIndex) < BUFFER_SIZE)
                {
                    numBytes = nbytes - srcIndex;
                }
                else
                {
                    numBytes = BUFFER_SIZE - addptr;
                }

                // Example: with addptr 4,999,990, remptr 5 and 30 bytes, the first block fills the
                // last 10 slots and wraps addptr to 0, the second is cut from 20 to 5, and
                // Available grows by 15.
                if (addptr < remptr && remptr < (addptr + numBytes))
                {
                    // add would wrap around remove if copy of full available
                    numBytes = remptr - addptr;
                }

                Buffer.BlockCopy(addData, Convert.ToInt32(srcIndex), ringBuffer, Convert.ToInt32(addptr), Convert.ToInt32(numBytes));
                addptr += numBytes;
                if (addptr >= BUFFER_SIZE)
                {
                    addptr = 0;
                }
                srcIndex += numBytes;

                if (addptr == remptr)
                {
                    logger.Error("Buffer overflow.  addptr: " + addptr.ToString() + ", remptr: " + remptr.ToString());
                    break;
                }
            }

            lock (thisLock)
            {
                Available += Convert.ToInt32(srcIndex);
                if (Available >= BUFFER_SIZE)
                {
                    logger.Error("Buffer overflow.  datasize: " + Available.ToString());
                }
            }
        }

        /// <summary>
        /// Reads nBytesRemove bytes without checking Available, so callers must request at most
        /// Available. Otherwise stale bytes are returned and Available goes negative, which is only
        /// logged. A request of zero returns an empty array.
        /// </summary>
        public byte[] FastRemove(uint nBytesRemove)
        {
            byte[] remData = new byte[nBytesRemove];
            uint numBytes = 0;
            uint destIndex = 0;
            while (destIndex < nBytesRemove)
            {
                // Example: with remptr 4,999,998 and 5 bytes requested, the first block copies 2
                // bytes up to the end and wraps remptr to 0, and the next copies the remaining 3.
                if ((remptr + nBytesRemove - destIndex) < BUFFER_SIZE)
                {
                    numBytes = nBytesRemove - destIndex;
                }
                else
                {
                    numBytes = BUFFER_SIZE - remptr;
                }

                Buffer.BlockCopy(ringBuffer, Convert.ToInt32(remptr), remData, Convert.ToInt32(destIndex), Convert.ToInt32(numBytes));
                remptr += numBytes;
                if (remptr >= BUFFER_SIZE)
                {
                    remptr = 0;
                }
                destIndex += numBytes;
            }

            lock (thisLock)
            {
                Available -= Convert.ToInt32(nBytesRemove);
                if (Available < 0)
                {
                    logger.Error("Buffer underflow.  datasize: " + Available.ToString());
                }
            }

            return remData;
        }
    }

}
