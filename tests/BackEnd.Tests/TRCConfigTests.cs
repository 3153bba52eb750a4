/*
 * Tests that the TRCConfig dialog fills its text boxes from the slope XML and that Save writes
 * edits back only when the fields validate. The constructor copies a fresh shipped file for each
 * test and Dispose deletes it, so one test's edits cannot reach another. Saved re-reads the file
 * from disk, so assertions check what was persisted, not what the dialog holds.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Common;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// TRCConfig reads XML\TemperatureRiseSlope.xml beside the running program, which under the test
    /// host is the host's folder; the shipped file is put there for each test and removed after.
    /// </summary>
    public class TRCConfigTests : IDisposable
    {
        readonly string file = Path.Combine(Application.StartupPath, "XML", "TemperatureRiseSlope.xml");
        readonly TRCConfig dialog = new TRCConfig();

        public TRCConfigTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Overwrite is true so a file left behind by an earlier run is replaced.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XML", "TemperatureRiseSlope.xml"), file, true);
        }

        public void Dispose()
        {
            dialog.Dispose();
            File.Delete(file);
        }

        /// <summary>
        /// Find searches child controls too; indexing [0] throws if the name is absent.
        /// </summary>
        TextBox Box(string name) => (TextBox)dialog.Controls.Find(name, true)[0];

        string Saved(string paramName)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(file);
            // The filter is built by concatenation; taking [0] throws when no row has that
            // ParamName.
            return ds.Tables["row"].Select("ParamName='" + paramName + "'")[0]["ParamValue"].ToString();
        }

        [Fact]
        public void LoadShowsTheFileAndSaveWritesItBack()
        {
            Assert.Empty(MessageBoxes.Answer(() => dialog.Show()));
            Assert.Equal("30", Box("txtRotatingSpeed01").Text);
            Assert.Equal("60", Box("txtMaxRotatingSpeed").Text);

            Box("txtRotatingSpeed01").Text = "35.5";
            Box("txtMaxRotatingSpeed").Text = "80";
            Assert.Empty(MessageBoxes.Answer(() => ((Button)dialog.Controls.Find("btnSave", true)[0]).PerformClick()));

            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            Assert.Equal("35.5", Saved("RotatingSpeed1"));
            Assert.Equal("80", Saved("MaxRotatingSpeed"));
            // RotatingSpeed2 was not edited, so its original 40 must survive the save.
            Assert.Equal("40", Saved("RotatingSpeed2"));
        }

        [Fact]
        public void BadFieldShowsItsMessageAndKeepsTheDialogOpen()
        {
            MessageBoxes.Answer(() => dialog.Show());
            Box("txtTemperatureRiseTime01").Text = "abc";
            Box("txtTemperatureTolerance").Text = "-1";

            var texts = MessageBoxes.Answer(() => ((Button)dialog.Controls.Find("btnSave", true)[0]).PerformClick());

            // Only the rise-time message is expected, even though the tolerance field was also set
            // to -1.
            Assert.Equal(new[] { "转速1温升时间，数据格式错误！" }, texts);
            Assert.True(Box("txtTemperatureRiseTime01").Focused);
            Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
            // RiseTime1 still reading 60 shows the failed save wrote nothing.
            Assert.Equal("60", Saved("RiseTime1"));
        }
    }
}
