/*
 * Tests AutoScale's data-access classes against real resources: the XML word bank, an IO address
 * XML file, a MariaDB database and a MES SOAP service. Common.Mtd holds static settings for the
 * word bank path, language and comm type. The first two are captured when the test class is
 * created; Dispose restores them and resets CommType to "0", so each test may change them freely.
 * Every instance also gets its own temporary folder for ioFile, which Dispose removes. The MariaDB
 * test needs the "MySql" connection string and a reachable database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Windows.Forms;
using System.Xml;
using AutoScale.DAL;
using AutoScale.DAL.AWS;
using AutoScale.DAL.MESService;
using AutoScale.Model;
using MySqlConnector;
using Xunit;

namespace BackEnd.Tests
{
    public class DalTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so these values are captured before that
        /// test changes anything.
        /// </summary>
        readonly string wordBank = Common.Mtd.filePathWordBank;
        readonly string language = Common.Mtd.Language;
        /// <summary>
        /// A new folder name per instance keeps tests from sharing the file.
        /// </summary>
        readonly string ioFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "IO.xml");

        public void Dispose()
        {
            Common.Mtd.filePathWordBank = wordBank;
            Common.Mtd.Language = language;
            Common.Mtd.CommType = "0";
            if (Directory.Exists(Path.GetDirectoryName(ioFile)))
            {
                Directory.Delete(Path.GetDirectoryName(ioFile), true);
            }
        }

        [Fact]
        public void WordBankLooksUpWordsByLanguage()
        {
            D_WordBank_XML words = new D_WordBank_XML();
            // Reverse lookup: from text in the current language to its word code.
            Common.Mtd.Language = "zh-CN";
            Assert.Equal("MI0509", words.GetWordCodeByLanguageText("数据清理"));
            Common.Mtd.Language = "en-US";
            Assert.Equal("Data clean-up", words.GetLanguageTextByWordCode("MI0509"));
            // Each row of the DBDataClear group holds the control name, its text in the current
            // language and the word code, in that order.
            DataRow control = words.GetMultiLanguageWords("DBDataClear").Rows[0];
            Assert.Equal(new object[] { "btnClear", "Data clean-up", "MI0509" }, control.ItemArray);
            Assert.Contains(words.GetWordCodeDetail(), o => o.Code == "A0030" && o.LanguageCode == "en-US" && o.LanguageText == "Dongle login failed");
            Assert.Equal("btnClear", words.GetWordCodeGroupDetail().Single(o => o.GroupName == "DBDataClear").ListWordCodeModels[0].ControlName);

            // An unknown code and a word bank file that does not exist both give an empty string
            // rather than an exception.
            Assert.Equal("", words.GetLanguageTextByWordCode("NoSuchCode"));
            Common.Mtd.filePathWordBank = Path.Combine(Path.GetTempPath(), "missing.xml");
            Assert.Equal("", words.GetLanguageTextByWordCode("MI0509"));
        }

        /// <summary>
        /// Builds a table in the column layout the config writer reads. Each row is given as
        /// address, value and name and lands in IOAddress, IOValue and IOName; the other columns
        /// only hold positions.
        /// </summary>
        static DataTable IOItems(params string[][] rows)
        {
            DataTable dt = new DataTable();
            foreach (string column in new[] { "IOGroup2", "IOGroup3", "IOValue", "IOAddress", "C4", "C5", "C6", "IOName" })
            {
                dt.Columns.Add(column);
            }
            foreach (string[] row in rows)
            {
                dt.Rows.Add("g2", "g3", row[1], row[0], "", "", "", row[2]);
            }
            return dt;
        }

        static DataGridView Grid(DataTable dt)
        {
            // Turning off AllowUserToAddRows keeps the grid's row count equal to the table's,
            // without a blank new row.
            DataGridView dgv = new DataGridView { AllowUserToAddRows = false };
            foreach (DataColumn column in dt.Columns)
            {
                dgv.Columns.Add(column.ColumnName, column.ColumnName);
            }
            foreach (DataRow row in dt.Rows)
            {
                dgv.Rows.Add(row.ItemArray);
            }
            return dgv;
        }

        [Fact]
        public void IOAddressFileIsWrittenUpdatedAndReadBack()
        {
            D_Config config = new D_Config();
            config.WriteDtToXml("Scale", ioFile, IOItems(new[] { "D200", "1.5", "Speed" }), "秤");
            // This second write to Scale keeps the existing D200 point with its value 1.5 and only
            // appends D202, as the assertion below shows.
            config.WriteDtToXml("Scale", ioFile, IOItems(new[] { "D200", "9", "Speed" }, new[] { "D202", "2", "Time" }), "秤");
            // A second group is written beside Scale in the same file.
            config.WriteDtToXml("Mixer", ioFile, IOItems(new[] { "M10", "1", "Run" }), "密炼机");

            XmlDocument doc = new XmlDocument();
            doc.Load(ioFile);
            Assert.Equal(new[] { "Speed D200 1.5", "Time D202 2" }, doc.SelectNodes("//IOGroup[@Name='Scale']/Address").Cast<XmlElement>()
                .Select(a => a.GetAttribute("IOName") + " " + a.GetAttribute("IOAddress") + " " + a.GetAttribute("IOValue")));
            Assert.Equal("M10", ((XmlElement)doc.SelectSingleNode("//IOGroup[@Name='Mixer']/Address")).GetAttribute("IOAddress"));

            DataGridView edited = Grid(IOItems(new[] { "D202", "7", "Time" }));
            // UpdateXml matches rows by address: D202 becomes 7 in the file, and D200 is untouched
            // at 1.5.
            config.UpdateXml("Scale", ioFile, edited);
            DataGridView read = Grid(IOItems(new[] { "D200", "", "Speed" }, new[] { "D202", "", "Time" }));
            // Fills column 2, IOValue, of each grid row from the file entry with the same address.
            config.ReadXmlTodgv("Scale", ioFile, read);
            Assert.Equal("1.5", read.Rows[0].Cells[2].Value);
            Assert.Equal("7", read.Rows[1].Cells[2].Value);
            // A group the file does not hold yet leaves the grid as it is.
            config.ReadXmlTodgv("Mixer2", ioFile, read);
            config.UpdateXml("Mixer2", ioFile, read);
            Assert.Equal("7", read.Rows[1].Cells[2].Value);

            // In the other comm mode the points are keyed by ClientHandle.
            Common.Mtd.CommType = "1";
            string opcFile = Path.Combine(Path.GetDirectoryName(ioFile), "Opc.xml");
            DataTable opc = new DataTable();
            foreach (string column in new[] { "C0", "C1", "ClientHandle", "Value", "ShowMassage" })
            {
                opc.Columns.Add(column);
            }
            opc.Rows.Add("", "", "H1", "1.5", "Speed");
            config.WriteDtToXml("Opc", opcFile, opc, "OPC");
            // The same table, now with H2 added, is written again. The file then holds H1 once
            // plus H2, so existing handles are not duplicated. Value maps to IOValue and
            // ShowMassage to IOName.
            opc.Rows.Add("", "", "H2", "2", "Time");
            config.WriteDtToXml("Opc", opcFile, opc, "OPC");
            doc.Load(opcFile);
            Assert.Equal(new[] { "Speed H1 1.5", "Time H2 2" }, doc.SelectNodes("//IOGroup[@Name='Opc']/Address").Cast<XmlElement>()
                .Select(a => a.GetAttribute("IOName") + " " + a.GetAttribute("ClientHandle") + " " + a.GetAttribute("IOValue")));
        }

        static DataTable MariaDB(string sql, string workOrder)
        {
            // Runs the query with the work order bound to @WorkOrderNo, using the MySql connection
            // string from the configuration file.
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(sql, ConfigurationManager.ConnectionStrings["MySql"].ConnectionString))
            {
                adapter.SelectCommand.Parameters.AddWithValue("@WorkOrderNo", workOrder);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                return dt;
            }
        }

        [Fact]
        public void ProcessDataIsWrittenToMariaDBAndReadBack()
        {
            // A number built from clock ticks keeps rows left by earlier runs out of this test's
            // queries.
            string workOrder = "WO" + DateTime.Now.Ticks;
            D_Process process = new D_Process();
            // The backslash and degree sign in the second name show the text is stored as written.
            Assert.True(process.AddProcessDataCollection(new List<ProcessDataCollectionModel>
            {
                new ProcessDataCollectionModel { WorkOrderNo = workOrder, Batch = 1, ProcessType = 3, MachineType = 1, AttributeID = "Temp", AttributeName = "温度", AttributeValue = "95.5" },
                new ProcessDataCollectionModel { WorkOrderNo = workOrder, Batch = 1, ProcessType = 4, MachineType = 1, AttributeID = "Temp", AttributeName = @"温度\℃", AttributeValue = "101.0" }
            }, true));
            Assert.True(process.AddProcessTypeRecord(new List<ProcessTypeRecordModel>
            {
                new ProcessTypeRecordModel { WorkOrderNo = workOrder, Batch = 1, ProcessType = 3, ProcessSN = 1, AttributeGroup = "ProcessTime", AttributeID = "Start", AttributeName = "开始", AttributeValue = "1" }
            }, true));

            // Ordering by ID returns rows in insert order. CreateTime is filled on insert and must
            // fall within the last five minutes.
            DataTable curve = MariaDB("select ProcessType,AttributeName,AttributeValue,CreateTime from mixerdatacollection.t_mfg_processdatacollection WHERE WorkOrderNo=@WorkOrderNo and Batch=1 and AttributeID='Temp' order by ID", workOrder);
            Assert.Equal(new[] { "3 温度 95.5", @"4 温度\℃ 101.0" }, curve.AsEnumerable().Select(r => r.Field<int>("ProcessType") + " " + r.Field<string>("AttributeName") + " " + r.Field<string>("AttributeValue")));
            Assert.True(curve.Rows[0].Field<DateTime>("CreateTime") > DateTime.Now.AddMinutes(-5));
            // This query names no schema, so the table is read from the connection's default
            // database.
            DataTable record = MariaDB("select AttributeGroup,AttributeID from t_mfg_processtyperecord where WorkOrderNo=@WorkOrderNo", workOrder);
            Assert.Equal(new object[] { "ProcessTime", "Start" }, record.Rows[0].ItemArray);
        }

        /// <summary>
        /// The endpoint is the one configured under the name PCServiceSoap. The client is built from
        /// its binding and address: under Mono, WCF finds a configured contract by walking every
        /// loaded assembly, and fails on AutoScale.exe's WPF types once another test has loaded it.
        /// </summary>
        [Fact]
        public void MesClientCallsTheServiceAtItsConfiguredEndpoint()
        {
            // Single throws unless exactly one configured client endpoint has this name.
            ChannelEndpointElement endpoint = ((ClientSection)ConfigurationManager.GetSection("system.serviceModel/client")).Endpoints.Cast<ChannelEndpointElement>().Single(e => e.Name == "PCServiceSoap");
            // A local PCService is hosted at the configured address for the duration of the calls.
            // The expected replies show it echoing each call's arguments after "OK:".
            using (MESService.PCService service = new MESService.PCService(endpoint.Address + "/"))
            using (PCServiceSoapClient client = new PCServiceSoapClient(new BasicHttpBinding(), new EndpointAddress(endpoint.Address)))
            {
                Assert.Equal("OK:C01,WO1", client.CreateWorkOrderIssue("C01", "WO1"));
                Assert.Equal("OK:C01,G1,CB1,2026-12-14,WO1,12.5", client.CreateFQCPrint("C01", "G1", "CB1", "2026-12-14", "WO1", 12.5m));
            }
        }
    }
}
