using System;

namespace ControllerLib.Business.Enum
{
    /// <summary>
    /// 仓皮类型
    /// </summary>
    public enum ScaleTypeEnum
    {
        /// <summary>
        /// 胶片仓
        /// </summary>
        RubberScale = 0,

        /// <summary>
        /// 主料仓
        /// </summary>
        HostScale = 1,

        /// <summary>
        /// 副料仓
        /// </summary>
        DeputyScale = 2,

        /// <summary>
        /// 液料仓
        /// </summary>
        LiquidScale = 3
    }
}
