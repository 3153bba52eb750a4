using System.Collections.Generic;
using CommonControl;
using ControllerLib.Business.Enum;
using ControllerLib.Business.Component.AttributeNotify;
using ControllerModel;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// MES系统属性
    /// </summary>
    public class MachineAttribute
    {
        public static string UserName { get; set; }

        /// <summary>
        /// 主机可用设置列表
        /// </summary>
        public static List<ScaleSettingType> HostScaleType { get; set; }

        /// <summary>
        /// 条码检测的类型（-1：无，字符串：条码截取长度）
        /// </summary>
        public static string BarcodeCheckingType { get; set; }

        /// <summary>
        /// 服务端IP
        /// </summary>
        public static string RemoteIP { get; set; }

        /// <summary>
        /// 设备类型（密炼/终炼）
        /// </summary>
        public static string ScaleType { get; set; }

        /// <summary>
        /// MQTT发送监控数据相关信息
        /// </summary>
        public static bool SendMQTT { get; set; }

        /// <summary>
        /// 系统配置
        /// </summary>
        public static List<AppConfigModel> AppConfigList { get; set; }

        /// <summary>
        /// 点击常规按钮后的状态
        /// </summary>
        /// <remarks>
        /// 初始状态为“手动”
        /// </remarks>
        public static SRunEnum SystemButtonRun = SRunEnum.Manual;


        /// <summary>
        /// This is the shared lock for the schedule and bucket stock lists. Anything that rebuilds
        /// or enumerates those lists should hold it.
        /// </summary>
        public static object ListLock = new object();

        /// <summary>
        /// 小料机是否以整批生产同种胶料呢？
        /// </summary>
        public static bool IsContinuousBatch { get; set; } = false;

        /// <summary>
        /// 线名称
        /// </summary>
        public static string[] Lines { get; set; } = { "A" };

        /// <summary>
        /// 机台号
        /// </summary>
        public static int MachineID { get; set; } = 1;

        /// <summary>
        /// 称量类型（单点/多点/全料）
        /// </summary>
        public static int CommType { get; set; } = 0;

        /// <summary>
        /// 是否存在胶料称
        /// </summary>
        public static bool ExistRubberScale { get; set; } = false;

        /// <summary>
        /// 是否存在胶料输送带
        /// </summary>
        public static bool ExistRubberConveyor { get; set; } = true;

        /// <summary>
        /// 是否使用自动控制
        /// </summary>
        public static bool UseAutomaticControl { get; set; } = false;

        /// <summary>
        /// 是否支持防呆防错（暂时未用到）
        /// </summary>
        public static bool FoolProofing { get; set; } = false;

        /// <summary>
        /// 是否需称材料有效期
        /// </summary>
        public static bool MaterialNeedExpDate { get; set; } = false;

        /// <summary>
        /// 料桶容积预警值
        /// </summary>
        public static int BucketLowGaugeValue { get; set; } = 50;

        /// <summary>
        /// 是否进行料桶锁定
        /// </summary>
        public static bool BucketLock { get; set; } = false;

        /// <summary>
        /// 远程服务端端口
        /// </summary>
        public static int RemotePort { get; set; } = 9000;

        #region  实时曲线设置

        /// <summary>
        /// X坐标范围
        /// </summary>
        public static int XLength { get; set; } = 480;

        /// <summary>
        /// Y1坐标范围
        /// </summary>
        public static int YMax1 { get; set; } = 110;

        /// <summary>
        /// Y2坐标范围
        /// </summary>
        public static int YMax2 { get; set; } = 150;

        /// <summary>
        /// X坐标间隔
        /// </summary>
        public static int XInterval { get; set; } = 1;

        /// <summary>
        /// Y1坐标间隔
        /// </summary>
        public static int YInterval1 { get; set; } = 5;

        /// <summary>
        /// Y2坐标间隔
        /// </summary>
        public static int YInterval2 { get; set; } = 5;

        /// <summary>
        /// 保存曲线X轴每个多少个采样点
        /// </summary>
        public static int SaveCurveInterval { get; set; } = 10;

        #endregion 实时曲线设置
    }
}
