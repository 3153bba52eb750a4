using System;

namespace ControllerLib.Business.Enum
{
    /// <summary>
    /// 批配方生产状态
    /// </summary>
    public enum WorkOrderProductionEnum
    {
        /// <summary>
        /// 离线
        /// </summary>
        Default = 0,

        /// <summary>
        /// 待生产
        /// </summary>
        WaitProduction = 1,

        /// <summary>
        /// 生产中
        /// </summary>
        InProduction = 2
    }
}
