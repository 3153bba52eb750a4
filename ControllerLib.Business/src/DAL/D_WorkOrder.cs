/*
 * Data access for work orders and weighing records on SQL Server through dbHelper.DB, with every
 * value passed as a SqlParameter. The list and jump queries are limited to
 * MachineAttribute.MachineID, while the update statements match only on the order number. A
 * pending jump is an order with IsJump=1 and a state below 2.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using ControllerLib.Business.Component;

namespace ControllerDAL
{
    /// <summary>
    /// 工单：排程列表、配方偏移、状态、完成批数、插单(SQL Server，本机 MachineID)
    /// </summary>
    public class D_WorkOrder
    {
        #region 私有字段+构造方法

        private dbHelper.DB _db;

        public D_WorkOrder()
        {
            _db = new dbHelper.DB();
        }

        #endregion

        /// <summary>
        /// 本机状态不大于 OrderState 的工单，按排程顺序
        /// </summary>
        public DataTable GetWorkOrderList(int OrderState)
        {
            StringBuilder strSql = new StringBuilder();
            // BatchNum is FinishBatchNum, with null read as 0.
            strSql.AppendLine(" select w.WorkOrderNo, f.FormulaCode as ProductNo, w.TargetBatchNum, isnull(w.FinishBatchNum,0) as BatchNum, w.OrderState, ");
            strSql.AppendLine("        isnull(w.OrderWeight,0) as OrderWeight, ");
            // FinishWeight sums only valid weighing records of the order, and is 0 when there are
            // none.
            strSql.AppendLine("        isnull((select sum(r.WeighingValue) from t_MFG_WeighingRecord r where r.WorkOrderNo=w.WorkOrderNo and r.IsValid=1),0) as FinishWeight, w.LineID ");
            // The left join keeps orders whose formula is missing; their ProductNo is null.
            strSql.AppendLine(" from t_MFG_WorkOrder w left join t_MFG_Formula f on f.GUID=w.FormulaGUID ");
            strSql.AppendLine(" where w.MachineID=@MachineID and w.OrderState<=@OrderState ");
            // E.g. with OrderState 1 every order of state 1 or lower is returned, higher states
            // first, then by FormDate.
            strSql.AppendLine(" order by w.OrderState desc, w.FormDate ");
            return _db.ExecuteDataTable(strSql.ToString(), new SqlParameter("@MachineID", MachineAttribute.MachineID), new SqlParameter("@OrderState", OrderState));
        }

        /// <summary>
        /// 工单配方各物料的设定值与偏移(速度、落差、停止、超差上下限、点动)
        /// </summary>
        public DataSet GetUpdateFormulaDetail(string WorkOrderNo, int MachineID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select w.LineID as [LineNo], w.WorkOrderNo, w.TargetBatchNum as Batch, isnull(w.FinishBatchNum,0) as CurrentBatch, ");
            strSql.AppendLine("        d.ScaleNo, d.Section, d.Interval, d.MaterialNo, d.SetValue, d.Speed, d.[Drop], d.StopValue, d.OverproofUp, d.OverproofDown, d.Inch ");
            // The inner join yields one row per formula detail with the order columns repeated; an
            // order with no details gives an empty result.
            strSql.AppendLine(" from t_MFG_WorkOrder w join t_MFG_FormulaDetail d on d.FormulaGUID=w.FormulaGUID ");
            // Filters on the MachineID argument, not on MachineAttribute.MachineID.
            strSql.AppendLine(" where w.WorkOrderNo=@WorkOrderNo and w.MachineID=@MachineID ");
            strSql.AppendLine(" order by d.ScaleNo, d.Section, d.Interval ");
            return _db.Query(strSql.ToString(), new SqlParameter("@WorkOrderNo", WorkOrderNo), new SqlParameter("@MachineID", MachineID));
        }

        public void UpdateWorkOrderState(string WorkOrderNo, int OrderState)
        {
            _db.ExecuteNonQuery("update t_MFG_WorkOrder set OrderState=@OrderState where WorkOrderNo=@WorkOrderNo", new SqlParameter("@OrderState", OrderState), new SqlParameter("@WorkOrderNo", WorkOrderNo));
        }

        public void UpdateWorkOrderFinishBatch(string WorkOrderNo, int Batch)
        {
            // Stores Batch as the new total; it does not add to the stored count.
            _db.ExecuteNonQuery("update t_MFG_WorkOrder set FinishBatchNum=@Batch where WorkOrderNo=@WorkOrderNo", new SqlParameter("@Batch", Batch), new SqlParameter("@WorkOrderNo", WorkOrderNo));
        }

        /// <summary>
        /// 本机有待插入的工单
        /// </summary>
        public bool CanJumpOrderQueue()
        {
            return Convert.ToInt32(_db.ExecuteScalar("select count(1) from t_MFG_WorkOrder where MachineID=@MachineID and IsJump=1 and OrderState<2", new SqlParameter("@MachineID", MachineAttribute.MachineID))) > 0;
        }

        /// <summary>
        /// 最早申请插单的工单号，没有时为空
        /// </summary>
        public string GetJumpWorkOrderNo()
        {
            // Earliest JumpTime first, so requests are served in the order they were made.
            object value = _db.ExecuteScalar("select top 1 WorkOrderNo from t_MFG_WorkOrder where MachineID=@MachineID and IsJump=1 and OrderState<2 order by JumpTime", new SqlParameter("@MachineID", MachineAttribute.MachineID));
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// 插单完成：jWorkOrderNo 插在 WorkOrderNo 之前生产
        /// </summary>
        public void UpdateJumpState(string WorkOrderNo, string jWorkOrderNo)
        {
            // The row updated is jWorkOrderNo's, with WorkOrderNo stored as its JumpWorkOrderNo;
            // clearing IsJump takes it out of both jump queries.
            _db.ExecuteNonQuery("update t_MFG_WorkOrder set IsJump=0, JumpWorkOrderNo=@WorkOrderNo where WorkOrderNo=@JumpWorkOrderNo", new SqlParameter("@WorkOrderNo", WorkOrderNo), new SqlParameter("@JumpWorkOrderNo", jWorkOrderNo));
        }
    }

    /// <summary>
    /// 称量记录：完成的批
    /// </summary>
    public class D_WeighingRecord
    {
        private dbHelper.DB _db;

        public D_WeighingRecord()
        {
            _db = new dbHelper.DB();
        }

        public void AddWorkOrderCompletion(ControllerModel.WorkOrderCompletionModel model)
        {
            // Each call inserts a new row with server time from getdate() and IsValid 1; repeats
            // for the same batch are not checked.
            _db.ExecuteNonQuery("insert into t_MFG_WorkOrderCompletionBarcode(WorkOrderNo,Batch,CreateTime,IsValid) values(@WorkOrderNo,@Batch,getdate(),1)", new SqlParameter("@WorkOrderNo", model.WorkOrderNo), new SqlParameter("@Batch", model.Batch));
        }
    }
}
