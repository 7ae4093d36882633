/*
 * Finds a supported instrument on the available ports, keeps it in the shared adapter and sends it
 * text commands. ConnectDevice runs the search on a pool thread, while ControlDevice and
 * ReadDevice refuse to send while disconnected. Every search and every command takes mLock, so two
 * of them never overlap on the adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Windows;
using System.Threading.Tasks;
using KeySightAdapter;

namespace DM65DeskTop
{
    /// <summary>
    /// 连接 读取 DM65
    /// </summary>
    public static class DMDriver
    {
        #region public
        /// <summary>
        /// 连接设备
        /// </summary>
        public static async Task<bool> ConnectDevice()
        {
            // The blocking search runs off the calling thread, and the task is awaited before the
            // state is read.
            await Task.Run(() =>
            {
                lock (mLock)
                {
                    if (adapter.DeviceConnectState)
                    {
                        // Leaves only the lambda; a device already connected is kept and reported
                        // as connected.
                        return;
                    }
                    FindAndOpenDevice();
                }

            });
            return adapter.DeviceConnectState;
        }
        /// <summary>
        /// 检查串口是否连接
        /// </summary>
        public static bool IsDeviceConnect()
        {
            return adapter.DeviceConnectState;
        }


        /// <summary>
        /// 控制设备
        /// </summary>
        public static bool ControlDevice(string cmd)
        {
            if (ToolServer.IsNullorEmpty(cmd))
            {
                return false;
            }

            if (!adapter.DeviceConnectState)
            {
                return false;
            }
            lock (mLock)
            {
                var sendResult = adapter.SendCmd(cmd, false);

                // Success means only that the adapter reported no error.
                return !sendResult.HasError;
            }
        }

        /// <summary>
        /// 发送指令,读值
        /// </summary>
        public static BaseReturnData ReadDevice(string cmd)
        {
            var backValue = new BaseReturnData();
            // Checked before the lock, so a disconnected device gets an error result at once
            // instead of waiting on a running command.
            if (!adapter.DeviceConnectState)
            {
                backValue.HasError = true;
                backValue.Log = "设备已断开";
                return backValue;
            }

            lock (mLock)
            {
                backValue = adapter.SendAndRead(cmd, true);
                return backValue;
            }
        }
        /// <summary>
        /// 按键状态
        /// </summary>
        public static BaseReturnData ROUTTERM()
        {
            return ReadDevice("ROUT:TERM?");
        }
        /// <summary>
        /// 常规读值
        /// </summary>
        public static BaseReturnData Read()
        {
            return ReadDevice("READ?");
        }
        #endregion

        public static KeysightServer adapter { get; private set; } = new KeysightServer();

        static object mLock = new object();
        #region private
        static void ConnectDm65WithSerialport()
        {
        }
        /// <summary>
        /// 扫描 找到 DM65连接的端口,并且打开串口
        /// </summary>
        static void FindAndOpenDevice()
        {
            if (adapter != null)
            {
                // The current adapter is closed first; if no port answers with a matching model,
                // it remains the closed adapter.
                adapter.Close();
            }
            // A throwaway adapter lists the ports, and each port is then tried with its own new
            // adapter.
            KeysightServer tempadapter = new KeysightServer();
            var findResult = tempadapter.FindDevice();
            tempadapter.Close();
            if (findResult.HasError)
            {
                return;
            }
            //找到了所有的可用端口
            List<string> portNameList = findResult.StringList;
            //筛选串口
            if (!portNameList.Any())
            {
                return;
            }
            foreach (var portName in portNameList)
            {
                tempadapter = new KeysightServer();
                // A 2000 timeout while probing keeps a silent port from stalling the search; the
                // adapter that is kept gets 5000.
                tempadapter.SetTimeoutTime(2000);
                var openResult = tempadapter.OpenDevice(portName);
                if (openResult.HasError)
                {
                    tempadapter.Close();
                    continue;
                }
                //测试
                var idnResult = tempadapter.SendAndRead("*IDN?", true);
                if (idnResult.HasError)
                {
                    tempadapter.Close();
                    continue;
                }
                if (IsDM65Device(portName, idnResult.StringValue))
                {
                    tempadapter.DeviceName = idnResult.StringValue;
                    tempadapter.SetTimeoutTime(5000);
                    // The first matching port wins, and later ports are not tried.
                    adapter = tempadapter;
                    return;
                }
                tempadapter.Close();

            }
        }

        /// <summary>
        /// 是否是DM65
        /// </summary>
        /// <returns>如果含有这些关键字则返回true</returns>
        static bool IsDM65Device(string deviceId, string modelname)
        {
            // Uppercasing makes the match case-insensitive, and a model string found anywhere in
            // the reply counts.
            modelname = modelname.ToUpper();
            var typeList = new List<string>();
            typeList.Add("DM65");
            typeList.Add("DM55");
            typeList.Add("DM45");
            typeList.Add("HDM3055");
            typeList.Add("HDM3065");
            foreach (var typeName in typeList)
            {
                if (modelname.Contains(typeName))
                {
                    return true;
                }
            }
            return false;
        }


        #endregion
    }

}
