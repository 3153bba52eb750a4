namespace SystemSettings.Properties
{
    /// <summary>
    /// 强类型资源(Resources.resx)
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("SystemSettings.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// 等待框的进度图(空白占位图)
        /// </summary>
        internal static global::System.Drawing.Bitmap process
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("process"); }
        }
    }
}
