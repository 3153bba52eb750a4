/*
 * Edits a set of numeric parameters stored as name/value rows in XML\TemperatureRiseSlope.xml,
 * under the folder the application started from. On Load, the file is read into a DataSet, and
 * each text box is filled from the row of the "row" table whose ParamName matches, or from a
 * default when that row is absent. On Save, every box is parsed as a decimal in a fixed order,
 * stopping at the first failure. The parsed values then overwrite the ParamValue of existing rows,
 * and the whole DataSet is written back to the same path. The two handlers each read the file
 * themselves and share no field, so what Save writes never depends on what Load read.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// 温度曲线参数设置
    /// </summary>
    public partial class TRCConfig : Form
    {
        /// <summary>
        /// 初始化一个类的新实例
        /// </summary>
        public TRCConfig()
        {
            // InitializeComponent creates the controls and attaches btnSave_Click and
            // TRCConfig_Load, so it must run before the form is shown.
            InitializeComponent();
        }

        /// <summary>
        /// 保存按钮的单击事件
        /// </summary>
        /// <param name="sender">有关引发此事件的对象</param>
        /// <param name="e">提供有关对象状态</param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // Any exception from parsing, reading or writing, such as malformed XML or a file that
            // cannot be opened, is caught below and shown to the user instead of leaving the click
            // handler.
            try
            {
                decimal sp01, sp02, t01, t02, it, rc, op, tt, rcr, mrs;
                // Each check runs in turn; the first box that fails gets focus and has its text
                // selected for retyping, and nothing is written. TryParse uses the current
                // culture, so which decimal separator is accepted depends on the machine's
                // settings.
                if (!decimal.TryParse(txtRotatingSpeed01.Text.Trim(), out sp01))
                {
                    MessageBox.Show("密炼机转速1，数据格式错误！");
                    txtRotatingSpeed01.Focus();
                    txtRotatingSpeed01.SelectAll();
                    return;
                }
                if (!decimal.TryParse(txtRotatingSpeed02.Text.Trim(), out sp02))
                {
                    MessageBox.Show("密炼机转速2，数据格式错误！");
                    txtRotatingSpeed02.Focus();
                    txtRotatingSpeed02.SelectAll();
                    return;
                }
                if (!decimal.TryParse(txtTemperatureRiseTime01.Text.Trim(), out t01))
                {
                    MessageBox.Show("转速1温升时间，数据格式错误！");
                    txtTemperatureRiseTime01.Focus();
                    txtTemperatureRiseTime01.SelectAll();
                    return;
                }
                if (!decimal.TryParse(txtTemperatureRiseTime02.Text.Trim(), out t02))
                {
                    MessageBox.Show("转速2温升时间，数据格式错误！");
                    txtTemperatureRiseTime02.Focus();
                    txtTemperatureRiseTime02.SelectAll();
                    return;
                }
                if (!decimal.TryParse(txtIntervals.Text.Trim(), out it))
                {
                    MessageBox.Show("取样间隔时间，数据格式错误！");
                    txtIntervals.Focus();
                    txtIntervals.SelectAll();
                    return;
                }
                // Only this field, the temperature tolerance and the maximum speed also reject
                // negative numbers; for example "-1" parses here but fails the rcr < 0 test, while
                // the other fields accept it.
                if (!decimal.TryParse(txtRotateSpeedChangeRange.Text.Trim(), out rcr) || rcr < 0)
                {
                    MessageBox.Show("转速增量范围，数据格式错误！");
                    txtRotateSpeedChangeRange.Focus();
                    txtRotateSpeedChangeRange.SelectAll();
                    return;
                }
                if (!decimal.TryParse(txtConversionFactor.Text.Trim(), out rc))
                {
                    MessageBox.Show("转换系数，数据格式错误！");
                    txtConversionFactor.Focus();
                    txtConversionFactor.SelectAll();
                    return;
                }
                if (!decimal.TryParse(txtOutputGain.Text.Trim(), out op))
                {
                    MessageBox.Show("输出增益，数据格式错误！");
                    txtOutputGain.Focus();
                    txtOutputGain.SelectAll();
                    return;
                }
                if (!decimal.TryParse(txtTemperatureTolerance.Text.Trim(), out tt) || tt < 0)
                {
                    MessageBox.Show("温度允差，数据格式错误！");
                    txtTemperatureTolerance.Focus();
                    txtTemperatureTolerance.SelectAll();
                    return;
                }
                if (!decimal.TryParse(txtMaxRotatingSpeed.Text.Trim(), out mrs) || mrs < 0)
                {
                    MessageBox.Show("最大转速，数据格式错误！");
                    txtMaxRotatingSpeed.Focus();
                    txtMaxRotatingSpeed.SelectAll();
                    return;
                }
                //取配方温升斜率与转速配置参数
                DataSet ds = new DataSet();
                // This is the same path Load builds, resolved against the executable's folder
                // rather than the working directory.
                string filename = Application.StartupPath + "\\XML\\TemperatureRiseSlope.xml";
                // If the file is missing, ds stays empty, so the check below fails and Save
                // returns without a message; no file is created and DialogResult stays unset.
                if (File.Exists(filename))
                {
                    ds.ReadXml(filename);
                }
                // Values are written only when a "row" table exists and has at least one row. Each
                // Select finds rows by ParamName, only the first match is updated, and a parameter
                // with no row is skipped rather than added.
                if (ds.Tables.Count > 0 && ds.Tables.Contains("row") && ds.Tables["row"].Rows.Count > 0)
                {
                    DataRow[] drs = ds.Tables["row"].Select("ParamName='RotatingSpeed1'");
                    if (drs.Length > 0)
                    {
                        drs[0]["ParamValue"] = sp01;
                    }
                    drs = ds.Tables["row"].Select("ParamName='RotatingSpeed2'");
                    if (drs.Length > 0)
                    {
                        drs[0]["ParamValue"] = sp02;
                    }
                    drs = ds.Tables["row"].Select("ParamName='RiseTime1'");
                    if (drs.Length > 0)
                    {
                        drs[0]["ParamValue"] = t01;
                    }
                    drs = ds.Tables["row"].Select("ParamName='RiseTime2'");
                    if (drs.Length > 0)
                    {
                        drs[0]["ParamValue"] = t02;
                    }
                    drs = ds.Tables["row"].Select("ParamName='SamplingInterval'");
                    if (drs.Length > 0)
                    {
                        drs[0]["ParamValue"] = it;
                    }
                    drs = ds.Tables["row"].Select("ParamName='RotateSpeedChangeRange'");
                    if (drs.Length > 0)
                    {
                        drs[0]["ParamValue"] = rcr;
                    }
                    drs = ds.Tables["row"].Select("ParamName='OutputGain'");
                    if (drs.Length > 0)
                    {
                        drs[0]["ParamValue"] = op;
                    }
                    drs = ds.Tables["row"].Select("ParamName='ConversionFactor'");
                    if (drs.Length > 0)
                    {
                        drs[0]["ParamValue"] = rc;
                    }
                    drs = ds.Tables["row"].Select("ParamName='TemperatureTolerance'");
                    if (drs.Length > 0)
                    {
                        drs[0]["ParamValue"] = tt;
                    }
                    drs = ds.Tables["row"].Select("ParamName='MaxRotatingSpeed'");
                    if (drs.Length > 0)
                    {
                        drs[0]["ParamValue"] = mrs;
                    }
                    // WriteXml rewrites the whole file from the DataSet, so rows that were read
                    // but not edited are written back as well. Setting DialogResult to OK happens
                    // only on this path; it closes a modally shown form and reports success to the
                    // caller.
                    ds.WriteXml(filename);
                    this.DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                // After an error the message is shown and the form stays open with the user's
                // input intact.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender">有关引发此事件的对象</param>
        /// <param name="e">提供有关对象状态</param>
        private void TRCConfig_Load(object sender, EventArgs e)
        {
            try
            {
                //取配方温升斜率与转速配置参数
                DataSet ds = new DataSet();
                string filename = Application.StartupPath + "\\XML\\TemperatureRiseSlope.xml";
                // Unlike Save, a missing file is reported here. Loading still continues with the
                // empty DataSet, so the "lacks data" message further down also appears.
                if (File.Exists(filename))
                {
                    ds.ReadXml(filename);
                }
                else
                {
                    MessageBox.Show(filename + "文件不存在");
                }
                // This is the same guard as in Save. When it fails, the text boxes keep whatever
                // the designer gave them, which is empty text.
                if (ds.Tables.Count > 0 && ds.Tables.Contains("row") && ds.Tables["row"].Rows.Count > 0)
                {
                    DataRow[] drs = ds.Tables["row"].Select("ParamName='RotatingSpeed1'");
                    // Each box shows the stored ParamValue as text, or a default when no row has
                    // that name; every default is "0" except the speed change range.
                    txtRotatingSpeed01.Text = drs.Length > 0 ? drs[0]["ParamValue"].ToString() : "0";
                    drs = ds.Tables["row"].Select("ParamName='RotatingSpeed2'");
                    txtRotatingSpeed02.Text = drs.Length > 0 ? drs[0]["ParamValue"].ToString() : "0";
                    drs = ds.Tables["row"].Select("ParamName='RiseTime1'");
                    txtTemperatureRiseTime01.Text = drs.Length > 0 ? drs[0]["ParamValue"].ToString() : "0";
                    drs = ds.Tables["row"].Select("ParamName='RiseTime2'");
                    txtTemperatureRiseTime02.Text = drs.Length > 0 ? drs[0]["ParamValue"].ToString() : "0";
                    drs = ds.Tables["row"].Select("ParamName='SamplingInterval'");
                    txtIntervals.Text = drs.Length > 0 ? drs[0]["ParamValue"].ToString() : "0";
                    drs = ds.Tables["row"].Select("ParamName='RotateSpeedChangeRange'");
                    // The speed change range defaults to "5" rather than "0". Save also requires
                    // it to be non-negative.
                    txtRotateSpeedChangeRange.Text = drs.Length > 0 ? drs[0]["ParamValue"].ToString() : "5";
                    drs = ds.Tables["row"].Select("ParamName='OutputGain'");
                    txtOutputGain.Text = drs.Length > 0 ? drs[0]["ParamValue"].ToString() : "0";
                    drs = ds.Tables["row"].Select("ParamName='ConversionFactor'");
                    txtConversionFactor.Text = drs.Length > 0 ? drs[0]["ParamValue"].ToString() : "0";
                    drs = ds.Tables["row"].Select("ParamName='TemperatureTolerance'");
                    txtTemperatureTolerance.Text = drs.Length > 0 ? drs[0]["ParamValue"].ToString() : "0";
                    drs = ds.Tables["row"].Select("ParamName='MaxRotatingSpeed'");
                    txtMaxRotatingSpeed.Text = drs.Length > 0 ? drs[0]["ParamValue"].ToString() : "0";
                }
                else
                {
                    MessageBox.Show(filename + "文件缺少数据");
                }
            }
            catch (Exception ex)
            {
                // Errors from reading the XML, such as a file that is not well formed, end here,
                // and any boxes not yet filled stay empty.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
