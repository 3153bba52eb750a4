/*
 * Scale controller component that, when constructed with the system config, hooks the work order
 * list events, loads application settings, optionally connects to MQTT and starts sending, and
 * polls the remote database link every five seconds. Restart clears the current work order before
 * resetting the mixer, and discharge needs both a line of this machine and a ready host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using AutoScale.DAL;
using AutoScale.DAL.AWS;
using Common;
using ComponentParts;
using ControllerDAL;
using ControllerLib.Business.Convert;
using ControllerLib.Business.Function;
using ControllerLib.Business.Model;
using Opc.Ua.Reference.Client;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// 秤控制器。宿主 AutoScale 从 ComposeParts\ScaleController 以 ICustomCompose 组合本类并交给它
    /// SystemConfig：构造时载入系统参数，连接 MQTT(SystemConfig 的 MqttServer，host[:port])发布当前工单、
    /// 订阅刷新消息，定时检测远程数据库(RemoteDBIP，ip:port)的连接。
    /// </summary>
    [Export(typeof(ICustomCompose))]
    [ExportMetadata("name", "CustomMachine")]
    public partial class CustomMachine : ICustomCompose
    {
        protected D_WorkOrder dboWorkOrder = new D_WorkOrder();
        protected D_WeighingRecord dboWeighingRecord = new D_WeighingRecord();
        protected D_MainForm dboSysAlarmLog = new D_MainForm();
        protected D_AppConfig dboAppConfig = new D_AppConfig();
        protected D_BucketStockAdjust dboBucketStock = new D_BucketStockAdjust();
        protected DataTableConvert<FormulaDetailModel> chFormulaDetailModel = new DataTableConvert<FormulaDetailModel>();

        /// <summary>
        /// 生产中的工单；清空后重新开始
        /// </summary>
        public NList<WorkOrderModel> listWorkOrders { get; } = new NList<WorkOrderModel>();
        public ObservableCollection<WorkOrderModel> ScheduleModels { get; } = new ObservableCollection<WorkOrderModel>();
        public ObservableCollection<BucketStockModel> BucketStockModels { get; } = new ObservableCollection<BucketStockModel>();
        /// <summary>
        /// Starts as an empty model, so it is not null before the first order is set; Restart puts
        /// an empty model back.
        /// </summary>
        public WorkOrderModel CurrentWorkOrder { get; set; } = new WorkOrderModel();
        public SystemState SystemState { get; } = new SystemState();
        public IOpcuaConfig OpcuaConfig { get; set; }

        public event CurrentWorkOrderChangeEventArgs RefreshWorkOrder;
        public event ManualWinEventArgs ManualWinShow;

        protected Dictionary<string, string> systemConfig;
        /// <summary>
        /// 远程数据库连接报警
        /// </summary>
        protected OpcGroup ZJGroupAlarm = new OpcGroup("RemoteDatabaseAlarm");
        protected MqttClientHelper MqttClient;
        protected ArrayList arrLog = new ArrayList();
        /// <summary>
        /// Kept in a field so the timer stays referenced for the object's lifetime.
        /// </summary>
        private Timer dbLinkTimer;

        [ImportingConstructor]
        public CustomMachine([Import("SystemConfig")] Dictionary<string, string> systemConfig)
        {
            this.systemConfig = systemConfig;
            // Handlers are attached before settings load, so any later inserts or clears reach
            // them.
            listWorkOrders.OnInsert += ListWorkOrders_OnInsert;
            listWorkOrders.OnDeleteALL += ListWorkOrders_OnDeleteALL;
            GetAppConfigList();
            if (systemConfig.ContainsKey("MqttServer"))
            {
                // The value is a host with an optional port, e.g. "broker" gives port 1883 and
                // "broker:1884" gives 1884; a non-numeric port makes int.Parse throw from the
                // constructor.
                string[] server = systemConfig["MqttServer"].Split(':');
                // Client id and subscribed refresh topic both include MachineID, so each machine
                // gets its own.
                MqttClient = new MqttClientHelper(server[0], server.Length > 1 ? int.Parse(server[1]) : 1883, "CustomMachine" + MachineAttribute.MachineID, string.Format("monitor/json/M/{0}/Refresh", MachineAttribute.MachineID));
                MqttClient.Connected += MqttClient_Connected;
                MqttClient.Disconnected += MqttClient_Disconnected;
                MqttClient.MessageReceived += MqttClient_MessageReceived;
                MqttClient.Start();
                SendThread();
            }
            // Due time 0 runs the first database check at once, then every 5000 ms on a thread
            // pool thread, whether MQTT is configured or not.
            dbLinkTimer = new Timer(state => TestDBConn(), null, 0, 5000);
        }

        /// <summary>
        /// 重新开始：当前工单为空工单，密炼机复位；reloadSchedule 时重新载入排程
        /// </summary>
        protected virtual void Restart(bool reloadSchedule)
        {
            try
            {
                // Assigned before MixerReset, so the current order is cleared even if the reset
                // throws.
                CurrentWorkOrder = new WorkOrderModel();
                MixerReset();
                if (reloadSchedule)
                {
                    UpdateWorkOrderSchedule();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so callers cannot tell a failed restart from a
                // successful one.
                Log.GetIns().WriteErrorLog(e, FilesOperation.Log.LogType.FunctionError);
            }
        }

        /// <summary>
        /// 本机的线，且主秤可以排料
        /// </summary>
        protected virtual bool ButtonDischargeJudge(string line, bool SectionDischargeRemoteCall, bool RemoteCall)
        {
            // && short-circuits, so the host check runs only for lines of this machine.
            return MachineAttribute.Lines.Contains(line) && HostReadyDischargeJudge(SectionDischargeRemoteCall, RemoteCall);
        }

        protected virtual void DischargeRun()
        {
            ProcessHostDischarge();
        }
    }
}
