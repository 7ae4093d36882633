/*
 * Wraps one VisaInstrument session in command and response helpers. OpenDevice discards any
 * earlier session, opens a new one, records DeviceID only on success, reapplies the stored timeout
 * and, for socket resources, enables the termination character. SendAndRead writes a command,
 * pauses, then reads; it tries this three times, then reconnects and tries once more. Two lock
 * objects are used: mReadAndWriteLock spans a whole SendAndRead exchange, and mReadOrWriteLock
 * spans each single write or read. Nearly every device access is followed by a short Thread.Sleep.
 */
using System;
using System.Text;
using System.Threading;


namespace KeySightAdapter
{
    public class KeysightServer
    {
        /// <summary>
        /// Replaced by OpenDevice on every open, so all other methods act on whichever instance was
        /// created last.
        /// </summary>
        private VisaInstrument visaserver;
        public bool AdapterIsLock;

        //万一用户长时间不收数据默认20秒
        private int mAccessTimeOutTime = 20000;
        public KeysightServer()
        {
            // No session is opened here; OpenDevice must run before commands can reach a device,
            // and it discards this instance.
            visaserver = new VisaInstrument();
        }

        //检测设备连接状态
        public bool CheckConnectState
        {
            get
            {
                // Goes through SendAndRead, so a failing check can cost three attempts plus a
                // reconnect before it returns false.
                BaseReturnData baseReturnData = this.SendAndRead("*IDN?");
                if (baseReturnData.HasError)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// 设备是否连接
        /// </summary>
        public bool DeviceConnectState
        {
            get;
            // Set true only by a successful OpenDevice, and set false by a failed open or a failed
            // ReadString.
            private set; //用户端只读，不可写
        }

        /// <summary>
        /// 重新连接上次有效的IP设备，返回连接报告
        /// </summary>
        public BaseReturnData ReConnect()
        {
            BaseReturnData baseReturnData = new BaseReturnData();
            // DeviceID is assigned only after a successful open, so before the first success this
            // returns an error without touching the session.
            if(string.IsNullOrEmpty(DeviceID))
            {
                baseReturnData.HasError = true;
                baseReturnData.Log = "没有设备ID，无法连接";
                return baseReturnData;
            }
            return OpenDevice(DeviceID);
        }

        /// <summary>
        /// 设置设备接收数据超时时限
        /// </summary>
        /// <param name="milliSecind">超时时限 毫秒，负数表示无限</param>
        /// <returns></returns>
        public bool SetTimeoutTime(int milliSecind)
        {
            // The value is stored even if setting it fails, so the next OpenDevice applies it
            // again; the method returns HasError, so true means the call failed.
            mAccessTimeOutTime = milliSecind;
            BaseReturnData baseReturnData = visaserver.SetTimeoutMilliSeconds(mAccessTimeOutTime);
            Thread.Sleep(50);
            return baseReturnData.HasError;
        }

        /// <summary>
        /// 开启设备会话
        /// </summary>
        /// <param name="deviceid">设备地址</param>
        public BaseReturnData OpenDevice(string deviceid)
        {
            BaseReturnData openstate = new BaseReturnData();
            // Closing and discarding the old session first means a failed open leaves an unopened
            // instance, while DeviceID keeps the last good address for ReConnect.
            if (visaserver != null)
            {
                visaserver.Close();
                visaserver = null;
            }
            visaserver = new VisaInstrument();
            openstate = visaserver.OpenSession(deviceid);
            Thread.Sleep(10);
           
            if (openstate.HasError)
            {
                DeviceConnectState = false;
                return openstate;
            }
            DeviceConnectState = true;
            DeviceID = deviceid;

            // Overwrites whatever Log the open returned, e.g. "连接成功,设备地址为TCPIP0::…" for the
            // address just opened.
            openstate.Log = string.Format("连接成功,设备地址为{0}",DeviceID);

            // The new instance does not carry the previous timeout, so it is set again here; its
            // result is not checked.
            visaserver.SetTimeoutMilliSeconds(mAccessTimeOutTime);
            Thread.Sleep(10);
            BaseReturnData baseReturnData= visaserver.GetAttributeType();
            Thread.Sleep(10);
            // For raw socket resources the VISA termination-character attribute is enabled so
            // reads can end on the terminator.
            if (baseReturnData.StringValue == "SOCKET")
            {
                visaserver.SetATTR_TERMCHAR_EN();
                Thread.Sleep(10);
            }
           
            return openstate;
            
        }

        /// <summary>
        /// 关闭会话
        /// </summary>
        public void Close()
        {
            // DeviceConnectState and DeviceID are left unchanged, so ReConnect can later reopen
            // the same address.
            if (visaserver != null)
            {
                visaserver.Close();
                Thread.Sleep(10);
            }
        }

        public void FlushCatch()
        {
            visaserver.FlushCatch();
            Thread.Sleep(10);
        }

        public BaseReturnData SendAndRead(string cmd, bool printLog = true)
        {
            BaseReturnData error = new BaseReturnData();
            try
            {
                // The outer lock keeps two SendAndRead exchanges from interleaving; SendCmd and
                // ReadString take only the inner lock, so direct calls to them can still land
                // between this write and read.
                lock (mReadAndWriteLock)
                {
                    //尝试3次读取设备射频输出字符
                    for (int i = 3; i > 0; i--)
                    {
                        // The write result is overwritten by the read below, so a failed write
                        // shows up only as a failed read.
                        error = SendCmd(cmd, printLog);
                        // Gives the device 100 ms to produce its answer; e.g. if the first read
                        // fails and the second succeeds, the command has been sent twice.
                        Thread.Sleep(100);
                        error = ReadString();
                        if (!error.HasError)
                            return error;
                    }
                    //如果现在连接错误，则重新连接设备，并再做尝试发送
                    if (error.HasError)
                    {
                        // ReConnect replaces visaserver while the outer lock is held; if
                        // reconnecting fails, the last read error is returned, not the reconnect
                        // error.
                        BaseReturnData baseReturnData = this.ReConnect();
                        if (!baseReturnData.HasError)
                        {
                            // A single attempt, without the 100 ms pause used in the loop.
                            error = SendCmd(cmd, printLog);
                            error = ReadString();
                        }
                    }
                }
                return error;
            }
            catch (Exception exe)
            {
                // error may be the object returned by the last inner call, so it can keep fields
                // set there.
                error.HasError = true;
                error.Log = string.Format("执行命令出错,错误信息:{0}", exe.Message);
                return error;
            }
        }
        /// <summary>
        /// 是否存在遗留的错误
        /// </summary>
        /// <returns>true when the read fails or the meter's error code is not 0</returns>
        public bool ReadSystemError_HasError()
        {
            // Takes neither lock. The text before the first comma is parsed: "+0,\"No error\""
            // gives 0 and returns false, "-113,…" returns true, and an empty or unparsable reply
            // returns true.
            visaserver.WriteBytes(Encoding.UTF8.GetBytes("SYST:ERR?\n"));
            Thread.Sleep(10);
            BaseReturnData baseReturnData = visaserver.ReadBytes();
            Thread.Sleep(10);
            int errorCode;
            return baseReturnData.HasError || !int.TryParse(Encoding.UTF8.GetString(baseReturnData.ByteArray).Split(',')[0], out errorCode) || errorCode != 0;
        }

        /// <summary>
        /// 从设备读取表示字符
        /// </summary>
        public BaseReturnData ReadString()
        {
            BaseReturnData error = new BaseReturnData();
            try
            {
                lock (mReadOrWriteLock)
                {
                    // Only the device read is locked; decoding happens after the lock is released.
                    error = visaserver.ReadBytes();
                    Thread.Sleep(20);
                }
                if (error.HasError)
                {
                    DeviceConnectState = false;
                    return error;
                }
                // Trim strips the trailing newline terminator and surrounding whitespace from the
                // reply.
                error.StringValue = Encoding.UTF8.GetString(error.ByteArray).Trim();
                return error;


            }
            catch (Exception exe)
            {
                DeviceConnectState = false;
                error.HasError = true;
                error.Log = string.Format("执行命令出错,错误信息:{0}", exe.Message);
                return error;
            }

            
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        public BaseReturnData SendCmd(string cmd, bool printLog = true, int sleepmicroSecond = 0)
        {
            // Every embedded "\n" is removed and exactly one is appended: "MEAS?" and "MEAS?\n"
            // both become "MEAS?\n", and "A\nB" becomes "AB\n"; "\r" is kept.
            cmd = cmd.Replace("\n", "") + "\n";

            BaseReturnData error = new BaseReturnData();
            try
            {
                lock (mReadOrWriteLock)
                {                    
                    error = visaserver.WriteBytes(Encoding.UTF8.GetBytes(cmd));
                    // The value goes straight to Thread.Sleep, so it is in milliseconds; zero or
                    // negative falls back to 10 ms.
                    if (sleepmicroSecond > 0)
                    {
                        Thread.Sleep(sleepmicroSecond);
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                    return error;
                }



            }
            catch (Exception exe)
            {
                error.HasError = true;
                error.Log = string.Format("执行命令出错,错误信息:{0}", exe.Message);
                return error;
            }
        }

        /// <summary>
        /// 发送字节流
        /// </summary>
        public BaseReturnData SendByteArray(byte[] byteArray, bool printLog = true)
        {
            BaseReturnData error = new BaseReturnData();
            try
            {
                lock (mReadOrWriteLock)
                {
                    // Bytes are written exactly as given, with no terminator added.
                    error = visaserver.WriteBytes(byteArray);
                    Thread.Sleep(10);
                }
                return error;
            }
            catch (Exception exe)
            {
                error.HasError = true;
                error.Log = string.Format("发送字节流出错,错误信息:{0}", exe.Message);
                return error;
            }
        }

        /// <summary>
        /// 读取字节流
        /// </summary>
        /// <returns></returns>
        public BaseReturnData ReadByteArray(string cmd, bool printLog = true)
        {
            BaseReturnData error = new BaseReturnData();
            try
            {
                lock (mReadOrWriteLock)
                {
                    // cmd is written unchanged, with no newline handling as in SendCmd. The read
                    // stays in the lock, so no other write or read lands between the two.
                    error = visaserver.WriteBytes(Encoding.UTF8.GetBytes(cmd));
                    Thread.Sleep(10);

                    // A failed write returns at once, so no read is attempted.
                    if (error.HasError)
                    {
                        return error;
                    }

                    error = visaserver.ReadBytes();
                    Thread.Sleep(10);
                }
                return error;
            }
            catch (Exception exe)
            {
                error.HasError = true;
                error.Log = string.Format("执行命令出错,错误信息:{0}", exe.Message);
                return error;
            }
        }
         
        /// <summary>
        /// 设备IP地址
        /// </summary>
        public string DeviceID
        {
            // Assigned only by a successful OpenDevice; ReConnect reopens this address.
            get;
            private set;
        }

        //设备名称
        public string DeviceName { get; set; }

        /// <summary>
        /// Held for a whole SendAndRead exchange, including its retries and reconnect.
        /// </summary>
        private object mReadAndWriteLock = new object();
        /// <summary>
        /// Held for each single write or read, and also by ReadByteArray for its write and read
        /// together.
        /// </summary>
        private object mReadOrWriteLock = new object();
        //查找设备IP
        public BaseReturnData FindDevice()
        {
            BaseReturnData baseReturnData = visaserver.FindDevices();
            Thread.Sleep(20);
            return baseReturnData;
        }
    }
}
