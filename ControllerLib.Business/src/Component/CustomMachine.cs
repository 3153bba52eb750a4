/*
 * Maintains a machine's work orders in memory and in the database, and reports the current order
 * to a monitor over MQTT. UpdateFormulaDetail reads per-material offsets from the database and
 * turns them into absolute weight thresholds on the formulas of an order in listWorkOrders. The
 * order-state, finish-batch, completion and alarm writes each run on a BackgroundWorker. The two
 * order writes then call UpdateWorkOrderSchedule, which rebuilds ScheduleModels from the database;
 * an MQTT message containing "RefreshWorkOrderNo" triggers the same rebuild. ScheduleModels,
 * BucketStockModels, the order models and CurrentWorkOrder are changed or read under
 * MachineAttribute.ListLock, so the one-second publisher in SendThread sees each of them whole.
 */
using Common;
using ControllerDAL;
using ControllerLib.Business.Convert;
using ControllerLib.Business.Enum;
using ControllerLib.Business.Function;
using ControllerLib.Business.Model;
using Opc.Ua.Reference.Client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using static FilesOperation.Log;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// 自定义机型类
    /// </summary>
    public partial class CustomMachine
    {
        #region 委托事件

        /// <summary>
        /// 切换订单事件
        /// </summary>
        /// <param name="CurrentWorkOrder">      </param>
        public delegate void CurrentWorkOrderChangeEventArgs(WorkOrderModel CurrentWorkOrder);

        /// <summary>
        /// 获取订单批次值
        /// </summary>
        /// <param name="WorkOrderNo">  </param>
        /// <param name="Batch">        </param>
        public delegate void WorkOrderBatchEventArgs(string WorkOrderNo, int Batch);

        /// <summary>
        /// 手册窗口显示
        /// </summary>
        /// <param name="OpcuaConfig">  </param>
        public delegate void ManualWinEventArgs(IOpcuaConfig OpcuaConfig);
        #endregion 委托事件

        #region 定制

        /// <summary>
        /// Returns true when the query gives no table or no rows, and false when the matching order
        /// or its scale formulas are missing or an exception is logged. Only thresholds of
        /// materials already present in the in-memory formula details are overwritten; new
        /// materials are not added.
        /// </summary>
        public bool UpdateFormulaDetail(string strWorkOrderNO)
        {
            try
            {
                // The query is scoped to this machine through MachineAttribute.MachineID.
                DataSet dsData = dboWorkOrder.GetUpdateFormulaDetail(strWorkOrderNO, MachineAttribute.MachineID);
                if (dsData != null && dsData.Tables.Count > 0)
                {

                    // The rows are grouped by line, order, batch and current batch. Each group is
                    // applied separately, so a later group can overwrite thresholds written by an
                    // earlier one for the same material.
                    List<FormulaDetailModel> lfdModel = chFormulaDetailModel.ConvertToList(dsData.Tables[0]);

                    var GroupByLineWorkOrderBatch = lfdModel.GroupBy(lw => new { lw.LineNo, lw.WorkOrderNo, lw.Batch, lw.CurrentBatch });
                    foreach (var itemWOrderBatch in GroupByLineWorkOrderBatch)
                    {
                        //获取对应订单及批次下面的信息
                        var WorkOrder = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                        // The order is looked up by the argument, not by the group's own
                        // WorkOrderNo, so every group updates that one order. A missing order ends
                        // the whole call with false, even if earlier groups were already applied.
                        if (WorkOrder == null || WorkOrder.ScaleFormulaModels == null)
                        {
                            return false;
                        }
                        // Rows are grouped by ScaleNo. Each group is then matched to every scale
                        // formula whose ScaleType enum, cast to int, equals that number.
                        var GroupByScaleList = itemWOrderBatch.ToList().GroupBy(ft => new { ft.ScaleNo });
                        foreach (var itemScale in GroupByScaleList)
                        {
                            // The section key includes Interval, so one section with two Interval
                            // values gives two groups. Both match the same SectionFormulaModels
                            // entry, and the later group's values win.
                            var GroupBySectionList = itemScale.ToList().GroupBy(se => new { se.Section, se.Interval });
                            foreach (var itemFormula in WorkOrder.ScaleFormulaModels.Where(sn => (int)sn.ScaleType == itemScale.Key.ScaleNo))
                            {
                                if (itemFormula.SectionFormulaModels != null)
                                {
                                    foreach (var itemSection in GroupBySectionList.OrderBy(se => se.Key.Section))
                                    {

                                        foreach (var itemSectionFormula in itemFormula.SectionFormulaModels.Where(ss => ss.Section == itemSection.Key.Section))
                                        {
                                            if (itemSectionFormula != null && itemSectionFormula.FormulaDetailModels != null)
                                            {
                                                foreach (var itemInnerFormulaDetail in itemSectionFormula.FormulaDetailModels)
                                                {

                                                    // Rows are matched to formula details only by
                                                    // MaterialNo. If several rows in a section share a
                                                    // material, the last one in row order sets the
                                                    // thresholds.
                                                    foreach (var outFormulaDetail in itemSection.ToList())
                                                    {
                                                        if (itemInnerFormulaDetail.MaterialNo == outFormulaDetail.MaterialNo)
                                                        {
                                                            // Each offset is subtracted from the set value and
                                                            // clamped at zero. For example, SetValue 50 with
                                                            // Speed 5 gives 45, while Speed 60 gives 0. Drop,
                                                            // StopValue, OverproofDown and Inch below follow the
                                                            // same rule.
                                                            itemInnerFormulaDetail.Speed = (outFormulaDetail.SetValue - outFormulaDetail.Speed) > 0 ? outFormulaDetail.SetValue - outFormulaDetail.Speed : 0;
                                                            itemInnerFormulaDetail.Drop = (outFormulaDetail.SetValue - outFormulaDetail.Drop) > 0 ? outFormulaDetail.SetValue - outFormulaDetail.Drop : 0;
                                                            itemInnerFormulaDetail.StopValue = (outFormulaDetail.SetValue - outFormulaDetail.StopValue) > 0 ? outFormulaDetail.SetValue - outFormulaDetail.StopValue : 0;
                                                            // The upper tolerance is added, not subtracted, and
                                                            // is not clamped. SetValue 50 with OverproofUp 2
                                                            // gives 52.
                                                            itemInnerFormulaDetail.OverproofUp = outFormulaDetail.SetValue + outFormulaDetail.OverproofUp;
                                                            itemInnerFormulaDetail.OverproofDown = (outFormulaDetail.SetValue - outFormulaDetail.OverproofDown) > 0 ? outFormulaDetail.SetValue - outFormulaDetail.OverproofDown : 0;
                                                            itemInnerFormulaDetail.Inch = (outFormulaDetail.SetValue - outFormulaDetail.Inch) > 0 ? outFormulaDetail.SetValue - outFormulaDetail.Inch : 0;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }

                            }

                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
                return false;
            }
        }
        #endregion

        #region 工作订单操作
        /// <summary>
        /// 更新订单完成状态
        /// </summary>
        /// <param name="WorkOrderNo">  </param>
        protected void OnUpdateWorkOrderState(string WorkOrderNo, int OrderState)
        {
            try
            {
                // DoWork runs the database write on a thread-pool thread, so the caller returns at
                // once. Failures in the write are logged as SQLError and do not reach the caller.
                using (BackgroundWorker bwBackWorker = new BackgroundWorker())
                {
                    bwBackWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            dboWorkOrder.UpdateWorkOrderState(WorkOrderNo, OrderState);
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, LogType.SQLError);
                        }
                    };
                    // RunWorkerCompleted fires whether or not the write succeeded, because DoWork
                    // catches its own exceptions. The schedule is therefore reloaded after every
                    // attempt.
                    bwBackWorker.RunWorkerCompleted += (send, args) =>
                    {
                        UpdateWorkOrderSchedule();
                        bwBackWorker.Dispose();
                    };
                    bwBackWorker.RunWorkerAsync(); //执行DoWork里面的内容
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
            }
        }

        /// <summary>
        /// 添加订单完成
        /// </summary>
        /// <param name="workOrderCompletionModel">  </param>
        protected void AddWorkOrderCompletion(ControllerModel.WorkOrderCompletionModel workOrderCompletionModel)
        {
            try
            {
                // The completion record is written off the calling thread. Unlike the two order
                // writes, it is not followed by a schedule reload.
                using (BackgroundWorker bwBackWorker = new BackgroundWorker())
                {
                    bwBackWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            dboWeighingRecord.AddWorkOrderCompletion(workOrderCompletionModel);
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, LogType.SQLError);
                        }
                    };
                    bwBackWorker.RunWorkerCompleted += (send, args) =>
                    {
                        bwBackWorker.Dispose();
                    };
                    bwBackWorker.RunWorkerAsync(); //执行DoWork里面的内容
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
            }
        }

        /// <summary>
        /// 更新订单完成批次
        /// </summary>
        /// <param name="WorkOrderNo">  </param>
        /// <param name="Batch">        </param>
        protected void UpdateWorkOrderFinishBatch(string WorkOrderNo, int Batch)
        {
            try
            {
                // The finish batch is stored asynchronously, and ScheduleModels is rebuilt when
                // the worker completes. UpdateWorkOrder performs the same write synchronously,
                // without the reload.
                using (BackgroundWorker bwBackWorker = new BackgroundWorker())
                {
                    bwBackWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            dboWorkOrder.UpdateWorkOrderFinishBatch(WorkOrderNo, Batch);
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, LogType.SQLError);
                        }
                    };
                    bwBackWorker.RunWorkerCompleted += (send, args) =>
                    {
                        UpdateWorkOrderSchedule();
                        bwBackWorker.Dispose();
                    };
                    bwBackWorker.RunWorkerAsync(); //执行DoWork里面的内容
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
            }
        }
        #endregion 工作订单操作

        #region MES相关处理

        /// <summary>
        /// 设备报警
        /// </summary>
        /// <param name="AlarmModel">报警信息</param>
        protected void AddMachineAlarm(ControllerModel.SysAlarmModel AlarmModel)
        {
            try
            {
                // The alarm row is inserted on a worker thread. Any database error is only logged,
                // so callers get no feedback.
                using (BackgroundWorker bwBackWorker = new BackgroundWorker())
                {
                    bwBackWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            dboSysAlarmLog.AddAlarmLog(AlarmModel);
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, LogType.SQLError);
                        }
                    };
                    bwBackWorker.RunWorkerCompleted += (send, args) =>
                    {
                        bwBackWorker.Dispose();
                    };
                    bwBackWorker.RunWorkerAsync(); //执行DoWork里面的内容
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.SQLError);
            }
        }

        #region AppConfig
        /// <summary>
        /// 获取系统配置列表
        /// </summary>
        private void GetAppConfigList()
        {
            try
            {
                // An empty filter is passed to the config query. The resulting rows replace
                // MachineAttribute.AppConfigList as a fresh list on each call.
                DataTable dt = dboAppConfig.GetAppConfig("");
                MachineAttribute.AppConfigList = new List<ControllerModel.AppConfigModel>();
                ControllerModel.AppConfigModel appModel;
                foreach (DataRow dr in dt.Rows)
                {
                    appModel = new ControllerModel.AppConfigModel();
                    // int.Parse throws on a non-numeric id. The exception is caught below, leaving
                    // AppConfigList holding only the rows added before that row.
                    appModel.id = int.Parse(dr["id"].ToString());
                    appModel.GroupCode = dr["GroupCode"].ToString();
                    appModel.ConfigItem = dr["ConfigItem"].ToString();
                    appModel.ConfigTitle = dr["ConfigTitle"].ToString();
                    appModel.ConfigValue = dr["ConfigValue"].ToString();
                    appModel.SerialNumber = dr["SerialNumber"].ToString();
                    appModel.LanguageWordCode = dr["LanguageWordCode"].ToString();

                    MachineAttribute.AppConfigList.Add(appModel);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.SQLError);
            }

        }
        #endregion
        #endregion MES相关处理

        #region PList

        /// <summary>
        /// 工作订单增加事件
        /// </summary>
        private void ListWorkOrders_OnInsert(object sender, NListEventArgs<WorkOrderModel> e)
        {
        }

        /// <summary>
        /// 工作订单全部删除事件
        /// </summary>
        private void ListWorkOrders_OnDeleteALL(object sender, EventArgs e)
        {
            try
            {
                // Restart(true) runs only when no orders remain. In every case, RefreshWorkOrder
                // subscribers then receive null, which clears the shown order.
                if (listWorkOrders.Count == 0)
                {
                    Restart(true);
                }

                UpdateRealTimeWorkOrder(null);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.FunctionError);
            }
        }

        #endregion PList

        #region 排料

        /// <summary>
        /// 进入密炼
        /// </summary>
        public virtual void MixerStart()
        {
        }

        /// <summary>
        /// 炼胶机（密炼机）复位-人工
        /// </summary>
        public virtual void MixerReset()
        {
        }

        /// <summary>
        /// The base implementation does nothing; machine-specific subclasses supply the discharge
        /// steps.
        /// </summary>
        protected virtual void ProcessHostDischarge()
        {
            try
            {
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
            }
        }

        /// <summary>
        /// 主机准备排料判断
        /// </summary>
        /// <returns>System.Boolean</returns>
        protected virtual bool HostReadyDischargeJudge(bool SectionDischargeRemoteCall, bool RemoteCall)
        {
            try
            {
                // The base judge always allows discharge and ignores both flags; overrides supply
                // the real checks.
                return true;
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
                return false;
            }
        }

        /// <summary>
        /// 密炼机叫主机
        /// </summary>
        protected virtual void OnMixerCallHost()
        {
            try
            {
                // The discharge call is acted on only when the system is in remote mode. In local
                // mode the log lines are built but nothing else happens.
                if (this.SystemState.Remote)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("密炼机叫主磅信号，主磅远端");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MsgSend, "Process");

                    // Only the first configured line, MachineAttribute.Lines[0], is checked.
                    // DischargeRun is called only when ButtonDischargeJudge reports that a section
                    // can discharge.
                    bool Result = ButtonDischargeJudge(MachineAttribute.Lines[0], true,true);
                    if (Result)
                    {
                        
                        arrLog = new ArrayList();
                        arrLog.Add("可以排料,执行排料");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MsgSend, "Process");
                        DischargeRun();
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("没有段可以排料");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MsgSend, "Process");
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("密炼机叫主磅信号，主磅本地端");
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
            }
        }

        #endregion 排料

        #region 工作订单操作

        /// <summary>
        /// 获取前工作订单
        /// </summary>
        public void GetCurrentWorkOrder(out string WorkOrderNo, out int CurrentBatch)
        {
            try
            {
                // The first order marked InProduction is taken as current. With none, or on an
                // exception, the caller gets an empty order number and batch 0. Both out values
                // are assigned on every path.
                var work = listWorkOrders.Where(wps => wps.WorkOrderProductionEnum == WorkOrderProductionEnum.InProduction).FirstOrDefault();
                if (work != null)
                {
                    WorkOrderNo = work.WorkOrderNo;
                    CurrentBatch = work.CurrentBatch;
                }
                else
                {
                    WorkOrderNo = "";
                    CurrentBatch = 0;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
                WorkOrderNo = ""; CurrentBatch = 0;
            }
        }

        /// <summary>
        /// 更新作业批量
        /// </summary>
        /// <returns>批量值</returns>
        public virtual int UpdateWorkOrderBatch(bool WorkOrderEnd, int EndBatch = 0)
        {
            try
            {
                // Nothing is written and 0 is returned when no order is in production. Callers
                // cannot tell that case from an order whose current batch is 0.
                var work = listWorkOrders.Where(wps => wps.WorkOrderProductionEnum == WorkOrderProductionEnum.InProduction).FirstOrDefault();
                if (work != null)
                {


                    // Worked out before the worker starts, so the caller gets the final value.
                    int UpdateBatch = work.CurrentBatch;
                    //更新作作业完成数量
                    if (WorkOrderEnd && EndBatch > work.CurrentBatch)
                    {
                        // The result is CurrentBatch unless the order is ending and a larger
                        // EndBatch is given. With CurrentBatch 7: WorkOrderEnd with EndBatch 10
                        // gives 10, EndBatch 5 gives 7, and no end gives 7.
                        UpdateBatch = EndBatch;
                    }


                    using (BackgroundWorker bwBackWorker = new BackgroundWorker())
                    {
                        bwBackWorker.DoWork += (send, args) =>
                        {
                            try
                            {
                                // The order models are shared with the other threads, so they
                                // change under ListLock, which the publisher also takes.
                                lock (MachineAttribute.ListLock)
                                {
                                    // The planned batch count changes only when the order ends; the
                                    // finished count follows every call. Each scale formula is
                                    // synchronised to the same values.
                                    work.TargetBatch = UpdateBatch;
                                    // Scale formulas are optional on an order, so the null checks
                                    // keep an order without them from throwing inside the worker.
                                    if (work.ScaleFormulaModels != null)
                                    {
                                        work.ScaleFormulaModels.ForEach(fb => fb.TargetBatch = UpdateBatch);
                                    }
                                    if (WorkOrderEnd)
                                    {
                                        work.Batch = UpdateBatch;
                                        if (work.ScaleFormulaModels != null)
                                        {
                                            work.ScaleFormulaModels.ForEach(fb => fb.Batch = UpdateBatch);
                                        }

                                        // CurrentWorkOrder is kept in step with the list entry, so
                                        // the next MQTT snapshot reports the ended batch count.
                                        if (CurrentWorkOrder.WorkOrderNo == work.WorkOrderNo)
                                        {
                                            CurrentWorkOrder.Batch = UpdateBatch;
                                        }
                                    }
                                }

                            }
                            catch (Exception e)
                            {
                                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
                            }
                        };
                        bwBackWorker.RunWorkerCompleted += (send, args) =>
                        {
                            bwBackWorker.Dispose();
                        };
                        bwBackWorker.RunWorkerAsync(); //执行DoWork里面的内容
                    }

                    // The value is returned before the worker has applied it. A caller reading the
                    // models right away may still see the old counts.
                    return UpdateBatch;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
                return 0;
            }
        }

        /// <summary>
        /// 更新订单批次
        /// </summary>
        /// <param name="WorkOrder">  </param>
        /// <param name="Batch">      </param>
        public void UpdateWorkOrder(string WorkOrder, int Batch)
        {
            try
            {
                // The finish batch is written on the caller's thread. Failures are logged and
                // swallowed, and ScheduleModels is not reloaded.
                dboWorkOrder.UpdateWorkOrderFinishBatch(WorkOrder, Batch);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.SQLError);
            }
        }

        /// <summary>
        /// 获取工作订单
        /// </summary>
        public void UpdateWorkOrderSchedule()
        {
            try
            {
                // The query runs outside the lock, so the lock is held only while the list is
                // rebuilt.
                DataTable dt = dboWorkOrder.GetWorkOrderList(2);
                lock (MachineAttribute.ListLock)
                {
                    // The list is emptied and refilled under ListLock. Readers that take the same
                    // lock never see it half built; an exception while filling leaves only the
                    // rows added so far.
                    ScheduleModels.Clear();
                    if (dt.Rows.Count > 0)
                    {
                        // Serial numbers restart at 1 on every reload and follow the query's row
                        // order.
                        int iSerialNo = 1;
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Batch is read from TargetBatchNum and TargetBatch from BatchNum.
                            // Null numeric columns become 0. Weights are parsed as double, then
                            // cast to decimal.
                            WorkOrderModel workModel = new WorkOrderModel
                            {
                                SerialNo = iSerialNo.ToString(),
                                WorkOrderNo = dr["WorkOrderNo"].ToString(),
                                FormulaNo = dr["ProductNo"].ToString(),
                                Batch = dr["TargetBatchNum"] != DBNull.Value ? System.Convert.ToInt32(dr["TargetBatchNum"].ToString()) : 0,
                                TargetBatch = dr["BatchNum"] != DBNull.Value ? System.Convert.ToInt32(dr["BatchNum"].ToString()) : 0,
                                OrderState = dr["OrderState"] != DBNull.Value ? System.Convert.ToInt32(dr["OrderState"].ToString()) : 0,
                                OrderWeight = dr["OrderWeight"] != DBNull.Value ? (decimal)double.Parse(dr["OrderWeight"].ToString()) : 0,
                                FinishWeight = dr["FinishWeight"] != DBNull.Value ? (decimal)double.Parse(dr["FinishWeight"].ToString()) : 0,
                                LineNo = dr["LineID"].ToString()
                            };

                            ScheduleModels.Add(workModel);
                            iSerialNo++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.SQLError);
            }
        }

        /// <summary>
        /// 更新料桶列表
        /// </summary>
        public void UpdateBucketStockList()
        {
            try
            {
                DataTable dt = dboBucketStock.GetBucketStock();
                lock (MachineAttribute.ListLock)
                {
                    // The bucket list is rebuilt under ListLock in the same way as the schedule.
                    BucketStockModels.Clear();
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // A DataRow indexer returns DBNull rather than null for missing
                            // values, and DBNull.ToString() is empty, so null text columns become
                            // "". Qty2 is parsed and reformatted, so a value such as "12.50" is
                            // stored as "12.5", and a null becomes "0".
                            BucketStockModel bucketStockModel = new BucketStockModel
                            {
                                AreaNo = dr["AreaNo"] != null ? dr["AreaNo"].ToString() : "",
                                BucketNo = dr["BucketNo"] != null ? dr["BucketNo"].ToString() : "",
                                MaterialNo = dr["MaterialNo"] != null ? dr["MaterialNo"].ToString() : "",
                                MaterialName = dr["PartName"] != null ? dr["PartName"].ToString() : "",
                                MaterialStock = double.Parse(dr["Qty2"] != DBNull.Value ? dr["Qty2"].ToString() : "0").ToString(),
                            };

                            BucketStockModels.Add(bucketStockModel);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.SQLError);
            }
        }

        /// <summary>
        /// 存在可插单订单
        /// </summary>
        /// <returns></returns>
        public bool CanJumpOrderQueue()
        {
            try
            {
                // Any database error is reported as false, which callers cannot tell apart from
                // having no order to jump the queue.
                return dboWorkOrder.CanJumpOrderQueue();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.SQLError);
                return false;
            }
        }

        /// <summary>
        /// 获取需插单的订单
        /// </summary>
        /// <returns></returns>
        public string GetJumpWorkOrderNo()
        {
            try
            {
                // On failure an empty order number is returned, the same value a caller would test
                // for "none".
                return dboWorkOrder.GetJumpWorkOrderNo();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.SQLError);
                return "";
            }
        }

        /// <summary>
        /// 更新订单插单状态
        /// </summary>
        /// <param name="WorkOrderNo">      </param>
        /// <param name="jWorkOrderNo">     </param>
        public void UpdateJumpState(string WorkOrderNo, string jWorkOrderNo)
        {
            try
            {
                dboWorkOrder.UpdateJumpState(WorkOrderNo, jWorkOrderNo);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.SQLError);
            }
        }

        /// <summary>
        /// 更新订单界面
        /// </summary>
        /// <param name="WorkOrder">  </param>
        private void UpdateRealTimeWorkOrder(WorkOrderModel WorkOrder)
        {
            try
            {
                // Subscribers may receive null, as ListWorkOrders_OnDeleteALL passes, so handlers
                // must accept it. Exceptions thrown by handlers are logged, not passed back.
                RefreshWorkOrder?.Invoke(WorkOrder);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
            }
        }

        #endregion 工作订单操作

        # region 窗口显示

        /// <summary>
        /// 手册窗口显示
        /// </summary>
        public void OnManualShow()
        {
            // There is no try/catch here, so an exception from a ManualWinShow handler reaches the
            // caller.
            ManualWinShow?.Invoke(OpcuaConfig);
        }

        #endregion 窗口显示

        #region 网络通讯

        private void TestDBConn()
        {
            try
            {
                if (systemConfig.ContainsKey("RemoteDBIP"))
                {
                    string[] sIP = systemConfig["RemoteDBIP"].Split(':');
                    var dbIP = string.IsNullOrEmpty(sIP[0]) ? "127.0.0.1" : sIP[0];
                    var dbPort = sIP.Length < 2 || string.IsNullOrEmpty(sIP[1]) ? "80" : sIP[1];
                    // The alarm is on while the server does not answer.
                    bool DatabaseConnectionAlarm = !CommonFunction.GetIPLinkState(dbIP);
                    // The alarm group is written only when the link state changes, not on every
                    // poll. The new state is stored after the write is issued, so the next
                    // unchanged poll does nothing.
                    if (SystemState.RemoteDatabaseConnection != DatabaseConnectionAlarm)
                    {
                        // Every item in ZJGroupAlarm gets the same value: true while the server
                        // does not answer.
                        ZJGroupAlarm.Items.ForEach(v => v.Value = DatabaseConnectionAlarm);
                        ZJGroupAlarm.AsyncWrite(ZJGroupAlarm.Items.ToArray(), 0);
                        SystemState.RemoteDatabaseConnection = DatabaseConnectionAlarm;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 启动线程
        /// </summary>
        private void SendThread()
        {
            try
            {
                // When no MQTT client exists, no publishing thread is started at all.
                if (MqttClient == null) return;

                // The loop never exits, so the task runs for the life of the process. Each failure
                // is logged and retried after one second.
                Task tSingleBeat = new Task(() =>
                {
                    while (true)
                    {
                        try
                        {
                            SendCurrentWorkOrder();
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                });
                tSingleBeat.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
            }
        }

        /// <summary>
        /// 发送当前订单
        /// </summary>
        private void SendCurrentWorkOrder()
        {
            try
            {
                if (MqttClient == null) return;
                // With MachineID 1 the topic is "monitor/json/M/1/CurrentProduction".
                string topic = string.Format("monitor/json/M/{0}/CurrentProduction", MachineAttribute.MachineID);
                string msg;
                // The snapshot and the JSON are built under ListLock, so the order fields cannot
                // change mid-copy while UpdateWorkOrderBatch's worker writes them. Publishing
                // happens after the lock is released.
                lock (MachineAttribute.ListLock)
                {
                    MonitorJsonFormat.WorkOrderModel workOrderModel = new MonitorJsonFormat.WorkOrderModel
                    {
                        WorkOrderNo = CurrentWorkOrder.WorkOrderNo,
                        FormulaNo = CurrentWorkOrder.FormulaNo,
                        FormulaName = CurrentWorkOrder.FormulaName,
                        Batch = CurrentWorkOrder.Batch,
                        CurrentBatch = CurrentWorkOrder.CurrentBatch,
                        ShiftNo = "A班",
                    };

                    msg = Newtonsoft.Json.JsonConvert.SerializeObject(workOrderModel);
                }
                // AtMostOnce delivery can drop a message. The next one-second cycle sends the
                // state again.
                MqttClient.Publish(topic, msg, MQTTnet.Protocol.MqttQualityOfServiceLevel.AtMostOnce);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.FunctionError);
            }
        }

        /// <summary>
        /// 连接成功
        /// </summary>
        private void MqttClient_Connected()
        {
            try
            {
                Log.GetIns().WriteReadmeLog(new List<string>() { "MQTT连接成功" }, LogType.FunctionError);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.FunctionError);
            }
        }

        /// <summary>
        /// 连接失败
        /// </summary>
        private void MqttClient_Disconnected()
        {
            try
            {
                Log.GetIns().WriteReadmeLog(new List<string>() { "MQTT连接失败" }, LogType.FunctionError);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.FunctionError);
            }
        }

        /// <summary>
        /// 订阅消息
        /// </summary>
        /// <param name="SubMsg"></param>
        private void MqttClient_MessageReceived(string SubMsg)
        {
            try
            {
                // A plain substring test on the whole payload is used. Any message that contains
                // the text anywhere reloads the schedule.
                if (SubMsg.Contains("RefreshWorkOrderNo"))
                {
                    UpdateWorkOrderSchedule();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.FunctionError);
            }
        }

        #endregion 网络通讯
    }
}
