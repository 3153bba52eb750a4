using System;

namespace ControllerLib.Business.Enum
{
    /// <summary>
    /// 胶片条码扫描状态
    /// </summary>
    public enum RubberBarcodeScanEnum
    {
        /// <summary>
        /// 未扫描
        /// </summary>
        NotScanning = 0,   
        /// <summary>
        /// 扫描完成  
        /// </summary>
        ScanComplete = 1,
        /// <summary>
        /// 待扫描
        /// </summary>
        WaitScanning = 2
    }
}
