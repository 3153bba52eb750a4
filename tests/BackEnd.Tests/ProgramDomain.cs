using System;
using System.IO;

namespace BackEnd.Tests
{
    /// <summary>
    /// Runs code in an application domain set up as a program's is: its base directory ends in a
    /// separator (the host joins add-in folders to it), and what that code does to the process's
    /// configuration stays in that domain.
    /// </summary>
    static class ProgramDomain
    {
        public static object Run(CrossAppDomainDelegate code, string file = null)
        {
            AppDomain domain = AppDomain.CreateDomain("program", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            });
            try
            {
                domain.SetData("file", file);
                domain.DoCallBack(code);
                return domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
