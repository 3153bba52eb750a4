/*
 * Holds process-wide static state and the dongle licence checks. The static dictionaries and lists
 * carry configuration, the login user, language text tables, menu and authority lists and plug-in
 * composes for any code in the process to read. The check methods share one EncryptDog and one
 * EncryptDogCancel instance: InitLoadDog ends the process when the dongle fails, while
 * RunButtonDog, TipFactoryTestDog, SystemRunDog and GetExpiryDateDog return results instead and
 * only log problems. Machines whose fingerprint UUID appears in EncryptDog.NBCodes, or where
 * ISEncrypt() is true, skip the dongle in InitLoadDog and SystemRunDog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ComponentParts;
using System.Windows;
using System.IO.Ports;
using EncryptDogCancel;
using AutoScale.ComposeParts;

namespace AutoScale.Common
{
    public class GlobalParams
    {
        /// <summary>
        /// Text tables keyed by the value stored under dicConfig["Language"]; each Hashtable maps
        /// text codes such as "A0030" to display strings.
        /// </summary>
        public static Dictionary<string, Hashtable> dicLanguages = new Dictionary<string, Hashtable>();
        public static Dictionary<string, Hashtable> dicFormLanguages = new Dictionary<string, Hashtable>();
        /// <summary>
        /// Configuration name/value pairs; InitLoadDog reads its "Language" entry, and a missing
        /// entry leaves the built-in message text in use.
        /// </summary>
        public static Dictionary<string, string> dicConfig = new Dictionary<string, string>();
        public static Dictionary<string, string> dicLoginUser = new Dictionary<string, string>();
        public static List<KeyValuePair<string, int>> partPathList = new List<KeyValuePair<string, int>>();
        public static List<MenuParamModel> xmlMenuList = new List<MenuParamModel>();
        public static List<MenuParamModel> authList = new List<MenuParamModel>();
        public static DictionaryEx<string, Hashtable> dicGlobalEvent = new DictionaryEx<string, Hashtable>();
        public static Dictionary<string, Hashtable> SystemRealParams = new Dictionary<string, Hashtable>();
        public static AddInControlParts ControlParts;

        /// <summary>
        /// 设备操作组合对象集合
        /// </summary>
        public static List<KeyValuePair<string, IActionCompose>> EquipmentComposes = new List<KeyValuePair<string, IActionCompose>>();

        public static ICustomCompose controllerCompose;
        public static Loading loading;         
        /// <summary>
        /// One dongle object shared by every check method below, created when the class is
        /// initialized.
        /// </summary>
        private static EncryptDog encryptDog = new EncryptDog();
        private static EncryptDogCancel.EncryptDogCancel dongleCancel = new EncryptDogCancel.EncryptDogCancel();/*解密加密狗*/

        /// <summary>
        /// 登录后初始化加密狗
        /// </summary>
        public static void InitLoadDog()
        {
            try
            {
                // Exempt machines return at once, so no dongle login is attempted and no message
                // appears.
                if (EncryptDog.NBCodes.Contains(Mtd.FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                {
                    return;
                }
                if (encryptDog.DogLogin())
                {
                    // Factory test mode only shows a warning; start-up continues.
                    if (encryptDog.CheckFactoryTest())
                    {
                        MessageBox.Show("厂内试机中", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        // An expired dongle is only written to the EncryptDogLog log here, not
                        // shown and not fatal.
                        if (!encryptDog.CheckExpiryDate())
                        {
                            ArrayList texts = new ArrayList();
                            texts.Add("加密狗有效期验证失败,已过期");
                            FilesOperation.Log.GetIns().WriteReadmeLog(texts, FilesOperation.Log.LogType.Controls, "EncryptDogLog");
                        }
                    }
                    return;
                }
                else
                {
                    string sEncReg = "加密狗登录验证失败";
                    // The default message is replaced by the A0030 text of the current language
                    // only when the config entry, the language table and the key all exist; any
                    // missing link keeps the default.
                    if (dicLanguages != null && dicConfig != null && dicConfig.ContainsKey("Language") && dicLanguages.ContainsKey(dicConfig["Language"]))
                    {
                        Hashtable hld = dicLanguages[dicConfig["Language"]];
                        if (hld != null && hld.ContainsKey("A0030"))
                        {
                            sEncReg = hld["A0030"].ToString();
                        }
                    }
                    MessageBox.Show(sEncReg, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // MessageBox.Show blocks until closed, so the process ends with exit code 0
                    // only after the user dismisses the message.
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                // Any exception during the checks, including from reading the fingerprint, is
                // fatal as well: logged, shown, then the process exits.
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.Both);
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 检查是否处于厂内试机
        /// </summary>
        /// <returns></returns>
        public static bool TipFactoryTestDog()
        {
            // True only when the dongle logs in and reports factory test; a failed login or an
            // exception gives false, and nothing is shown to the user.
            bool flag = false;
            try
            {
                if (encryptDog.DogLogin())
                {
                    if (encryptDog.CheckFactoryTest())
                    {
                        flag = true;
                    }
                }
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.Both);
            }
            return flag;
        }

        /// <summary>
        /// 加密狗验证(开机模式)
        /// </summary>
        /// <returns></returns>
        public static bool RunButtonDog()
        {
            // True in two cases: factory test mode, or a logged-in dongle whose expiry check
            // passes. Each false case writes its reason to the EncryptDogLog log; unlike
            // InitLoadDog nothing is shown and the process keeps running.
            bool flag = false;
            try
            {
                if (encryptDog.DogLogin())
                {
                    if (encryptDog.CheckFactoryTest())
                    {
                        ArrayList texts = new ArrayList();
                        texts.Add("厂内试机中");
                        FilesOperation.Log.GetIns().WriteReadmeLog(texts, FilesOperation.Log.LogType.Controls, "EncryptDogLog");
                        flag = true;
                    }
                    else
                    {
                        if (!encryptDog.CheckExpiryDate())
                        {
                            ArrayList texts = new ArrayList();
                            texts.Add("加密狗有效期验证失败,已过期");
                            FilesOperation.Log.GetIns().WriteReadmeLog(texts, FilesOperation.Log.LogType.Controls, "EncryptDogLog");
                        }
                        else
                        {
                            flag = true;
                        }
                    }
                }
                else
                {
                    ArrayList texts = new ArrayList();
                    texts.Add("加密狗登录验证失败");
                    FilesOperation.Log.GetIns().WriteReadmeLog(texts, FilesOperation.Log.LogType.Controls, "EncryptDogLog");
                }
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.Both);
            }
            return flag;
        }

        /// <summary>
        /// 系统运行和设置页面加密狗验证(反射调用)
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static object SystemRunDog(params object[] args)
        {
            try
            {
                // Null or empty args give false. args[0] picks the check: true runs the run check,
                // false the factory test query; a first argument that is not a bool throws on the
                // cast, which the catch turns into false.
                if (args != null && args.Count() > 0)
                {
                    if ((bool)args[0])
                    {
                        // Exempt machines pass the run check without touching the dongle.
                        if (EncryptDog.NBCodes.Contains(Mtd.FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                        {
                            return true;
                        }
                        return RunButtonDog();
                    }
                    else
                    {
                        // For exempt machines the factory test query answers false, since no
                        // dongle is read.
                        if (EncryptDog.NBCodes.Contains(Mtd.FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                        {
                            return false;
                        }
                        return TipFactoryTestDog();
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.Both);
                return false;
            }
        }

        /// <summary>
        /// (界面显示失效日期)获取加密狗失效日期
        /// </summary>
        /// <returns></returns>
        public static object GetExpiryDateDog()
        {
            try
            {
                // The dongle's value is returned as is; on an exception the caller gets an empty
                // string instead, so a display must handle both kinds of result.
                return encryptDog.GetExpiryDate();
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.Both);
                return "";
            }
        }
    }
}
