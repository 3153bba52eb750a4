/*
 * Property-only data classes for alarms, barcodes, buckets, logs, stock changes, shifts, mixing
 * processes and collected process data; none of them validates or converts its values, so every
 * rule about their contents belongs to the code that fills them.
 */
using System;

namespace AutoScale.Model
{
    /// <summary>
    /// 报警记录
    /// </summary>
    public class AlarmModel
    {
        public string AlarmGroup { get; set; }
        public string AlarmCode { get; set; }
        public string AlarmMsg { get; set; }
        public string AlarmNote { get; set; }
    }

    /// <summary>
    /// 物料条码入料桶
    /// </summary>
    public class MaterialBarcodeModel
    {
        public string Barcode { get; set; }
        public string op1 { get; set; }
        /// <summary>
        /// Bucket number is a string here and in BucketStockAdjustmentModel but an int in
        /// BarcodeScanningModel, so moving a value between them needs a conversion.
        /// </summary>
        public string BucketNo { get; set; }
    }

    /// <summary>
    /// 条码扫描的通道与料桶
    /// </summary>
    public class BarcodeScanningModel
    {
        public int ChannelType { get; set; }
        public int BucketNo { get; set; }
    }

    /// <summary>
    /// 操作日志
    /// </summary>
    public class OperationLog
    {
        public string OperatingForm { get; set; }
        public string OperatingType { get; set; }
        public string Operator { get; set; }
        public string OperatingContent { get; set; }
        public string Field { get; set; }
        /// <summary>
        /// Old and new values are both strings, so typed values are logged in their text form.
        /// </summary>
        public string OldValve { get; set; }
        public string NewValue { get; set; }
        public DateTime OperatingTime { get; set; }
    }

    /// <summary>
    /// 料桶库存调整
    /// </summary>
    public class BucketStockAdjustmentModel
    {
        public string MaterialNo { get; set; }
        public string BucketNo { get; set; }
        /// <summary>
        /// Qty is decimal, so fractional quantities keep their exact value; AdjustFlag is a plain
        /// int with no range enforced here.
        /// </summary>
        public decimal Qty { get; set; }
        public int AdjustFlag { get; set; }
        public int AreaNo { get; set; }
    }

    /// <summary>
    /// 班次
    /// </summary>
    public class ShiftsModel
    {
        public string ShiftNo { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>
    /// 班次明细
    /// </summary>
    public class ShiftsEntryModel
    {
        public int ID { get; set; }
        public string ShiftGuid { get; set; }
        public string ShiftName { get; set; }
        /// <summary>
        /// Each time is held twice, as text and in the int ...Minutes property; nothing in this
        /// class keeps the pairs in step, so a caller changing one must change the other.
        /// </summary>
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string GroupNo { get; set; }
        public int StartTimeMinutes { get; set; }
        public int EndTimeMinutes { get; set; }
        public bool IsMorrow { get; set; }
    }

    /// <summary>
    /// 密炼工艺
    /// </summary>
    public class ProcessModel
    {
        public int id { get; set; }
        public string ProcCode { get; set; }
    }

    /// <summary>
    /// 密炼工艺步骤
    /// </summary>
    public class ProcessEntryModel
    {
        /// <summary>
        /// ProcID has the same int type as ProcessModel.id.
        /// </summary>
        public int ProcID { get; set; }
    }

    /// <summary>
    /// 过程数据采集
    /// </summary>
    public class ProcessDataCollectionModel
    {
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public int ProcessType { get; set; }
        public int MachineType { get; set; }
        public string AttributeID { get; set; }
        public string AttributeName { get; set; }
        public string AttributeValue { get; set; }
    }

    /// <summary>
    /// 过程类型记录
    /// </summary>
    public class ProcessTypeRecordModel
    {
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public int ProcessType { get; set; }
        /// <summary>
        /// Compared with ProcessDataCollectionModel this adds ProcessSN and AttributeGroup but
        /// drops MachineType; the attribute value is text in both.
        /// </summary>
        public int ProcessSN { get; set; }
        public string AttributeGroup { get; set; }
        public string AttributeID { get; set; }
        public string AttributeName { get; set; }
        public string AttributeValue { get; set; }
    }
}
