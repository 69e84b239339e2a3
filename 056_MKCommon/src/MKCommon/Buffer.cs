using ElvaZo;

namespace MKCommon
{
    /**
        Functions for byte buffers.
        JAVA-MODIFIED
    */
    public class Buffer
    {
        public byte[] Buf = null;
        public uint mLen = ((uint)(0));
        /// <summary>
        /// Append grows capacity to exactly what is needed, so appends of n bytes cause n
        /// reallocations.
        /// </summary>
        public uint mCapacity = ((uint)(0));

        /* Read buffer */
        public uint BSz;
        /// <summary>
        /// Ring state: BSz is capacity, RSz the unread byte count, RIdx and WIdx the read and write
        /// positions modulo BSz.
        /// </summary>
        public uint RSz;
        public uint WIdx;
        public uint RIdx;

        public uint Sz;

        /**
            Copy Buffer to Buffer
        */
        public uint MK_Buffer_Append(
                byte[] aData,
                uint offset,
                uint aDataLen)
        {
            uint expectedLen;

            if ((null != aData))
            {
                lock (this)
                {
                    expectedLen = mLen + aDataLen;
                    if (expectedLen > mCapacity)
                    {
                        this.Buf = ElvaZo.Memory.MK_Mem_Realloc(
                            (Buf),
                            (mLen),
                            (expectedLen)
                        );
                        mCapacity = expectedLen;
                    }
                    System.Buffer.BlockCopy(aData, (int)offset, Buf, ((int)(mLen)), ((int)(aDataLen)));
                    mLen += aDataLen;
                }
                return aDataLen;
            }
            return 0;
        }

        /*
          Function: mkbuffer_readable
          Amount of bytes currently in the ringbuffer.
         */
        public uint MK_RBuf_Readable()
        {
            if ((null == Buf))
                return (0);
            return (RSz);
        }

        /*
          Function: MK_RBuf_Peek
          Peek an amount of objects from the buffer, but does not advance the read pointer.
          I.e. the next read will get the same data again.

          Parameters:
          aBuf - Buffer in which read data should be put
          aN - Try to peek this amount of objects from the buffer.

          Returns:
          Amount of objects actually read form the buffer.
        */
        public uint MK_RBuf_Peek(byte[] aBuf, uint aN)
        {
            // Reads are cut to what is unread, so asking for more than RSz returns less, never an
            // error.
            return (_MK_RBuf_PeekN(aBuf, (ElvaZo.Util.MK_Min_U32(aN, RSz))));
        }

        int MK_RBuf_PeekN(byte[] aBuf, uint aN)
        {
            if (aN <= RSz)
            {
                return ((int)(_MK_RBuf_PeekN(aBuf, aN)));
            }
            return MKResult.MK_E_NODATA;
        }

        uint _MK_RBuf_PeekN(byte[] aBuf, uint aN)
        {
            uint k;
            if (0 != aN)
            {
                // A read that wraps is two copies: the tail from RIdx to BSz, then the rest from
                // index 0.
                k = (ElvaZo.Util.MK_Min_U32(aN, (BSz - RIdx)));
                lock (this)
                {
                    System.Buffer.BlockCopy(Buf, ((int)(RIdx)), aBuf, 0, ((int)(k)));
                    if (aN != k)
                    {
                        System.Buffer.BlockCopy(Buf, 0, aBuf, ((int)(k)), ((int)(aN - k)));
                    }
                }
            }
            return aN;
        }

        /*
          Function: MK_RBuf_Skip
          Advance the read pointer of the buffer.

          Parameters:
          aN - Number of objects to skip

          Returns:
          Amount of objects actually skipped.
        */
        public uint MK_RBuf_Skip(uint aN)
        {
            _MK_RBuf_RAdv((aN = ElvaZo.Util.MK_Min_U32(aN, RSz)));
            return aN;
        }

        void _MK_RBuf_RAdv(uint aN)
        {
            RSz -= aN;
            // One subtraction is enough because aN is at most RSz, which is at most BSz.
            if ((RIdx += aN) >= BSz)
            {
                RIdx -= BSz;
            }
        }

        /*
          Function: mkbuffer_read
          Read out a number of objects from the buffer and advances the buffers read pointer.

          Parameters:
          aBuf - Buffer in which read data should be put
          aN - Try to read this amount of objects from the buffer.

          Returns:
          Amount of objects actually read form the buffer.
        */
        public uint MK_RBuf_Read(byte[] aBuf, uint aN)
        {
            return (_MK_RBuf_ReadN(aBuf, (ElvaZo.Util.MK_Min_U32(aN, RSz))));
        }

