/*
 * Plain data shapes with no behaviour of their own. A work order holds per-scale formulas, each
 * scale formula holds per-section formulas, and each section holds per-material detail rows with a
 * set value and thresholds. Alongside these sit the system state, a configuration row, a
 * completed-batch record, the work order shape published to monitoring, and a run-mode enum. None
 * of the list properties is initialised, so each one stays null until a caller assigns it.
 */
using System.Collections.Generic;
using ControllerLib.Business.Enum;

namespace ControllerLib.Business.Model
{
    /// <summary>
    /// 工单。Batch 为计划批数(TargetBatchNum)，TargetBatch 为已完成批数(BatchNum)，CurrentBatch 为当前批
    /// </summary>
    public class WorkOrderModel
    {
        public string SerialNo { get; set; }
        public string WorkOrderNo { get; set; }
        public string FormulaNo { get; set; }
        public string FormulaName { get; set; }
        public string LineNo { get; set; }
        public int Batch { get; set; }
        public int TargetBatch { get; set; }
        public int CurrentBatch { get; set; }
        public int OrderState { get; set; }
        public decimal OrderWeight { get; set; }
        public decimal FinishWeight { get; set; }
        public WorkOrderProductionEnum WorkOrderProductionEnum { get; set; }
        /// <summary>
        /// Null until assigned, so walk it only after the order has been filled.
        /// </summary>
        public List<ScaleFormulaModel> ScaleFormulaModels { get; set; }
    }

    /// <summary>
    /// 一台秤的配方
    /// </summary>
    public class ScaleFormulaModel
    {
        public ScaleTypeEnum ScaleType { get; set; }
        public int Batch { get; set; }
        public int TargetBatch { get; set; }
        public List<SectionFormulaModel> SectionFormulaModels { get; set; }
    }

    /// <summary>
    /// 一段的配方
    /// </summary>
    public class SectionFormulaModel
    {
        public int Section { get; set; }
        public List<FormulaDetailModel> FormulaDetailModels { get; set; }
    }

    /// <summary>
    /// 配方明细：一种物料的设定值与各阈值
    /// </summary>
    public class FormulaDetailModel
    {
        public string LineNo { get; set; }
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public int CurrentBatch { get; set; }
        public int ScaleNo { get; set; }
        public int Section { get; set; }
        public int Interval { get; set; }
        public string MaterialNo { get; set; }
        public decimal SetValue { get; set; }
        public decimal Speed { get; set; }
        public decimal Drop { get; set; }
        public decimal StopValue { get; set; }
        public decimal OverproofUp { get; set; }
        public decimal OverproofDown { get; set; }
        public decimal Inch { get; set; }
    }

    /// <summary>
    /// 料桶库存
    /// </summary>
    public class BucketStockModel
    {
        public string AreaNo { get; set; }
        public string BucketNo { get; set; }
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        /// <summary>
        /// Stock is kept as text, so any arithmetic on it needs a parse first.
        /// </summary>
        public string MaterialStock { get; set; }
    }

    /// <summary>
    /// 系统状态：远程/本地，远程数据库连接报警
    /// </summary>
    public class SystemState
    {
        public bool Remote { get; set; }
        public bool RemoteDatabaseConnection { get; set; }
    }
}

namespace ControllerModel
{
    /// <summary>
    /// 系统参数(t_SYS_AppConfig)
    /// </summary>
    public class AppConfigModel
    {
        public int id { get; set; }
        public string GroupCode { get; set; }
        public string ConfigItem { get; set; }
        public string ConfigTitle { get; set; }
        /// <summary>
        /// Every value is text; the reader converts it to whatever type the item needs.
        /// </summary>
        public string ConfigValue { get; set; }
        public string SerialNumber { get; set; }
        public string LanguageWordCode { get; set; }
    }

    /// <summary>
    /// 完成的一批
    /// </summary>
    public class WorkOrderCompletionModel
    {
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
    }

    /// <summary>
    /// 机台报警，写入 t_SYS_AlarmLog(004 D_MainForm.AddAlarmLog)
    /// </summary>
    public class SysAlarmModel : AutoScale.Model.AlarmModel
    {
    }
}

namespace MonitorJsonFormat
{
    /// <summary>
    /// 发布到监控的当前工单
    /// </summary>
    public class WorkOrderModel
    {
        /// <summary>
        /// This type has the same name as the business work order in ControllerLib.Business.Model,
        /// so code that uses both must qualify one of them.
        /// </summary>
        public string WorkOrderNo { get; set; }
        public string FormulaNo { get; set; }
        public string FormulaName { get; set; }
        public int Batch { get; set; }
        public int CurrentBatch { get; set; }
        public string ShiftNo { get; set; }
    }
}

namespace CommonControl
{
    /// <summary>
    /// 系统运行方式
    /// </summary>
    public enum SRunEnum
    {
        /// <summary>
        /// Manual is the only member and has the value 0, so default(SRunEnum) and any
        /// uninitialised field both read as Manual.
        /// </summary>
        Manual
    }
}
