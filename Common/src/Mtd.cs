/*
 * Holds process-wide settings as public static fields, assigned at startup and read by any code in
 * the process, such as D_WordBank reading Language, LanguageDB and WeighingType. getDbName and
 * getPreDbName derive monthly database names from DbName. MD5 and ConvertXMLToDataSet are instance
 * methods, so callers need an Mtd object for them.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    /// <summary>
    /// 程序运行参数(机台、语言、数据库与文件路径)和常用方法，由程序启动时设定
    /// </summary>
    public class Mtd
    {
        public static int MachineID;
        public static string BU_Code = string.Empty;
        public static bool IntegratedDbMode;
        public static string Language = "zh-CN";
        public static string LanguageDB = "AMMWS_Language";
        public static string WeighingType = string.Empty;
        public static string ScaleType = string.Empty;
        public static string BarcodeCheckingType = string.Empty;
        public static bool MaterialNeedExpDate;
        public static bool MultiLanguageUseXml = true;
        public static bool UseHighMixerControl;
        public static bool UseAutomaticControl;
        public static bool MESExist;
        /// <summary>
        /// 过程数据库名
        /// </summary>
        public static string DbName = "PMS_DC";
        /// <summary>
        /// "0" 直连 PLC(IOAddress)，其它为 OPC(ClientHandle)
        /// </summary>
        public static string CommType = "0";
        public static int UserLevel;
        public static int DecimalDigit_J = 3;

        /// <summary>
        /// 程序目录，不带末尾分隔符
        /// </summary>
        public static string AssemblyDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        /// <summary>
        /// Static initializers run in textual order, so AssemblyDirectory must stay declared above
        /// these two paths; moved below, it would still be null here and the path would become
        /// relative.
        /// </summary>
        public static string filePathWordBank = AssemblyDirectory + "\\MultiLanguageXml\\MultiLanguageWordBank.xml";
        public static string filePathMapping = AssemblyDirectory + "\\MultiLanguageXml\\MultiLanguageFormWordMapping.xml";
        /// <summary>
        /// 字库与窗体字码映射的缓存，为 null 时从文件读
        /// </summary>
        public static DataTable dtMultiLanguageWordBank;
        public static DataTable dtMultiLanguageMapping;

        /// <summary>
        /// 按月的过程数据库名
        /// </summary>
        public static string getDbName(DateTime date)
        {
            // The suffix is a four-digit year and a zero-padded month; with the default DbName, a
            // January date gives PMS_DC followed by the year and 01.
            return DbName + date.ToString("yyyyMM");
        }

        /// <summary>
        /// 上个月的过程数据库名
        /// </summary>
        public static string getPreDbName(DateTime date)
        {
            // AddMonths handles the year change, so a January date yields the previous year's
            // December name.
            return getDbName(date.AddMonths(-1));
        }

        public string MD5(string text)
        {
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                // UTF-8 bytes are hashed, and "x2" turns each of the 16 hash bytes into two
                // lowercase hex digits, giving 32 characters.
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        public DataSet ConvertXMLToDataSet(string xml)
        {
            DataSet ds = new DataSet();
            using (StringReader reader = new StringReader(xml))
            {
                // With no schema in the XML, ReadXml infers the tables and columns from the
                // elements.
                ds.ReadXml(reader);
            }
            return ds;
        }
    }

    /// <summary>
    /// 日期格式
    /// </summary>
    public static class DateFormatConst
    {
        /// <summary>
        /// HH is the 24-hour clock, so 3 PM is written as 15.
        /// </summary>
        public const string DBDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
    }
}