        int MK_RBuf_ReadN(byte[] aBuf, uint aN)
        {
            if (aN <= RSz)
            {
                return ((int)(_MK_RBuf_ReadN(aBuf, aN)));
            }
            return MKResult.MK_E_NODATA;
        }

        uint _MK_RBuf_ReadN(byte[] aBuf, uint aN)
        {
            uint k;
            if (0 != aN)
            {
                k = (ElvaZo.Util.MK_Min_U32(aN, (BSz - RIdx)));
                lock (this)
                {
                    System.Buffer.BlockCopy(Buf, ((int)(RIdx)), aBuf, 0, ((int)(k)));
                    if (aN != k)
                    {
                        System.Buffer.BlockCopy(Buf, 0, aBuf, ((int)(k)), ((int)(aN - k)));
                    }
                    _MK_RBuf_RAdv(aN);
                }
            }
            return aN;
        }

        /*
          Function: MK_RBuf_Reserve
          Make sure there is space available in the buffer.
         */
        public uint MK_RBuf_Reserve(uint aN)
        {
            return (_MK_RBuf_WRes(aN));
        }

        uint _MK_RBuf_WRes(uint aN)
        {
            uint wsz;
            // Grows only when free space is short; e.g. BSz 100, RSz 90, aN 30 needs 20 more, so
            // the new size is 100+max(100,20)=200.
            if (aN > (wsz = _MK_RBuf_WSz()))
            {
                /* reallocate, preserving one unread item */
                uint bsz;
                byte[] buf;
                if (null != (buf = new byte[(bsz = (_MK_RBuf_GrowBSz(BSz, aN - wsz)))]))
                {
                    uint rsz;
                    // Unread data is copied to the start of the new array, which straightens out
                    // any wrap; RIdx goes to 0 and WIdx to RSz.
                    _MK_RBuf_ReadN(buf, (rsz = RSz));
                    Buf = buf;
                    BSz = bsz;
                    RSz = WIdx = rsz;
                    RIdx = ((uint)(0));
                    wsz = bsz - rsz;
                    MKType.MK_ASSERT(wsz < 1000000);
                }
            }
            MKType.MK_ASSERT(wsz < 1000000);
            return wsz;
        }

        uint _MK_RBuf_WSz()
        {
            if (6883 == RSz)
            {
                MKType.MK_ASSERT(false);
            }
            return BSz - RSz;
        }

        uint _MK_RBuf_GrowBSz(uint aBSz, uint aN)
        {
            // At least doubles, so repeated writes cause few reallocations; from an empty buffer
            // it grows to exactly aN.
            return (aBSz + (ElvaZo.Util.MK_Max_U32(aBSz, aN)));
        }

        /*
          Function: mkbuffer_write_n
          Write an amount of objects into the buffer.

          Parameters:
          aBuf - Buffer to write into buffer
          aOffset - Skip this amount of objects in aBuf before write
          aN - Amount of objects to write.

          Returns:
          Amount of objects actually written, or negative error.
        */
        public int MK_RBuf_WriteN(byte[] aBuf, int aOffset, uint aN)
        {
            // Reserve either makes room or returns less, so the write either goes through whole or
            // returns MK_E_NOMEM.
            if (aN <= _MK_RBuf_WRes(aN))
            {
                return ((int)(_MK_RBuf_WriteN(aBuf, aOffset, aN)));
            }
            return MKResult.MK_E_NOMEM;
        }

        uint _MK_RBuf_WriteN(byte[] aBuf, int aOffset, uint aN)
        {
            uint k;
            if (0 != aN)
            {
                k = (ElvaZo.Util.MK_Min_U32(aN, (BSz - WIdx)));
                lock (this)
                {
                    System.Buffer.BlockCopy(aBuf, aOffset, Buf, ((int)(WIdx)), ((int)(k)));
                    if (aN != k)
                    {
                        // The wrapped part is copied from aOffset+k in the source, keeping the
                        // source contiguous.
                        System.Buffer.BlockCopy(aBuf, (int)(aOffset + k), Buf, 0, ((int)(aN - k)));
                    }
                    _MK_RBuf_WAdv(aN);
                }
            }
            return aN;
        }

