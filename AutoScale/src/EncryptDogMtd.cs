/*
 * Connects an AutoScaleEncrypt checker to the application. The constructor builds the checker and
 * subscribes six handlers. These set EncryptDogState, write a line to the EncryptDogLog readme
 * log, or, on login failure, show a message and exit the process. Both check methods skip the
 * dongle when the machine UUID is in NBCodes or dongleCancel reports so. Otherwise they call
 * AutoScaleEncryptDogCheck, and the result comes back through the handlers rather than as a return
 * value. Errors inside these methods are shown in message boxes, not thrown.
 */
using System;
using System.Windows;
using System.Collections;

using AutoScaleEncryptDogMtd;
using EncryptDogCancel;
using FilesOperation;

namespace AutoScale
{
    public class EncryptDogMtd
    {
        /// <summary>
        /// Starts false. It is set true by the pass and factory-test events and by the bypass in
        /// WORunEncryptDogCheck. It is set false by the login, expiry-check and expired events.
        /// </summary>
        public bool EncryptDogState { get; set; }

        /// <summary>
        /// 定时器Timer加密狗验证
        /// </summary>
        public void AppEncryptDogCheck()
        {
            // Bypass when the machine UUID is in NBCodes (exact, case-sensitive match) or
            // dongleCancel.ISEncrypt() returns true, tested in that order. Unlike
            // WORunEncryptDogCheck, this path leaves EncryptDogState as it was.
            try
            {
                //取消加密狗有效
                if (System.Linq.Enumerable.Contains(NBCodes, Common.Mtd.FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                {
                    return;
                }

                // Passes true; the work-order check passes false. The outcome arrives through the
                // handlers wired in the constructor.
                autoScaleEncrypt.AutoScaleEncryptDogCheck(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// 工单启动加密狗验证
        /// </summary>
        public void WORunEncryptDogCheck()
        {
            try
            {
                //取消加密狗有效
                if (System.Linq.Enumerable.Contains(NBCodes, Common.Mtd.FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                {
                    // The bypass counts as a pass for starting a work order.
                    EncryptDogState = true;
                    return;
                }
                //工单启动加密狗验证
                autoScaleEncrypt.AutoScaleEncryptDogCheck(false);
                // Read right after the call, so it reflects this check only if a handler set it
                // during the call; otherwise the previous value is seen.
                if (!EncryptDogState)
                {
                    // arrLog is a shared buffer, so it is cleared first and each write contains
                    // just this one message.
                    arrLog.Clear();
                    arrLog.Add("工单启动失败,加密狗已过期");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TYPE_STARTSEQUENCE, logFileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public string GetExpiryDate()
        {
            string ExpiryDate = string.Empty;
            try
            {
                // Returns the empty string if the call throws, after showing the error in a
                // message box.
                ExpiryDate = autoScaleEncrypt.GetExpiryDate();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return ExpiryDate;
        }

        public bool GetFactoryTest()
        {
            bool result = false;
            try
            {
                result = autoScaleEncrypt.CheckFactoryTest();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return result;
        }
        public EncryptDogMtd()
        {
            // Handlers are subscribed once here, so every result of autoScaleEncrypt goes into
            // EncryptDogState, the log, or a process exit.
            autoScaleEncrypt = new AutoScaleEncrypt(30);
            autoScaleEncrypt.DogLoginFailEvent += AutoScaleEncrypt_DogLoginFailEvent;
            autoScaleEncrypt.FactoryTestEvent += AutoScaleEncrypt_FactoryTestEvent;
            autoScaleEncrypt.ExpDateCheckFailEvent += AutoScaleEncrypt_ExpDateCheckFailEvent;
            autoScaleEncrypt.ExpDataPastEvent += AutoScaleEncrypt_ExpDataPastEvent;
            autoScaleEncrypt.DogCheckPassEvent += AutoScaleEncrypt_DogCheckPassEvent;
            autoScaleEncrypt.DoTimerDogCheckEvent += AutoScaleEncrypt_DoTimerDogCheckEvent;
        }
        //加密狗登录验证失败
        public void AutoScaleEncrypt_DogLoginFailEvent(object obj)
        {
            try
            {
                EncryptDogState = false;
                // If resource A0030 is missing, FindResource throws and the catch shows that error
                // instead. The state is then false but the process keeps running.
                MessageBox.Show(Application.Current.FindResource("A0030").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Hand);
                arrLog.Clear();
                arrLog.Add("加密狗登录验证失败,错误状态：" + obj.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TYPE_STARTSEQUENCE, logFileName);

                // Ends the process once the failure is logged.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        //加密狗试用验证
        public void AutoScaleEncrypt_FactoryTestEvent(object obj)
        {
            try
            {
                // Sets EncryptDogState to true whatever obj holds.
                EncryptDogState = true;
                Convert.ToBoolean(obj);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        //加密狗有效期验证失败
        public void AutoScaleEncrypt_ExpDateCheckFailEvent(object obj)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("加密狗有效期验证失败,错误状态：" + obj.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TYPE_STARTSEQUENCE, logFileName);
                // The status is logged before the state changes. If obj is null, ToString throws
                // and EncryptDogState keeps its old value.
                EncryptDogState = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        //加密狗有效期已过
        public void AutoScaleEncrypt_ExpDataPastEvent(object obj)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("加密狗有效期验证失败,已过期");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TYPE_STARTSEQUENCE, logFileName);
                EncryptDogState = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        //加密狗验证通过
        public void AutoScaleEncrypt_DogCheckPassEvent(object obj)
        {

            try
            {
                EncryptDogState = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void AutoScaleEncrypt_DoTimerDogCheckEvent(object obj)
        {
            try
            {
                // Timer-raised check that runs the same bypass test and
                // AutoScaleEncryptDogCheck(true) as a direct call.
                AppEncryptDogCheck();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        //白名单机器码
        public static string[] NBCodes = new string[] { "9E06C701-53C8-11CB-A96E-A19063A2AB9A"
                                                        , "9A7B-1C1D-BBF5-A91E-E30F-A924-A926-0735"
                                                        , "93BC-DFE2-EAEF-FBC3-E6FF-39D1-3B60-4F23"
                                                        , "DC01EC01-53C4-11CB-A8D0-F7974BA934DA"
                                                        , "EB3E-DBCB-8313-ED39-D323-793E-F1F5-9D78"
                                                        , "1777E581-54AD-11CB-B51C-B5A6F6E660BB"
                                                        , "4C4C4544-0034-5A10-8033-C6C04F5A5931"
                                                        , "39DE1481-5455-11CB-9F65-A979F9D5BEBE"
                                                        , "CD64CEE1-8F29-11DE-946C-818D8A02FDE3"
                                                        , "554C1E01-545B-11CB-B4D4-80903495553F"
        };


        /// <summary>
        /// Created in the constructor with the argument 30; its events drive EncryptDogState.
        /// </summary>
        private AutoScaleEncrypt autoScaleEncrypt;
        /// <summary>
        /// Consulted by both check methods for the bypass.
        /// </summary>
        private EncryptDogCancel.EncryptDogCancel dongleCancel = new EncryptDogCancel.EncryptDogCancel();
        /// <summary>
        /// Reused for every log write, and each writer clears it first.
        /// </summary>
        ArrayList arrLog = new ArrayList();
        /// <summary>
        /// File name passed to WriteReadmeLog for every entry from this class.
        /// </summary>
        string logFileName = "EncryptDogLog";
    }
}
