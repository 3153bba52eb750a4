/*
 * Holds process-wide settings as static fields and turns word codes into text for the current
 * language. GetWordByCode looks up languageDic by Language and falls back to the caller's default
 * text, so setting Language changes every later lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrmTemp;

namespace SystemSettings.Common
{
    /// <summary>
    /// 程序参数与多语言
    /// </summary>
    public static class Mtd
    {
        public static string ConnString = string.Empty;
        public static string DBIP = string.Empty;
        public static string Language = "zh-CN";
        /// <summary>
        /// 窗体控件与字码的对应
        /// </summary>
        public static List<FormWordMapping> listWordLangMapping = new List<FormWordMapping>();
        /// <summary>
        /// 语言 → (字码 → 文本)
        /// </summary>
        public static Dictionary<string, Hashtable> languageDic = new Dictionary<string, Hashtable>();
        /// <summary>
        /// 程序目录，不带末尾分隔符
        /// </summary>
        public static string AssemblyDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');

        /// <summary>
        /// 连接串以密文保存，解密密钥不在本程序源码中：这里不解密，返回空串
        /// </summary>
        public static string Decrypt(string key, string cipher)
        {
            return string.Empty;
        }

        /// <summary>
        /// 当前语言下字码的文本，没有时为默认值
        /// </summary>
        public static string GetWordByCode(string wordCode, string defaultText)
        {
            // Each check guards the next one. A null code is rejected first because a Hashtable
            // indexer throws on a null key. An absent code gives null from the indexer instead of
            // throwing, so it also falls through to the default.
            if (wordCode != null && languageDic.ContainsKey(Language) && languageDic[Language] != null && languageDic[Language][wordCode] != null)
            {
                return languageDic[Language][wordCode].ToString();
            }
            // For example, if Language is "en-US" and languageDic has no such key, the caller's
            // defaultText comes back unchanged.
            return defaultText;
        }
    }
}