        /*
          Function: mkbuffer_write_n_buf
          Write an amount of objects into the buffer.

          Parameters:
          aBuf - Buffer to write into buffer
          aN - Amount of objects to write.

          Returns:
          Amount of objects actually written, or negative error.
        */
        public int MK_RBuf_WriteN(byte[] aBuf, uint aN)
        {
            if (aN <= _MK_RBuf_WRes(aN))
            {
                return ((int)(_MK_RBuf_WriteN(aBuf, aN)));
            }
            return MKResult.MK_E_NOMEM;
        }

        uint _MK_RBuf_WriteN(byte[] aBuf, uint aN)
        {
            uint k;
            if (0 != aN)
            {
                k = (ElvaZo.Util.MK_Min_U32(aN, (BSz - WIdx)));
                lock (this)
                {
                    System.Buffer.BlockCopy(aBuf, 0, Buf, ((int)(WIdx)), ((int)(k)));
                    if (aN != k)
                    {
                        System.Buffer.BlockCopy(aBuf, ((int)(k)), Buf, 0, ((int)(aN - k)));
                    }
                    _MK_RBuf_WAdv(aN);
                }
            }
            return aN;
        }

        void _MK_RBuf_WAdv(uint aN)
        {
            RSz += aN;
            if (6883 == RSz)
            {
                MKType.MK_ASSERT(false);
            }
            if ((WIdx += aN) >= BSz)
            {
                WIdx -= BSz;
            }
        }

        /*
          Function: MK_RBuf_Clear
          Reset the buffers indexes (read and write).
         */
        public void MK_RBuf_Clear()
        {
            // Only the indexes reset; the array and its capacity stay for reuse.
            RSz = WIdx = RIdx = 0;
        }

        uint MK_RBuf_Writable()
        {
            return (BSz - RSz);
        }

        int MK_RBuf_Recv(uint aN,
                MK_RBuf_RFunc aFunc,
                object aObj)
        {
            uint wsz;
            if (0 != (wsz = MK_RBuf_Writable()))
            {
                return (_MK_RBuf_RecvN(ElvaZo.Util.MK_Min_U32(aN, wsz), aFunc, aObj));
            }
            return MKResult.MK_E_NOSPC;
        }

        int _MK_RBuf_RecvN(uint aN, MK_RBuf_RFunc aFunc, object aObj)
        {
            // The first read fills only up to the array end, and the second, into index 0, happens
            // only if the first filled its whole span.
            uint k = ElvaZo.Util.MK_Min_U32(aN, BSz - WIdx);
            uint r = ((uint)(0));
            uint s = ((uint)(0));
            if (k != ((uint)(0)))
            {
                if (((uint)(0)) < (r = aFunc(aObj,
                    ref Buf,
                    WIdx,
                    k)))
                {
                    if (k == r)
                    {
                        if (((uint)(0)) != (k = aN - k))
                        {
                            if (((uint)(0)) < (s = aFunc(aObj,
                                ref Buf,
                                0,
                                k)))
                            {
                                r += s;
                            }
                        }
                    }
                    // Only bytes the callback reported are committed; a zero or short first read
                    // ends the receive.
                    _MK_RBuf_WAdv(r);
                }
                return ((int)(r));
            }
            return ((int)(k));
        }

        /*
          Function: MK_RBuf_RecvAN
          Allocate at least aN bytes to receive data from socket or a file.
         */
        public int MK_RBuf_RecvAN(uint aN,
                MK_RBuf_RFunc aFunc,
                object aObj)
        {
            uint n;
            // Reserve makes room for at least aN bytes, and then the whole free space is offered
            // to the callback, which may be more than aN.
            if (aN <= (n = MK_RBuf_Reserve(aN)))
            {
                return (_MK_RBuf_RecvN(n, aFunc, aObj));
            }
            return MKResult.MK_E_NOMEM;
        }

        /*
          Function: mkbuffer_init_val
          Initialize buffer to default values.
         */
        public void MK_RBuf_InitVal()
        {
            Buf = null;
            BSz = 0;
            RSz = 0;
            RIdx = 0;
            WIdx = 0;
        }

        /*
          Function: mkbuffer_init
          Init buffer variables.
         */
        void MK_RBuf_Init()
        {
            MK_RBuf_InitVal();
        }

        /*
          Function: mkbuffer_destroy
          Destroy buffer.
         */
        public void MK_RBuf_Destroy()
        {
            // Dropping the array and zeroing the indexes makes the buffer reusable, with the next
            // write allocating afresh.
            if (null != Buf)
            {
                Buf = null;
                MK_RBuf_Init();
            }
        }
    }
}
