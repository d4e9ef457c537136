/*
 * Passes broker enquiry and booking records to the usp_BrokerEnquiry and usp_BrokerBooking stored
 * procedures through WalkInService's DataAccess, and returns whatever DataSet the procedure
 * yields. Each call builds its own DataAccess and gives GetDataSet the parameters as flat groups
 * of name, SQL type, value and direction. Every value is sent as VarChar, and the flag string
 * picks the action the procedure takes.
 */
using System.Data;
using System.Data.Common;
using VALRIDORPartnerConnect.Model.Empanel;
using WalkInService;

namespace VALRIDORPartnerConnect.DAL.Empanel
{
    public class BrokerSFDCDataDAL
    {
        // Flag "A" deletes the rows of the EmplID and EmplContID pair, flag "B" inserts one row.
        public DataSet BrokerEnquiryData(mBrokerEnquiry obj, string flag)
        {
            // cmd starts as null and is passed by ref, so GetDataSet can hand back the command it
            // built; nothing here reads it afterwards.
            DbCommand cmd = null;
            DataAccess db = new DataAccess();
            return db.GetDataSet("usp_BrokerEnquiry", ref cmd,
                "@EmplContID", SqlDbType.VarChar, obj.EmplContID, ParameterDirection.Input,
                "@EmplID", SqlDbType.VarChar, obj.EmplID, ParameterDirection.Input,
                "@SFDC_Id", SqlDbType.VarChar, obj.SFDC_Id, ParameterDirection.Input,
                "@SFDC_Name", SqlDbType.VarChar, obj.SFDC_Name, ParameterDirection.Input,
                "@SFDC_MobileNumberC", SqlDbType.VarChar, obj.SFDC_MobileNumberC, ParameterDirection.Input,
                "@SFDC_PropStrengthBrokerContactC", SqlDbType.VarChar, obj.SFDC_PropStrengthBrokerContactC, ParameterDirection.Input,
                "@SFDC_OldCommentsC", SqlDbType.VarChar, obj.SFDC_OldCommentsC, ParameterDirection.Input,
                "@flag", SqlDbType.VarChar, flag, ParameterDirection.Input);
        }

        /// <summary>
        /// Same call shape as BrokerEnquiryData, but only the two id fields, the two SFDC fields
        /// and the flag are sent; what each flag value does is up to usp_BrokerBooking.
        /// </summary>
        public DataSet BrokerBookingData(mBrokerBooking obj, string flag)
        {
            DbCommand cmd = null;
            DataAccess db = new DataAccess();
            return db.GetDataSet("usp_BrokerBooking", ref cmd,
                "@EmplContID", SqlDbType.VarChar, obj.EmplContID, ParameterDirection.Input,
                "@EmplID", SqlDbType.VarChar, obj.EmplID, ParameterDirection.Input,
                "@SFDC_Id", SqlDbType.VarChar, obj.SFDC_Id, ParameterDirection.Input,
                "@SFDC_Name", SqlDbType.VarChar, obj.SFDC_Name, ParameterDirection.Input,
                "@flag", SqlDbType.VarChar, flag, ParameterDirection.Input);
        }
    }
}
