using System;

namespace ControllerLib.Business.Enum
{
    /// <summary>
    /// 配方分段
    /// </summary>
    public enum SectionProductionEnum
    {
        /// <summary>
        /// 待计量
        /// </summary>
        WaitingMeasuring = 0,
        /// <summary>
        /// 计量中
        /// </summary>
        InMeasurement = 1,
        /// <summary>
        /// 计量完成
        /// </summary>
        Complete = 2
    }

    /// <summary>
    /// 分段投料状态
    /// </summary>
    public enum SectionDischargeEnum
    {
        /// <summary>
        /// 待投料
        /// </summary>
        WaitingDischarge = 0,
        /// <summary>
        /// 投料中
        /// </summary>
        Discharging = 1,
        /// <summary>
        /// 投料完成
        /// </summary>
        Complete = 2
    }

    /// <summary>
    /// 分段计量状态
    /// </summary>
    public enum MeteringEnum
    {
        /// <summary>
        /// 待计量
        /// </summary>
        WaitMetering = 0,
        /// <summary>
        /// 计量中
        /// </summary>
        Metering = 1,
        /// <summary>
        /// 计量完成
        /// </summary>
        MeteringComplete=2
    }


}
