/*
 * Tests the SystemSettings add-in: Form1 closing without a permitted login, DBDataClear composed
 * as the host composes it, the data clear's connection, and file upload and download through
 * UpDownloadClient against a local OAFileService. MessageBoxes.Answer shows each form and collects
 * the texts of the boxes it raises. Transfer runs in its own domain through ProgramDomain.Run,
 * taking the file path from the domain's "file" data and returning one result string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ComponentParts;
using SystemSettings;
using SystemSettings.BLL;
using Xunit;

namespace BackEnd.Tests
{
    public class SystemSettingsTests
    {
        [Fact]
        public void WithoutAPermittedLoginTheProgramCloses()
        {
            Form1 form = new Form1();
            // Showing the form with no permitted login raises a single box, and the form is
            // disposed once it is answered.
            List<string> texts = MessageBoxes.Answer(() => form.Show());
            Assert.Equal(new[] { "没有权限操作" }, texts);
            Assert.True(form.IsDisposed);
        }

        /// <summary>
        /// DBDataClear composed as the host composes it (add-in "MI0509"), with the English word bank.
        /// </summary>
        [Fact]
        public void DBDataClearChecksTheServerAndTheSelection()
        {
            // The English words are copied from the XML word bank into one table keyed by word
            // code, the shape the host exports as Languages.
            Dictionary<string, Hashtable> languages = new Dictionary<string, Hashtable> { { "en-US", new Hashtable() } };
            foreach (var word in new AutoScale.DAL.D_WordBank_XML().GetWordCodeDetail().Where(w => w.LanguageCode == "en-US"))
            {
                languages["en-US"][word.Code] = word.LanguageText;
            }
            // Only DBDataClear is cataloged; its imports are filled by the three values exported
            // next.
            CompositionContainer container = new CompositionContainer(new TypeCatalog(typeof(DBDataClear)));
            container.ComposeExportedValue("SystemConfig", new Dictionary<string, string> { { "DBIP", "127.0.0.1" }, { "Language", "en-US" } });
            container.ComposeExportedValue("LoginUser", new Dictionary<string, string>());
            container.ComposeExportedValue("Languages", languages);
            Form form = (Form)container.GetExports<IFormManageCompose, IDictionary<string, object>>().Single(e => (string)e.Metadata["name"] == "MI0509").Value;

            // SystemConfig has no connstring entry, so showing the form reports that in a box.
            Assert.Equal(new[] { "缺少系统配置项【connstring】" }, MessageBoxes.Answer(() => form.Show()));
            Assert.Equal("（12个月之前数据将被清理）", form.Controls.Find("lblDate", true)[0].Text);

            Button clear = (Button)form.Controls.Find("btnClear", true)[0];
            // The button text is looked up in the Languages table, here under MI0509.
            Assert.Equal("Data clean-up", clear.Text);
            TextBox server = (TextBox)form.Controls.Find("txtClearDBIP", true)[0];
            server.Text = "192.0.2.7\\SQLEXPRESS";
            // A server whose host is not local is refused with a message, while a local one passes
            // on to the database selection, which is empty.
            Assert.Equal(new[] { "本地数据库服务名: not a local server" }, MessageBoxes.Answer(() => clear.PerformClick()));
            server.Text = "127.0.0.1\\SQLEXPRESS";
            Assert.Equal(new[] { "Choose the databases to clean up" }, MessageBoxes.Answer(() => clear.PerformClick()));
            form.Dispose();

            // The waiting box that the clean-up runs in hands a failure of the work on to its caller.
            Assert.Equal("disk full", Assert.Throws<IOException>(() => new frmWaitingBox((s, e) => throw new IOException("disk full"))).Message);
        }

        [Fact]
        public void DataClearConnectsWithTheSettingsConnectionAndServer()
        {
            // With a server that cannot be reached and a 2 s timeout, GetSysDataBase fails quickly
            // with SqlException.
            SystemSettings.Common.Mtd.ConnString = "Initial Catalog=master;User ID=sa;Password=none;Connect Timeout=2";
            dbHelper.DB.DBIP = "127.0.0.1,1";
            Assert.Throws<System.Data.SqlClient.SqlException>(() => new B_DBDataClear().GetSysDataBase());
        }

        static string TempFile(int length)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bak");
            byte[] data = new byte[length];
            // Seeding Random with the length makes the content reproducible for a given size.
            new Random(length).NextBytes(data);
            File.WriteAllBytes(file, data);
            return file;
        }

        /// <summary>
        /// Uploads the file named by the domain's "file" data in 1 KB chunks, records it and downloads it
        /// back beside it (or the download's error). In its own domain: under Mono the SOAP client switches its process to the web
        /// configuration, which the other tests' settings would then miss.
        /// </summary>
        static void Transfer()
        {
            string file = (string)AppDomain.CurrentDomain.GetData("file");
            decimal size = 0;
            // UploadFileChunks returns a status text that begins with SUC on success and reports
            // the size through size. Only a successful upload is recorded.
            string result = UpDownloadClient.UploadFileChunks("PC01", file, 1, ref size) + " " + size;
            if (result.StartsWith("SUC"))
            {
                result += " " + UpDownloadClient.SaveUploadFilesInfo("PC01", Path.GetFileName(file), size);
            }
            try
            {
                // The download is tried in either case; its error text is appended after a bar.
                UpDownloadClient.Download("PC01/" + Path.GetFileName(file), file + ".back");
            }
            catch (Exception ex)
            {
                result += " | " + ex.Message;
            }
            AppDomain.CurrentDomain.SetData("result", result);
        }

        [Fact]
        public void UploadInChunksWithATailIsReadBackByDownload()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // 2348 bytes: two full 1 KB chunks plus a 300-byte tail.
            string file = TempFile(2 * 1024 + 300);
            // The service runs only while the transfer runs. Its last argument is the size limit,
            // which int.MaxValue effectively lifts.
            using (new OAFileService.FileService("http://127.0.0.1:18732/WinOAWebService.asmx/", root, int.MaxValue))
            {
                Assert.Equal("SUC 2348 SUC", ProgramDomain.Run(Transfer, file));
            }
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(file + ".back"));
            // The service logs each recorded upload as client, file name and size, separated by
            // tabs.
            Assert.StartsWith("PC01\t" + Path.GetFileName(file) + "\t2348", File.ReadAllText(Path.Combine(root, "UploadFilesInfo.txt")));
            File.Delete(file);
            File.Delete(file + ".back");
            Directory.Delete(root, true);
        }

        [Fact]
        public void UploadStopsWhenTheServiceRefusesTheBlankFile()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string file = TempFile(4096);
            // A 1000-byte limit refuses the 4096-byte file, so the upload returns the refusal, no
            // record is made and the download fails.
            using (new OAFileService.FileService("http://127.0.0.1:18732/WinOAWebService.asmx/", root, 1000))
            {
                // The download of the file that was never made shows the service's own fault message.
                Assert.Equal("file too large: 4096 > 1000 4096 | Could not find a part of the path \"" + Path.Combine(root, "PC01", Path.GetFileName(file)) + "\".", ProgramDomain.Run(Transfer, file));
            }
            // Nothing was stored in the client's folder.
            Assert.False(File.Exists(Path.Combine(root, "PC01", Path.GetFileName(file))));
            File.Delete(file);
            Directory.Delete(root, true);
        }
    }
}
