using System;
using System.Collections;
using System.Data;

namespace BLL.oDoct
{
    /// <summary>
    /// 模板维护
    /// </summary>
    public class oDoct_Templet_Admin
    {
        /// <summary>
        /// 诊疗项目（Clinic_Item）：ClinicNo, ClinicClass, ClassName, ClinicCode, ClinicName, Specification, Unit；条件之间为 and
        /// </summary>
        public static DataSet GetData_ItemCodeAndClass(ArrayList where)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(DAL.CBase.myDataTable("select ClinicNo,ClinicClass,(select ClassName from G_B_Clinic_Class c where c.ClassCode=Clinic_Item.ClinicClass and c.HospitalID=Clinic_Item.HospitalID) as ClassName,"
                + "ClinicCode,ClinicName,isnull(Specification,'') as Specification,isnull(Unit,'') as Unit from Clinic_Item" + DAL.DataOper.Where(where) + "order by ClinicClass,ClinicCode"));
            return ds;
        }
    }
}
