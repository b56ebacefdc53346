/*
 * Hands out the next number of a per-hospital counter. In one transaction the batch adds one to
 * the row for this HospitalID and IDName, inserts it at 1 when no row was updated, then reads the
 * stored value back.
 */
using System;
using System.Data;
using DAL;

namespace AdminBLL.REGIST
{
    /// <summary>
    /// 转诊登记
    /// </summary>
    public class Regist_ReferralRegistration
    {
        /// <summary>
        /// 取本院编号序列 idName（VisitNo、oBillID…，表 Regist_TempID）的下一个号并记下；序列不存在时从 1 开始
        /// </summary>
        public static string GetTempID(string idName, string HospitalID)
        {
            string where = " where HospitalID=" + DataOper.SqlValue(HospitalID) + " and IDName=" + DataOper.SqlValue(idName);
            string sql = "begin tran update Regist_TempID set IDValue=IDValue+1" + where
                + " if @@ROWCOUNT=0 insert into Regist_TempID (HospitalID,IDName,IDValue) values (" + DataOper.SqlValue(HospitalID) + "," + DataOper.SqlValue(idName) + ",1)"
                + " select IDValue from Regist_TempID" + where + " commit tran";
            // The select at the end of the batch supplies the single row read here. For example,
            // the first call for a new name gives 1 and the next call gives 2.
            return CBase.myDataTable(sql).Rows[0]["IDValue"].ToString();
        }
    }
}
