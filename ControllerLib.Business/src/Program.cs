namespace ControllerLib.Business
{
    static class Program
    {
        /// <summary>
        /// 秤控制器由宿主 AutoScale 组合并启动，本程序单独运行时不做任何事
        /// </summary>
        static void Main()
        {
        }
    }
}
