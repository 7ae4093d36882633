/*
 * Wraps native VISA calls for one instrument behind methods that report failure through
 * BaseReturnData instead of exceptions. The constructor opens a default resource manager,
 * OpenSession opens a session on it by address, and the write, read, flush and attribute methods
 * then all act on that session handle. A negative status from a native call marks the result as
 * failed, and a failed write also raises DeviceLosted. FindDevices uses only the resource manager,
 * so it does not need an open session. Close releases the session before the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using KeySightAdapter.VisaWrapper;

namespace KeySightAdapter
{
    /// <summary>
    /// Holds one resource manager handle, opened in the constructor, and at most one session
    /// handle. Close releases both.
    /// </summary>
    public class VisaInstrument
    {
        /// <summary>
        /// Handle from viOpenDefaultRM that sessions and resource searches are opened under; it is
        /// reset to zero by Close or by a failed OpenSession.
        /// </summary>
        private int m_nResourceManager;
        /// <summary>
        /// Session handle passed to every read, write, flush and attribute call; it is zero while
        /// no session is open.
        /// </summary>
        private int m_nSession;

        /// <summary>
        /// Raised only from WriteBytes when viWrite returns a negative status; read failures do not
        /// raise it.
        /// </summary>
        public event Action DeviceLosted;

        public VisaInstrument()
        {
            OpenResourceManager();
        }


        ~VisaInstrument()
        {
         
        }

        //关闭会话
        public void Close()
        {
            // A zero handle means it was never opened, so it is skipped.
            if (this.m_nSession != 0)
            {
                visa32.viClose(this.m_nSession);
                // Resetting each handle after closing it means a second Close call does nothing.
                this.m_nSession = 0;
            }
            if(this.m_nResourceManager!=0)
            {
                visa32.viClose(this.m_nResourceManager);
                this.m_nResourceManager = 0;
            }
           
        }

        public string log;

        /// <summary>
        /// The null check lets a failed write go ahead when nothing is subscribed.
        /// </summary>
        private void DeviceLost()
        {
            if (DeviceLosted != null)
            {
                DeviceLosted();
            }
        }

        //发送数据
        public BaseReturnData WriteBytes(byte[] DataArray)
        {
            BaseReturnData baseReturnData = new BaseReturnData();
            // The count reported by viWrite is returned in IntValue; a non-negative status counts
            // as success even if fewer bytes than DataArray.Length were written.
            int writtenCount;
            // Only a negative status counts as failure, and it raises DeviceLosted.
            if (visa32.viWrite(m_nSession, DataArray, DataArray.Length, out writtenCount) < 0)
            {
                baseReturnData.HasError = true;
                baseReturnData.Log = "KeySight发送数据失败";
                DeviceLost();
                return baseReturnData;
            }
            baseReturnData.IntValue = writtenCount;
            return baseReturnData;
        }

        //读取数据
        public BaseReturnData ReadBytes()
        {
            BaseReturnData baseReturnData = new BaseReturnData();
            List<byte[]> chunkList = new List<byte[]>();

            int status = -1;
            bool isReadSuccessed = false;
            do
            {
                int SizeByte = 1024;
                int BytesReaded = 0;
                byte[] BufferByte = new byte[SizeByte];

                // Reads in 1024-byte chunks. VI_SUCCESS_MAX_CNT continues the loop; VI_SUCCESS or
                // VI_SUCCESS_TERM_CHAR ends it as success; any other status fails. For example, a
                // 2500-byte reply arrives as 1024 + 1024 + 452 bytes and is joined below.
                status=visa32.viRead(this.m_nSession, BufferByte, SizeByte, out BytesReaded);
                // Bytes are kept from every pass, including the pass that ends the read, so the
                // last partial chunk is not lost.
                if(BytesReaded > 0)
                {
                    byte[] FinalByte = new byte[BytesReaded];
                    Array.Copy(BufferByte, 0, FinalByte, 0, BytesReaded);
                    chunkList.Add(FinalByte);

                }
                // A timeout or error status is neither of these nor VI_SUCCESS_MAX_CNT, so the
                // loop exits with isReadSuccessed still false.
                if (status == visa32.VI_SUCCESS || status == visa32.VI_SUCCESS_TERM_CHAR)
                {
                    isReadSuccessed=true;
                    break;
                }
            } while (status == visa32.VI_SUCCESS_MAX_CNT);

            if (!isReadSuccessed)
            {
                // On failure, any chunks already received are discarded.
                baseReturnData.HasError = true;
                baseReturnData.Log = "KeySight读取数据失败";
                return baseReturnData;
                
            }

            // A successful read with no bytes leaves ByteArray at length zero.
            if (chunkList.Count > 0)
            {
                int totalLength = chunkList.Sum(o => o.Length);
                baseReturnData.ByteArray = new byte[totalLength];

                int offset = 0;

                // Chunks are copied in the order they arrived, with offset advancing by each
                // chunk's length, so the joined array matches the byte stream.
                for (int i = 0; i < chunkList.Count; i++)
                {
                    byte[] chunk = chunkList[i];
                    chunk.CopyTo(baseReturnData.ByteArray, offset);
                    offset += chunk.Length;
                }
            }

            return baseReturnData;

        }

        /// <summary>
        /// The write buffer is flushed before the read buffer, and both returned statuses are
        /// ignored.
        /// </summary>
        public void FlushCatch()
        {
            visa32.viFlush(this.m_nSession, visa32.VI_WRITE_BUF);
            visa32.viFlush(this.m_nSession, visa32.VI_READ_BUF);
        }

        private BaseReturnData OpenResourceManager()
        {
            BaseReturnData baseReturnData = new BaseReturnData();
            // The constructor discards this result, so a failed manager open only shows up as
            // failures in later calls.
            if (visa32.viOpenDefaultRM(out m_nResourceManager) < 0)
            {
                baseReturnData.HasError = true;
                baseReturnData.Log = "连接设备失败";
                visa32.viClose(this.m_nResourceManager);
            }
            return baseReturnData;
        }

        //连接设备
        public BaseReturnData OpenSession(string deviceAddress)
        {
            BaseReturnData baseReturnData = new BaseReturnData();
            // The session is opened with VI_TMO_IMMEDIATE as the open timeout. On failure the
            // resource manager is closed as well; KeysightServer creates a fresh instance for each
            // open.
            if (visa32.viOpen(this.m_nResourceManager, deviceAddress, visa32.VI_NO_LOCK, visa32.VI_TMO_IMMEDIATE, out m_nSession) < 0)
            {
                baseReturnData.HasError = true;
                baseReturnData.Log = "连接设备失败";
                visa32.viClose(this.m_nResourceManager);
                visa32.viClose(this.m_nSession);
                this.m_nResourceManager = 0;
                // Both handles are reset, so a later Close skips them.
                this.m_nSession = 0;
            }
            return baseReturnData;
        }

        //查询所有的设备
        public BaseReturnData FindDevices()
        {
            BaseReturnData baseReturnData = new BaseReturnData();
            try
            {
                List<string> listData = new List<string>();
                // VISA resource expressions: the first matches instrument-class resources, the
                // second matches raw socket resources.
                listData.Add("?*INSTR");
                listData.Add("?*SOCKET");

                // The set drops names found under both patterns.
                System.Collections.Generic.HashSet<string> stringHashSet = new System.Collections.Generic.HashSet<string>();

                foreach (string item in listData)
                {
                    int findList;
                    int foundCount;

                    // VI_FIND_BUFLEN is the buffer size VISA defines for one resource name.
                    System.Text.StringBuilder resourceName = new System.Text.StringBuilder(visa32.VI_FIND_BUFLEN);

                    //根据规则查询设备名调用一次后返回数量和第一个符合条件的设备
                    visa32.viFindRsrc(this.m_nResourceManager, item, out findList, out foundCount, resourceName);

                    //找到的结果大于0
                    if (foundCount > 0)
                    {
                        //结果第一个名字长度大于0
                        if (resourceName.Length > 0)
                        {
                            //实际的设备第一个名字
                            stringHashSet.Add(resourceName.ToString());
                        }

                        //循环依次获取后面所有符合条件的设备，是否完了
                        for (int i = 1; i < foundCount; i++)
                        {
                            // Names after the first are read into a builder of the same capacity.
                            StringBuilder stringBuilder = new StringBuilder(visa32.VI_FIND_BUFLEN);
                            // The status of viFindNext is not checked, so each name is added from
                            // whatever the builder holds after the call.
                            visa32.viFindNext(findList, stringBuilder);
                            stringHashSet.Add(stringBuilder.ToString());
                        }
                        // The find-list handle is closed only when the search reported at least
                        // one match.
                        visa32.viClose(findList);
                    }
                }

                // List order follows the HashSet's enumeration, not the order in which resources
                // were found.
                baseReturnData.StringList = stringHashSet.ToList();
           
            }
            catch (Exception exe)
            {
                baseReturnData.HasError = true;
                baseReturnData.Log = "查找设备失败,"+ exe.Message;
            }
            return baseReturnData;
        }

        //设置读取设备返回字符的超时时间
        public BaseReturnData SetTimeoutMilliSeconds(int milliSeconds)
        {
            BaseReturnData baseReturnData = new BaseReturnData();
            // VI_ATTR_TMO_VALUE bounds each viRead and viWrite on the session. KeysightServer
            // passes its stored value here, which is 20000 unless changed.
            if (visa32.viSetAttribute(m_nSession, visa32.VI_ATTR_TMO_VALUE, milliSeconds) < 0)
            {
                baseReturnData.HasError = true;
            }
            return baseReturnData;
        }

        public BaseReturnData SetATTR_TERMCHAR_EN()
        {
            BaseReturnData baseReturnData = new BaseReturnData();
            // With termination enabled, viRead stops at the session's termination character and
            // returns VI_SUCCESS_TERM_CHAR, which ReadBytes accepts as a complete reply.
            if (visa32.viSetAttribute(m_nSession, visa32.VI_ATTR_TERMCHAR_EN, 1) < 0)
            {
                baseReturnData.HasError = true;
            }
            return baseReturnData;
        }

        public BaseReturnData GetAttributeType()
        {
            BaseReturnData baseReturnData = new BaseReturnData();
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(100);
            // Reads the session's resource class, such as the INSTR or SOCKET class that
            // FindDevices searches by.
            if (visa32.viGetAttribute(m_nSession, visa32.VI_ATTR_RSRC_CLASS, stringBuilder) < 0)
            {
                baseReturnData.HasError = true;
            }
            // Upper-cased so that callers can compare against "SOCKET" without regard to case.
            baseReturnData.StringValue = stringBuilder.ToString().ToUpper();
                    
            // StringValue is filled even when HasError is set, so a caller comparing only
            // StringValue sees a name that does not match "SOCKET" and takes no socket-specific
            // step.
            return baseReturnData;
        }



    }
}
