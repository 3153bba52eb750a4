/*
 * Three property-only records for the temperature-rise control: its parameters, the data collected
 * while it runs, and per-step data. Each record carries a work order number and batch, and every
 * set or measured quantity is a decimal, so exact fractional values pass through without
 * floating-point rounding.
 */
namespace AutoScale.Model
{
    /// <summary>
    /// 温升控制参数
    /// </summary>
    public class TRS_Parameter
    {
        /// <summary>
        /// Work order number plus batch are the only identifying fields; nothing here makes them
        /// unique.
        /// </summary>
        public string TRS_WorkOrderNo { get; set; }
        public int TRS_Batch { get; set; }
        public decimal TRS_LowSpeed { get; set; }
        public decimal TRS_LowTime { get; set; }
        public decimal TRS_HighSpeed { get; set; }
        public decimal TRS_HighTime { get; set; }
        public decimal TRS_IntervalTime { get; set; }
        public decimal TRS_RotateSpeedChangeRange { get; set; }
        public decimal TRS_C { get; set; }
        public decimal TRS_Gn { get; set; }
    }

    /// <summary>
    /// 温升控制采集数据
    /// </summary>
    public class TRS_DataCollection
    {
        public string TRS_WorkOrderNo { get; set; }
        public int TRS_Batch { get; set; }
        public decimal TRS_SetTime { get; set; }
        public decimal TRS_SetTemperature { get; set; }
        public decimal TRS_TargetSpeed { get; set; }
        public decimal TRS_Time { get; set; }
        public decimal TRS_Sn { get; set; }
        public decimal TRS_CurrentRPM { get; set; }
        public decimal TRS_tin { get; set; }
        public decimal TRS_tisn { get; set; }
        public decimal TRS_tipn { get; set; }
        public decimal TRS_Gen { get; set; }
        public decimal TRS_Gan { get; set; }
        public decimal TRS_Gon { get; set; }
    }

    /// <summary>
    /// 温升控制步骤数据
    /// </summary>
    public class TRS_StepData
    {
        /// <summary>
        /// Fields here lack the TRS_ prefix used by the two classes above, so name-based mapping
        /// such as DataTableConvert needs different column names for this class.
        /// </summary>
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public decimal SetTime { get; set; }
        public decimal SetTemperature { get; set; }
        public decimal CurrentTime { get; set; }
        public decimal CurrentRotateSpeed { get; set; }
        public decimal CurrentTemperature { get; set; }
        public decimal TheoreticalRotateSpeed { get; set; }
        public decimal TheoreticalTemperature { get; set; }
        public decimal TheoreticalTemperatureRiseSpeed { get; set; }
        /// <summary>
        /// Deviation and theoretical values are plain stored numbers; these classes compute none of
        /// them from the current readings.
        /// </summary>
        public decimal TemperatureDeviation { get; set; }
        public decimal TemperatureRiseSpeed { get; set; }
        public decimal TemperatureRiseSpeedDeviation { get; set; }
        public decimal RotateSpeedAdd { get; set; }
        public decimal OutPutRotateSpeed { get; set; }
    }
}
