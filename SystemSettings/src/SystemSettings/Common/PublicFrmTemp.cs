/*
 * Applies a chosen language to a Windows Forms window. LoadFormWordMapping turns the mapping XML
 * into rows. SetFormLanguage looks up each row's word code in that language's table and sets the
 * text on the form itself or on the matching controls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AutoScale.DAL;

namespace FrmTemp
{
    /// <summary>
    /// 窗体控件与字码的对应(MultiLanguageFormWordMapping.xml 的一项)
    /// </summary>
    public class FormWordMapping
    {
        public string FormName { get; set; }
        public string ControlName { get; set; }
        public string WordCode { get; set; }
    }

    /// <summary>
    /// 窗体的多语言：读窗体字码映射，按语言设置控件文字
    /// </summary>
    public class PublicFrmTemp
    {
        public List<FormWordMapping> LoadFormWordMapping(string assemblyDir)
        {
            DataTable dt = null;
            new D_WordBank_XML()._ReadXmlToDtMultiMapping(Path.Combine(assemblyDir, "MultiLanguageXml", "MultiLanguageFormWordMapping.xml"), ref dt);
            // Field<string> gives null for a DBNull cell, so rows with missing columns yield null
            // names.
            return dt.AsEnumerable().Select(r => new FormWordMapping { FormName = r.Field<string>("FormName"), ControlName = r.Field<string>("ControlName"), WordCode = r.Field<string>("WordCode") }).ToList();
        }

        /// <summary>
        /// 窗体及其控件中映射到的，文字换成该语言的文本；没有文本的保持原样
        /// </summary>
        public void SetFormLanguage(Form form, string language, List<FormWordMapping> mapping, Dictionary<string, Hashtable> languageDic)
        {
            // An unknown or null language leaves every text unchanged.
            if (language == null || !languageDic.ContainsKey(language))
            {
                return;
            }
            Hashtable words = languageDic[language];
            foreach (FormWordMapping item in mapping.Where(m => m.FormName == form.Name && words[m.WordCode] != null))
            {
                // A row that names the form itself sets the title; Find then also searches nested
                // controls, updating every control that matches.
                if (item.ControlName == form.Name)
                {
                    form.Text = words[item.WordCode].ToString();
                }
                foreach (Control control in form.Controls.Find(item.ControlName, true))
                {
                    control.Text = words[item.WordCode].ToString();
                }
            }
        }
    }
}
