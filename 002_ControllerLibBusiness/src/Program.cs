using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Linq;
using ComponentParts;

namespace ControllerLib.Business
{
    static class Program
    {
        /// <summary>
        /// 单独运行秤控制器：以本程序配置的 appSettings 作为 SystemConfig，像宿主一样组合 CustomMachine，
        /// 输入结束时退出
        /// </summary>
        static void Main()
        {
            CompositionContainer container = new CompositionContainer(new AssemblyCatalog(typeof(Program).Assembly));
            container.ComposeExportedValue("SystemConfig", ConfigurationManager.AppSettings.AllKeys.ToDictionary(k => k, k => ConfigurationManager.AppSettings[k]));
            ICustomCompose controller = container.GetExports<ICustomCompose, IDictionary<string, object>>().Single(e => (string)e.Metadata["name"] == "CustomMachine").Value;
            Console.WriteLine("CustomMachine running");
            Console.ReadLine();
        }
    }
}
