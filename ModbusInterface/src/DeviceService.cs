/*
 * Loads a PLC description (address, station, groups of points) from an XML file and polls the PLC
 * one group at a time over the Fatek protocol. Each returned point value is copied into the Modbus
 * item lists held by RealTimeValueClass, chosen by the point's function code and data type.
 * ModbusTcpInf starts an mbtServer socket server in its constructor and passes that server's
 * custom-function-code refresh on through its own event. When blWO changes, its entries 0 to 23
 * are written into named input status and input register items. The background scan thread starts
 * a round only when groupIndex is 0; each read-complete callback maps the reply, advances
 * groupIndex and requests the next group, so groupIndex is state shared by the loop and the
 * callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using ModbusTCP.DTC;
using System.Xml;
using DeviceServiceEx;
using DeviceServiceEx.Device;
using DeviceService;
using FilesOperation;
using System.IO;

namespace ModbusInterface
{
    /// <summary>
    /// Root of the device description that LoadDeviceService builds from the XML root element.
    /// Every property holds the raw attribute text, so Port is parsed to an int only when a read is
    /// issued and StationNo is passed on as text.
    /// </summary>
    public class DeviceServiceModel
    {
        /// <summary>
        /// 通信IP
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// 通信端口
        /// </summary>
        public string Port { get; set; }
        /// <summary>
        /// 通信站号
        /// </summary>
        public string StationNo { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Groups in XML document order. The scan reads them by index, so this order is the order
        /// in which groups are polled in each round.
        /// </summary>
        public List<DeviceGroupModel> ListDeviceGroup { get; set; }
    }

    /// <summary>
    /// One contiguous block read from the PLC in a single request: IO_Address is the start address
    /// and Length the count passed to ReadSeriesData. ReadPLC issues an M read only when IOType is
    /// exactly "M", and a D read for any other value.
    /// </summary>
    public class DeviceGroupModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// IO地址
        /// </summary>
        public string IO_Address { get; set; }
        private int _Length;
        /// <summary>
        /// 读取长度
        /// </summary>
        public int Length
        {
            get { return _Length; }
            set
            {
                _Length = value;
            }
        }
        /// <summary>
        /// 扫描类型
        /// </summary>
        public string ScanType { get; set; }
        /// <summary>
        /// IO类型：Y、M、S
        /// </summary>
        public string IOType { get; set; }

        /// <summary>
        /// Points of this block. A reply's keys are matched against their IO_Address, and keys with
        /// no match are skipped.
        /// </summary>
        public List<DeviceModel> ListDevice { get; set; }
    }

    /// <summary>
    /// Maps one PLC point to one Modbus item. FunctionCode picks the RealTimeValueClass list ("01"
    /// coils, "02" input status, "03" holding registers, "04" input registers). ModbusAddress is
    /// matched against the item's IOAddress, and DataType with Decimals decides how the reply text
    /// is converted.
    /// </summary>
    public class DeviceModel
    {
        /// <summary>
        /// IO点位地址
        /// </summary>
        public string IO_Address { get; set; }
        /// <summary>
        /// Modbus地址
        /// </summary>
        public string ModbusAddress { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 精确位数
        /// </summary>
        public int Decimals { get; set; }
        /// <summary>
        /// 功能码
        /// </summary>
        public string FunctionCode { get; set; }
        /// <summary>
        /// 标题说明
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// OPC 标志
        /// </summary>
        public string ClientHandle { get; set; }
    }

    /// <summary>
    /// Owns the Modbus server, the Fatek scanner and the scan thread. Call Dispose to stop them,
    /// because the finalizer path releases none of them.
    /// </summary>
    public class ModbusTcpInf : IDisposable
    {
        /// <summary>
        /// Device description loaded once in the constructor; after that, the scan thread and the
        /// read callback only read it.
        /// </summary>
        private DeviceServiceModel dsm;
        private IOModel iom;
        /// <summary>
        /// Created on the scan thread in StartScan0, so it stays null until that thread runs;
        /// Dispose checks for that.
        /// </summary>
        private FatekProtocol fpScan;
        public delegate void CustomFunCodeRefreshWOArgs();
        /// <summary>
        /// Raised with no arguments whenever the mbtServer reports its custom function code
        /// refresh, on whatever thread the server raises its own event.
        /// </summary>
        public event CustomFunCodeRefreshWOArgs CustomFunCodeRefreshWOEvent;
        //线程
        private Thread ScanThread;
        /// <summary>
        /// Index of the group currently being read. 0 means a new round may start, and reaching
        /// ListDeviceGroup.Count ends the round. Both the scan thread and the read-complete
        /// callback write it.
        /// </summary>
        private int groupIndex = 0;

        

        //运行状态标志
        private bool isRun = true;


        //配置文件路径
        private string xmlFilePath = string.Empty;
        //MODBUS服务器
        private mbtServer ms;
        //文档对象
        private XmlDocument xd = new XmlDocument();
        //设备读取模型
        private List<DeviceModel> ltDM;
        //集合变更通知类
        public BindingList<string> blWO = new BindingList<string>();

        private DeviceServiceEx.IOPCServer IOPCServer = null;

        private Channel<Group<Item>> IDeviceChannel = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="CommType"></param>
        public ModbusTcpInf(int CommType, string DeviceServiceName)
        {
            try
            {

                // The server is created and started before the XML is loaded, so it is already
                // running if loading the file throws.
                ms = new mbtServer();
                // Routes the server's refresh to CustomFunCodeRefreshWOEvent through
                // CustomFunCodeRefreshWO.
                ms.CustomFunCodeRefreshWOEvent += new mbtServer.ParamEventArgs3(CustomFunCodeRefreshWO);
                ms.RunSocketServer();

                // The PLC, its groups and points come from XML\<DeviceServiceName>.xml; the PLC is
                // scanned over the Fatek protocol when CommType is 0.
                xmlFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XML", DeviceServiceName + ".xml");
                // Errors while loading the XML, such as a missing file or a non-numeric Length or
                // Decimals, propagate out of the constructor.
                dsm = LoadDeviceService();
                // The handler reads blWO entries by position, so the meaning of each entry is
                // fixed by its index.
                blWO.ListChanged += blWO_ListChanged;
                // Any other CommType leaves the scan thread unstarted, so fpScan stays null and no
                // PLC values are read. The thread is a background thread, so it does not keep the
                // process alive on exit.
                if (CommType == 0)
                {
                    ScanThread = new Thread(StartScan0) { IsBackground = true };
                    ScanThread.Start();
                }

            }
            catch
            {
                // Rethrows unchanged, so the caller sees the original exception.
                throw;
            }
        }



        /// <summary>
        /// Root: Name, IP, Port, StationNo; IOGroup: Name, IOAddress, Length, IOType (M or D), ScanType;
        /// Address: IOName, IOAddress, ModbusAddress, FunctionCode, DataType, Decimals, ClientHandle.
        /// </summary>
        private DeviceServiceModel LoadDeviceService()
        {
            // Loads into the shared xd field, replacing any earlier content.
            xd.Load(xmlFilePath);
            XmlElement root = xd.DocumentElement;
            DeviceServiceModel model = new DeviceServiceModel { Name = root.GetAttribute("Name"), IP = root.GetAttribute("IP"), Port = root.GetAttribute("Port"), StationNo = root.GetAttribute("StationNo"), ListDeviceGroup = new List<DeviceGroupModel>() };
            // SelectNodes with a relative name finds only the root's direct IOGroup children, in
            // document order.
            foreach (XmlElement group in root.SelectNodes("IOGroup"))
            {
                // int.Parse throws on a missing or non-numeric Length, which aborts the whole
                // load.
                DeviceGroupModel groupModel = new DeviceGroupModel { Name = group.GetAttribute("Name"), IO_Address = group.GetAttribute("IOAddress"), Length = int.Parse(group.GetAttribute("Length")), IOType = group.GetAttribute("IOType"), ScanType = group.GetAttribute("ScanType"), ListDevice = new List<DeviceModel>() };
                foreach (XmlElement address in group.SelectNodes("Address"))
                {
                    // The IOName attribute is stored as Title; Decimals is parsed the same way as
                    // Length.
                    groupModel.ListDevice.Add(new DeviceModel { Title = address.GetAttribute("IOName"), IO_Address = address.GetAttribute("IOAddress"), ModbusAddress = address.GetAttribute("ModbusAddress"), FunctionCode = address.GetAttribute("FunctionCode"), DataType = address.GetAttribute("DataType"), Decimals = int.Parse(address.GetAttribute("Decimals")), ClientHandle = address.GetAttribute("ClientHandle") });
                }
                model.ListDeviceGroup.Add(groupModel);
            }
            return model;
        }

        /// <summary>
        /// Entries 0 to 9 are flags, and exactly "Y" sets the bit. Entries 12 to 14, 16 to 18, 20
        /// and 22 are parsed as short. Entries 10, 11, 15, 19, 21 and 23 are text spread across
        /// several registers that share one Title.
        /// </summary>
        private void blWO_ListChanged(object sender, ListChangedEventArgs e)
        {
            try
            {
                // Any value other than "Y", including lowercase "y", clears the bit.
                RealTimeValueClass.blInputStatus.Where(o => o.Title == "Scale01Weighing").FirstOrDefault().BitValue = blWO[0] == "Y";
                RealTimeValueClass.blInputStatus.Where(o => o.Title == "Scale01Discharging").FirstOrDefault().BitValue = blWO[1] == "Y";
                RealTimeValueClass.blInputStatus.Where(o => o.Title == "Scale01RelayTankDischarging").FirstOrDefault().BitValue = blWO[2] == "Y";
                RealTimeValueClass.blInputStatus.Where(o => o.Title == "Scale02Weighing").FirstOrDefault().BitValue = blWO[3] == "Y";
                RealTimeValueClass.blInputStatus.Where(o => o.Title == "Scale02Discharging").FirstOrDefault().BitValue = blWO[4] == "Y";
                RealTimeValueClass.blInputStatus.Where(o => o.Title == "Scale02RelayTankDischarging").FirstOrDefault().BitValue = blWO[5] == "Y";
                RealTimeValueClass.blInputStatus.Where(o => o.Title == "Scale03Weighing").FirstOrDefault().BitValue = blWO[6] == "Y";
                RealTimeValueClass.blInputStatus.Where(o => o.Title == "Scale03Discharging").FirstOrDefault().BitValue = blWO[7] == "Y";
                RealTimeValueClass.blInputStatus.Where(o => o.Title == "Scale03RelayTankDischarging").FirstOrDefault().BitValue = blWO[8] == "Y";
                RealTimeValueClass.blInputStatus.Where(o => o.Title == "RubberScaleDischarging").FirstOrDefault().BitValue = blWO[9] == "Y";

                //生产工单号
                List<IOModel> ltWO = RealTimeValueClass.blInputReg.Where(o => o.Title == "WorkOrder").ToList();
                // The work order is split into two-character pieces, one per WorkOrder register in
                // list order: "AB123" over three registers gives "AB", "12", "3". Registers beyond
                // the text keep their old values because the loop stops once the text is used up,
                // and text beyond the last register is dropped.
                string sWO = blWO[10];
                foreach (IOModel imWO in ltWO)
                {
                    if (sWO.Length == 0)
                    {
                        break;
                    }

                    if (sWO.Length > 1)
                    {
                        imWO.StringValue = sWO.Substring(0, 2);
                        sWO = sWO.Substring(2);
                    }
                    else
                    {
                        imWO.StringValue = sWO;
                        sWO = string.Empty;
                    }
                }
                //配方
                List<IOModel> ltFormula = RealTimeValueClass.blInputReg.Where(o => o.Title == "FormulaCode").ToList();
                // Same two-character split as the work order, applied to the FormulaCode
                // registers.
                string sFormula = blWO[11];
                foreach (IOModel imFormula in ltFormula)
                {
                    if (sFormula.Length == 0)
                    {
                        break;
                    }

                    if (sFormula.Length > 1)
                    {
                        imFormula.StringValue = sFormula.Substring(0, 2);
                        sFormula = sFormula.Substring(2);
                    }
                    else
                    {
                        imFormula.StringValue = sFormula;
                        sFormula = string.Empty;
                    }
                }
                //计划车次
                RealTimeValueClass.blInputReg.Where(o => o.Title == "PlanBatch").FirstOrDefault().Int16Value = short.Parse(blWO[12]);
                //实际车次
                RealTimeValueClass.blInputReg.Where(o => o.Title == "ActualBatch").FirstOrDefault().Int16Value = short.Parse(blWO[13]);
                //胶皮车次
                RealTimeValueClass.blInputReg.Where(o => o.Title == "RubberScaleBatch").FirstOrDefault().Int16Value = short.Parse(blWO[14]);


                //密炼机订单号
                List<IOModel> lbBanburyWO = RealTimeValueClass.blInputReg.Where(o => o.Title == "BanburyFormulaCode").ToList();
                // Same two-character split, applied to the BanburyFormulaCode registers.
                string sBanburyWO = blWO[15];
                foreach (IOModel imBanburyWO in lbBanburyWO)
                {
                    if (sBanburyWO.Length == 0)
                    {
                        break;
                    }

                    if (sBanburyWO.Length > 1)
                    {
                        imBanburyWO.StringValue = sBanburyWO.Substring(0, 2);
                        sBanburyWO = sBanburyWO.Substring(2);
                    }
                    else
                    {
                        imBanburyWO.StringValue = sBanburyWO;
                        sBanburyWO = string.Empty;
                    }
                }
                //计划车次
                RealTimeValueClass.blInputReg.Where(o => o.Title == "BanburyPlanBatch").FirstOrDefault().Int16Value = short.Parse(blWO[16]);
                //实际车次
                RealTimeValueClass.blInputReg.Where(o => o.Title == "BanburyActualBatch").FirstOrDefault().Int16Value = short.Parse(blWO[17]);
                //胶料型号
                RealTimeValueClass.blInputReg.Where(o => o.Title == "Scale01WeighingTank").FirstOrDefault().Int16Value = short.Parse(blWO[18]);
                // Each scale's tank number (entries 18, 20, 22) is followed by its part number
                // text (entries 19, 21, 23), split two characters per register like the work
                // order.
                List<IOModel> lbScale01WeighingPN = RealTimeValueClass.blInputReg.Where(o => o.Title == "Scale01WeighingPN").ToList();
                string sBScale01WeighingPN = blWO[19];
                foreach (IOModel imScale01WeighingPN in lbScale01WeighingPN)
                {
                    if (sBScale01WeighingPN.Length == 0)
                    {
                        break;
                    }

                    if (sBScale01WeighingPN.Length > 1)
                    {
                        imScale01WeighingPN.StringValue = sBScale01WeighingPN.Substring(0, 2);
                        sBScale01WeighingPN = sBScale01WeighingPN.Substring(2);
                    }
                    else
                    {
                        imScale01WeighingPN.StringValue = sBScale01WeighingPN;
                        sBScale01WeighingPN = string.Empty;
                    }
                }
                //胶料型号
                RealTimeValueClass.blInputReg.Where(o => o.Title == "Scale02WeighingTank").FirstOrDefault().Int16Value = short.Parse(blWO[20]);
                List<IOModel> lbScale02WeighingPN = RealTimeValueClass.blInputReg.Where(o => o.Title == "Scale02WeighingPN").ToList();
                string sBScale02WeighingPN = blWO[21];
                foreach (IOModel imScale02WeighingPN in lbScale02WeighingPN)
                {
                    if (sBScale02WeighingPN.Length == 0)
                    {
                        break;
                    }

                    if (sBScale02WeighingPN.Length > 1)
                    {
                        imScale02WeighingPN.StringValue = sBScale02WeighingPN.Substring(0, 2);
                        sBScale02WeighingPN = sBScale02WeighingPN.Substring(2);
                    }
                    else
                    {
                        imScale02WeighingPN.StringValue = sBScale02WeighingPN;
                        sBScale02WeighingPN = string.Empty;
                    }
                }
                //胶料型号
                RealTimeValueClass.blInputReg.Where(o => o.Title == "Scale03WeighingTank").FirstOrDefault().Int16Value = short.Parse(blWO[22]);
                List<IOModel> lbScale03WeighingPN = RealTimeValueClass.blInputReg.Where(o => o.Title == "Scale03WeighingPN").ToList();
                string sBScale03WeighingPN = blWO[23];
                foreach (IOModel imScale03WeighingPN in lbScale03WeighingPN)
                {
                    if (sBScale03WeighingPN.Length == 0)
                    {
                        break;
                    }

                    if (sBScale03WeighingPN.Length > 1)
                    {
                        imScale03WeighingPN.StringValue = sBScale03WeighingPN.Substring(0, 2);
                        sBScale03WeighingPN = sBScale03WeighingPN.Substring(2);
                    }
                    else
                    {
                        imScale03WeighingPN.StringValue = sBScale03WeighingPN;
                        sBScale03WeighingPN = string.Empty;
                    }
                }

            }
            catch
            {
                // Any exception, such as a FormatException from short.Parse on a non-numeric
                // entry, is rethrown to the code that changed blWO.
                throw;
            }
        }

        /// <summary>
        /// 开始扫描PLC
        /// </summary>
        private void StartScan0()
        {
            try
            {
                // fpScan is created here on the scan thread, and the completion handler is
                // attached before the first read so the first reply reaches it.
                fpScan = new FatekProtocol();
                this.fpScan.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpScan_ReadSeriesDataComplete);

                while (this.isRun)
                {
                    // With no groups the loop exits and the thread ends, since ReadPLC would only
                    // reset groupIndex and never read.
                    if (dsm.ListDeviceGroup.Count <= 0)
                        break;

                    // A new round over the groups starts here only when groupIndex is back at 0.
                    // Each later group is requested from the read-complete callback, so the loop
                    // only restarts the chain.
                    if (groupIndex == 0)
                    {
                        ReadPLC();
                    }
                    // Polls once a second. While a round is in progress groupIndex is non-zero and
                    // the tick does nothing, so a round can take longer than a second without
                    // overlapping the next one.
                    Thread.Sleep(1000);
                }
            }
            catch (Exception e)
            {
                // An exception ends the loop and the thread; scanning does not restart by itself.
                Log.GetIns().WriteErrorLog(e, Log.LogType.Serial);
            }
        }

        /// <summary>
        /// 开始读取
        /// </summary>
        private void ReadPLC()
        {
            try
            {
                // Once every group has been read, groupIndex is reset to 0 without issuing a read.
                // The scan loop then starts the next round on its next tick.
                if (groupIndex >= dsm.ListDeviceGroup.Count)
                {
                    groupIndex = 0;
                    return;
                }
                else
                {
                    // Start address and length come from the current group. The Port text is
                    // parsed on every call, so a non-numeric Port throws here and is logged.
                    if (dsm.ListDeviceGroup[groupIndex].IOType == "M")
                        this.fpScan.ReadSeriesData(dsm.IP,int.Parse(dsm.Port),dsm.StationNo, DeviceService.CommandCode.M读, dsm.ListDeviceGroup[groupIndex].IO_Address, dsm.ListDeviceGroup[groupIndex].Length);
                    else
                        this.fpScan.ReadSeriesData(dsm.IP, int.Parse(dsm.Port), dsm.StationNo, DeviceService.CommandCode.D读, dsm.ListDeviceGroup[groupIndex].IO_Address, dsm.ListDeviceGroup[groupIndex].Length);
                }
            }
            catch (Exception e)
            {
                // A failed request is only logged and groupIndex is left as it is; whether the
                // chain continues then depends on a completion callback arriving.
                Log.GetIns().WriteErrorLog(e, Log.LogType.Serial);
            }
        }

        /// <summary>
        /// Maps one group's reply, keyed by PLC point address, onto the Modbus item lists. It then
        /// advances to the next group and issues that read, so a whole round is a chain of
        /// successive callbacks.
        /// </summary>
        private void fpScan_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // An empty reply leaves groupIndex unchanged, so the ReadPLC call below asks for the
                // same group again.
                if (pointValue.Count > 0)
                {
                    IOModel iom;
                    foreach (KeyValuePair<string, string> kvp in pointValue)
                    {

                        // groupIndex still points at the group this reply belongs to. It must be
                        // advanced only after the mapping, or points would be looked up in the
                        // next group's list.
                        DeviceModel dm = dsm.ListDeviceGroup[groupIndex].ListDevice.Where(o => o.IO_Address == kvp.Key).FirstOrDefault();
                        if (dm == null) continue;

                        switch (dm.FunctionCode)
                        {
                            //强制线圈
                            case "01":
                                // Item lookups compare the point's ModbusAddress to the item's
                                // IOAddress. A point with no matching item is skipped by continue,
                                // which moves on to the next reply entry.
                                iom = RealTimeValueClass.blCoilStatus.Where(m => m.IOAddress == dm.ModbusAddress).FirstOrDefault();
                                if (iom == null) continue;

                                // Only the exact text "1" sets the bit; any other reply text
                                // clears it.
                                iom.BitValue = kvp.Value == "1";
                                break;
                            //线圈状态
                            case "02":
                                iom = RealTimeValueClass.blInputStatus.Where(m => m.IOAddress == dm.ModbusAddress).FirstOrDefault();
                                if (iom == null) continue;

                                iom.BitValue = kvp.Value == "1";
                                break;
                            //保持寄存器
                            case "03":
                                iom = RealTimeValueClass.blHoldingReg.Where(m => m.IOAddress == dm.ModbusAddress).FirstOrDefault();
                                if (iom == null) continue;

                                // An unrecognised DataType leaves the item unchanged.
                                switch (dm.DataType)
                                {
                                    //REAL数据类型
                                    case "REAL":
                                        // Divides by 10 to the power Decimals: a converted value
                                        // of 1234 with Decimals 2 gives 12.34, and Decimals 0
                                        // keeps the value as it is.
                                        iom.FloatValue = (float)(FunctionHelper.GetIns().Convert16To10(kvp.Value, true) / Math.Pow(10, dm.Decimals));
                                        break;
                                    //INT数据类型
                                    case "INT":
                                        // Same conversion as REAL without scaling; Decimals is
                                        // ignored for INT and DINT.
                                        iom.Int16Value = (short)FunctionHelper.GetIns().Convert16To10(kvp.Value, true);
                                        break;
                                    //DINT数据类型
                                    case "DINT":
                                        iom.IntValue = FunctionHelper.GetIns().Convert16To10(kvp.Value, true);
                                        break;
                                }
                                break;
                            //输入寄存器
                            case "04":
                                // Same per-type conversion as for holding registers, but written
                                // into the input register list.
                                iom = RealTimeValueClass.blInputReg.Where(m => m.IOAddress == dm.ModbusAddress).FirstOrDefault();
                                if (iom == null) continue;

                                switch (dm.DataType)
                                {
                                    //REAL数据类型
                                    case "REAL":
                                        iom.FloatValue = (float)(FunctionHelper.GetIns().Convert16To10(kvp.Value, true) / Math.Pow(10, dm.Decimals));
                                        break;
                                    //INT数据类型
                                    case "INT":
                                        iom.Int16Value = (short)FunctionHelper.GetIns().Convert16To10(kvp.Value, true);
                                        break;
                                    //DINT数据类型
                                    case "DINT":
                                        iom.IntValue = FunctionHelper.GetIns().Convert16To10(kvp.Value, true);
                                        break;
                                }
                                break;
                            // Points with any other FunctionCode are skipped.
                            default:
                                break;
                        }

                    }

                    // Advanced once per non-empty reply, after all of its points are mapped.
                    groupIndex++;
                }



                //读取下一段
                ReadPLC();

            }
            catch (Exception e)
            {
                // On a mapping error the group is skipped rather than retried, so one bad point
                // cannot stall the round; the rest of that reply's points stay unmapped.
                Log.GetIns().WriteErrorLog(e, Log.LogType.Serial);
                groupIndex++;

                //读取下一段
                ReadPLC();
            }
        }

        //自定义功能码刷新工单
        private void CustomFunCodeRefreshWO()
        {
            // Checks for subscribers first, because invoking an event with none attached throws
            // NullReferenceException.
            if (this.CustomFunCodeRefreshWOEvent != null)
            {
                this.CustomFunCodeRefreshWOEvent();
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Managed cleanup runs only from this path, and SuppressFinalize then keeps the finalizer
        /// from running.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false, which only marks the object disposed; the server, scanner
        /// and thread are not touched from the finalizer thread.
        /// </summary>
        ~ModbusTcpInf()
        {
            Dispose(false);
        }

        private bool _disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            try
            {
                // Makes repeated Dispose calls do nothing.
                if (_disposed)
                    return;

                if (disposing)
                {
                    // Clearing isRun first lets the scan loop end at its next check even if later
                    // steps fail.
                    isRun = false;

                    if (ms != null)
                    {
                        ms.Dispose();
                    }

                    // fpScan is null when the scan thread never ran, as for a non-zero CommType.
                    if (fpScan != null)
                    {
                        this.fpScan.Dispose();
                    }

                    if (ScanThread != null)
                    {
                        // Abort interrupts the thread even during its one-second sleep, rather
                        // than waiting for the loop to see isRun.
                        ScanThread.Abort();
                    }
                }

                // Set only after all cleanup steps succeed. If a step throws, the empty catch
                // swallows it and _disposed stays false, so a later Dispose call tries again.
                _disposed = true;

            }
            catch
            {

            }
        }
        #endregion
    }
}
