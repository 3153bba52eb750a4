/*
 * Tests CustomMachine, the controller base class, through RecordingMachine, which overrides the
 * machine's hooks to log their names. The tests cover the current work order and its batch
 * counters, discharge only in remote mode, and the reset when the order list empties. They also
 * cover MQTT publishing of the current order, where a refresh message reloads the schedule, and
 * the remote-database alarm. Several effects happen on other threads, so WaitFor polls for up to
 * 30 s before the assertions run. The MQTT test needs a local mosquitto broker and its
 * command-line clients.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ControllerLib.Business.Component;
using ControllerLib.Business.Enum;
using ControllerLib.Business.Model;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The controller with the machine's own hooks recorded, as a machine-specific add-in derives it.
    /// </summary>
    public class RecordingMachine : CustomMachine
    {
        /// <summary>
        /// Names of the overridden hooks, in the order the base class called them.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        /// <summary>
        /// The dictionary is passed to the base class by reference.
        /// TheRemoteDatabaseAlarmFollowsTheLink edits it after construction and expects the machine
        /// to follow.
        /// </summary>
        public RecordingMachine(Dictionary<string, string> systemConfig) : base(systemConfig)
        {
        }

        public override void MixerReset()
        {
            Calls.Add("MixerReset");
        }

        /// <summary>
        /// Always returns true, so the test can see the base class go on to ProcessHostDischarge.
        /// </summary>
        protected override bool HostReadyDischargeJudge(bool SectionDischargeRemoteCall, bool RemoteCall)
        {
            Calls.Add("HostReadyDischargeJudge");
            return true;
        }

        protected override void ProcessHostDischarge()
        {
            Calls.Add("ProcessHostDischarge");
        }

        public void MixerCallsHost()
        {
            // Exposes the protected OnMixerCallHost so a test can simulate the mixer calling the
            // host.
            OnMixerCallHost();
        }

        /// <summary>
        /// The first item of the protected ZJGroupAlarm collection, which the last test reads as
        /// the remote-database link alarm.
        /// </summary>
        public object RemoteDatabaseAlarm => ZJGroupAlarm.Items[0].Value;
    }

    public class ControllerTests
    {
        static WorkOrderModel Order()
        {
            // Batch 10, TargetBatch 2 and CurrentBatch 3 all differ, so the tests can tell which
            // counter an update changed.
            return new WorkOrderModel { WorkOrderNo = "WO1", FormulaNo = "F01", FormulaName = "胶料", Batch = 10, TargetBatch = 2, CurrentBatch = 3, WorkOrderProductionEnum = WorkOrderProductionEnum.InProduction,
                ScaleFormulaModels = new List<ScaleFormulaModel> { new ScaleFormulaModel { ScaleType = ScaleTypeEnum.HostScale, Batch = 10, TargetBatch = 2 } } };
        }

        /// <summary>
        /// Up to 30 s: a schedule reload can wait out SqlClient's 15 s connect timeout first.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Returns on success or after the timeout without failing; the assertion that follows
            // reports a timeout.
            while (!condition() && watch.ElapsedMilliseconds < 30000)
            {
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void CurrentOrderAndBatchCounters()
        {
            RecordingMachine machine = new RecordingMachine(new Dictionary<string, string>());
            WorkOrderModel order = Order();
            // A waiting order sits ahead of the current one, yet GetCurrentWorkOrder must still
            // report CurrentWorkOrder, WO1 at batch 3.
            machine.listWorkOrders.Add(new WorkOrderModel { WorkOrderNo = "WO0", WorkOrderProductionEnum = WorkOrderProductionEnum.WaitProduction });
            machine.listWorkOrders.Add(order);
            machine.CurrentWorkOrder = order;

            machine.GetCurrentWorkOrder(out string workOrderNo, out int currentBatch);
            Assert.Equal(("WO1", 3), (workOrderNo, currentBatch));

            // With false, the call returns the current batch, 3, and sets the target of the order
            // and of its formula to 3 while both totals stay 10. The formula is updated
            // asynchronously, hence WaitFor.
            Assert.Equal(3, machine.UpdateWorkOrderBatch(false));
            WaitFor(() => order.ScaleFormulaModels[0].TargetBatch == 3);
            Assert.Equal((10, 3, 10, 3), (order.Batch, order.TargetBatch, order.ScaleFormulaModels[0].Batch, order.ScaleFormulaModels[0].TargetBatch));

            // With true and 8, the totals change as well: Batch and TargetBatch of both the order
            // and its formula end at 8.
            Assert.Equal(8, machine.UpdateWorkOrderBatch(true, 8));
            WaitFor(() => order.ScaleFormulaModels[0].Batch == 8);
            Assert.Equal((8, 8, 8, 8), (order.Batch, order.TargetBatch, order.ScaleFormulaModels[0].Batch, order.ScaleFormulaModels[0].TargetBatch));
        }

        [Fact]
        public void TheMixerCallDischargesOnlyInRemoteMode()
        {
            RecordingMachine machine = new RecordingMachine(new Dictionary<string, string>());
            // In local mode the mixer's call reaches neither hook.
            machine.SystemState.Remote = false;
            machine.MixerCallsHost();
            Assert.Empty(machine.Calls);

            // In remote mode the judge runs first and, since it returns true, the discharge
            // follows.
            machine.SystemState.Remote = true;
            machine.MixerCallsHost();
            Assert.Equal(new[] { "HostReadyDischargeJudge", "ProcessHostDischarge" }, machine.Calls);
        }

        [Fact]
        public void EmptyingTheOrderListRestartsTheMachine()
        {
            RecordingMachine machine = new RecordingMachine(new Dictionary<string, string>());
            // The list starts with one order, so Last() being null proves RefreshWorkOrder was
            // raised with null.
            List<WorkOrderModel> refreshed = new List<WorkOrderModel> { Order() };
            machine.RefreshWorkOrder += o => refreshed.Add(o);
            machine.listWorkOrders.Add(Order());
            machine.CurrentWorkOrder = machine.listWorkOrders[0];

            // Clearing the list alone leaves a CurrentWorkOrder with no number, calls MixerReset
            // once and raises RefreshWorkOrder with null.
            machine.listWorkOrders.Clear();

            Assert.Null(machine.CurrentWorkOrder.WorkOrderNo);
            Assert.Equal(new[] { "MixerReset" }, machine.Calls);
            Assert.Null(refreshed.Last());
        }

        static Process Mosquitto(string tool, string arguments)
        {
            // Both tools get the local broker's host and port. Standard output is redirected so
            // the subscriber's messages can be read.
            return Process.Start(new ProcessStartInfo(tool, "-h 127.0.0.1 -p 1883 " + arguments) { UseShellExecute = false, RedirectStandardOutput = true });
        }

        [Fact]
        public void TheCurrentOrderIsPublishedAndARefreshMessageReloadsTheSchedule()
        {
            // Waits for 3 messages on CurrentProduction and gives up after 15 s. The sleep gives
            // it time to subscribe before the machine publishes.
            Process subscriber = Mosquitto("mosquitto_sub", "-t monitor/json/M/1/CurrentProduction -C 3 -W 15");
            Thread.Sleep(500);
            // The MqttServer entry makes the machine connect and publish; its first message
            // carries the empty order.
            RecordingMachine machine = new RecordingMachine(new Dictionary<string, string> { { "MqttServer", "127.0.0.1:1883" } });

            Assert.Equal("{\"WorkOrderNo\":null,\"FormulaNo\":null,\"FormulaName\":null,\"Batch\":0,\"CurrentBatch\":0,\"ShiftNo\":\"A班\"}", subscriber.StandardOutput.ReadLine());
            machine.CurrentWorkOrder = Order();
            // ReadToEnd returns once the subscriber exits after its third message or its timeout.
            // Only the last line is checked, and it must be WO1.
            string published = subscriber.StandardOutput.ReadToEnd();
            subscriber.WaitForExit();
            Assert.Equal("{\"WorkOrderNo\":\"WO1\",\"FormulaNo\":\"F01\",\"FormulaName\":\"胶料\",\"Batch\":10,\"CurrentBatch\":3,\"ShiftNo\":\"A班\"}", published.Trim().Split('\n').Last());

            // The schedule is read from SQL Server, which is not here: the refresh shows as that
            // query's logged failure.
            string errorLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Error", DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            // Counts occurrences of the method name in today's error log, where each failed
            // schedule reload is expected to leave one.
            Func<int> refreshes = () => File.Exists(errorLog) ? File.ReadAllText(errorLog).Split(new[] { "CustomMachine.UpdateWorkOrderSchedule" }, StringSplitOptions.None).Length - 1 : 0;
            int before = refreshes();
            // Publishing RefreshWorkOrderNo on the Refresh topic should cause exactly one reload,
            // seen as one more logged failure.
            Mosquitto("mosquitto_pub", "-t monitor/json/M/1/Refresh -m RefreshWorkOrderNo").WaitForExit();
            WaitFor(() => refreshes() > before);
            Assert.Equal(before + 1, refreshes());
        }

        [Fact]
        public void TheRemoteDatabaseAlarmFollowsTheLink()
        {
            // A remote database that cannot be reached is expected to turn the alarm item true.
            Dictionary<string, string> config = new Dictionary<string, string> { { "RemoteDBIP", "203.0.113.1:1433" } };
            RecordingMachine machine = new RecordingMachine(config);
            WaitFor(() => true.Equals(machine.RemoteDatabaseAlarm));
            Assert.Equal(true, machine.RemoteDatabaseAlarm);

            // Edits the same dictionary the machine holds; once it points at the local server, the
            // alarm must clear while the machine runs.
            config["RemoteDBIP"] = "127.0.0.1:1433";
            WaitFor(() => false.Equals(machine.RemoteDatabaseAlarm));
            Assert.Equal(false, machine.RemoteDatabaseAlarm);
        }
    }
}
