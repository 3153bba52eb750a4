/*
 * Installs and restarts Windows services whose executables sit in a BackExe folder under the
 * assembly directory, using AssemblyInstaller and ServiceController. ServiceInstall drives the
 * flow: when the executable exists, it installs and starts a service not yet registered, or stops
 * an existing one, pauses, and starts it again. The public methods catch exceptions and write them
 * to the shared error log instead of rethrowing, so failures show only in the log or as a false
 * result.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Linq;
using System.Threading;
using FilesOperation;
using System.IO;
using static FilesOperation.Log;

namespace SystemSettings.BLL
{
    /// <summary>
    /// WindowsService服务处理类
    /// </summary>
    public class WindowsServiceHelper
    {
        /// <summary>
        /// 安装服务
        /// </summary>
        /// <param name="serviceName"></param>
        public void ServiceInstall(string serviceName,string ServiceExeName)
        {
            try
            {
                string path = Common.Mtd.AssemblyDirectory + @"\BackExe\"+ ServiceExeName;

                // A missing executable ends the call with nothing done and nothing logged.
                if (File.Exists(path))
                {
                    //先判断服务是否安装
                    if (!IsServiceExisted(serviceName))
                    {
                        ////如果服务未安装就先进行安装
                        InstallService(path);
                        ////安装完成后启动相应服务
                        StartService(serviceName);
                    }
                    else
                    {
                        // An already registered service is not reinstalled from the executable;
                        // the existing one is only restarted.
                        StopService(serviceName);
                        //服务状态设置需要一段时间
                        Thread.Sleep(1000);
                        ////安装完成后启动相应服务
                        StartService(serviceName);
                    }
                }
            }
            catch (Exception ee)
            {
                 Log.GetIns().WriteErrorLog(ee, LogType.系统异常);
            }
        }

        /// <summary>
        /// 判断服务是否安装
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public bool IsServiceExisted(string serviceName)
        {
            try
            {
                // The name match below uses ordinal ==, so a name differing only in case counts as
                // not installed.
                ServiceController[] serviceController = ServiceController.GetServices();// LINQ
                if (serviceController.Count() > 0)
                {
                    var controller = serviceController.Where(q => q.ServiceName == serviceName);
                    if (controller.Count() > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ee)
            {
                Log.GetIns().WriteErrorLog(ee,LogType.系统异常);
                // A failure to list services is reported as false, the same as "not installed".
                return false;
            }
        }

        /// <summary>
        /// 安装服务
        /// </summary>
        /// <param name="serviceFilePath"></param>
        private void InstallService(string serviceFilePath)
        {
            using (var installer = new AssemblyInstaller())
            {
                installer.UseNewContext = true;
                installer.Path = serviceFilePath;
                IDictionary savedState = new Hashtable();
                // Commit receives the same dictionary that Install filled; if Install throws, the
                // exception propagates to ServiceInstall's catch.
                installer.Install(savedState);
                installer.Commit(savedState);
            }
        }
        /// <summary>
        /// 卸载服务
        /// </summary>
        /// <param name="serviceFilePath"></param>
        private void UninstallService(string serviceFilePath)
        {
            using (AssemblyInstaller installer = new AssemblyInstaller())
            {
                installer.UseNewContext = true;
                installer.Path = serviceFilePath;
                installer.Uninstall(null);
            }
        }

        /// <summary>
        /// 启动服務
        /// </summary>
        /// <param name="serviceName"></param>
        public void StartService(string serviceName)
        {
            try
            {
                // Reading Status for a name that is not installed throws; the catch logs it.
                using (ServiceController control = new ServiceController(serviceName))
                {
                    // Start is only issued from the Stopped state, which StopService waits for.
                    if (control.Status == ServiceControllerStatus.Stopped)
                    {
                        // Start returns without waiting for the Running state.
                        control.Start();
                    }
                }
            }
            catch (Exception ee)
            {
                Log.GetIns().WriteErrorLog(ee,LogType.系统异常);
            }
        }

        /// <summary>
        /// 停止服務
        /// </summary>
        /// <param name="serviceName"></param>
        public void StopService(string serviceName)
        {
            try
            {
                using (ServiceController control = new ServiceController(serviceName))
                {
                    // Only a Running service is stopped; one in a pending state is left alone and
                    // StartService then skips it as well.
                    if (control.Status == ServiceControllerStatus.Running)
                    {
                        control.Stop();
                        // If the service is not Stopped within 30 seconds this throws, the error
                        // is logged, and ServiceInstall still sleeps and calls StartService.
                        control.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    }
                }
            }
            catch (Exception ee)
            {

                Log.GetIns().WriteErrorLog(ee, LogType.系统异常);
            }
        }
    }
}
