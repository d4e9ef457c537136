/*
 * Refreshes stored broker enquiries for each contact ID returned by a stored procedure. Main reads
 * the ID list and obtains one bearer token from the partner API's sign-in endpoint. It then calls
 * UpdateData for each ID. UpdateData loads the contact's details through the empanelment-contact
 * procedure, POSTs the contact's PAN to the enquiry endpoint, and replaces that contact's stored
 * enquiries inside one transaction. Exceptions inside UpdateData are caught there, so the loop
 * goes on to the next contact; the PAN is written to a daily failed-PAN file and added to
 * failedPanNo. Progress and errors go to the console and to a daily log file beside the
 * executable.
 */
using VALRIDORPartnerConnect.CommonUtility;
using VALRIDORPartnerConnect.DAL.Empanel;
using VALRIDORPartnerConnect.Model.Empanel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Transactions;
using WalkInService;

namespace WalkInConsole
{
    class Program
    {
        /// <summary>
        /// Static list that collects the PAN of every contact whose update threw after its details
        /// were loaded. It grows for the whole run and is never cleared.
        /// </summary>
        public static List<string> failedPanNo = new List<string>();

        static void Main(string[] args)
        {
            // Receives, by ref, the command that DataAccess.GetDataSet builds. GetDataSet disposes
            // that command before it returns, so it is not reused afterwards.
            DbCommand cmd = null;
            DataAccess db = new DataAccess();
            try
            {
                Log("Start", "===========================================================================");
                // The procedure takes no parameters. The value in the EmplID column of each
                // returned row is passed to UpdateData as the contact ID.
                DataTable dt = db.GetDataSet("usp_GetBookingEmplID", ref cmd).Tables[0];
                int total = dt.Rows.Count;
                int i = 0;

                Console.WriteLine("Obtaining Token");
                Log("Token", "Method Hit for Obtaining Token");
                // One token is fetched before the loop and shared by every row's request.
                string token = GetAuthToken();

                // A null or empty token ends the run before any row is processed. Because this
                // return sits inside the try, the End marker lines after the try/catch are not
                // logged.
                if (string.IsNullOrEmpty(token))
                {
                    Log("Error", "Failed to obtain authentication token.");
                    return;
                }

                // Failures inside UpdateData are caught per contact. A missing EmplID column, or
                // an exception thrown by Log, still reaches the outer catch and ends the loop.
                foreach (DataRow row in dt.Rows)
                {
                    i++;
                    // Writes the running position, for example "3/10" for the third of ten rows.
                    Log("Progess", i + "/" + total);
                    string EmplContID = row["EmplID"].ToString();
                    UpdateData(EmplContID, token);
                }
            }
            catch (Exception e)
            {
                Log("Error", e.Message + "\tStack error:" + e.StackTrace);
            }

            Log("End", "===========================================================================");
            // An empty type makes getLogText return no timestamp, so this writes a blank separator
            // line after each run.
            Log("", "");
        }

        public static DataSet EmpanelmentContactData(mEmpanelmentContact empl, string flag)
        {
            DbCommand cmd = null;
            DataAccess db = new DataAccess();
            // Parameters are passed as flat groups of four: name, type, value, direction.
            // DataAccess reads Length/4 groups, so a group that is missing an element shifts every
            // later group. Any new field needs all four entries. The flag picks the procedure's
            // branch, and "A" is the only value used in this file.
            return db.GetDataSet("usp_EmpanelmentContact", ref cmd,
                "@EmplContID", SqlDbType.VarChar, empl.EmplContID, ParameterDirection.Input,

                "@Name", SqlDbType.VarChar, empl.Name, ParameterDirection.Input,
                "@Mobile", SqlDbType.VarChar, empl.Mobile, ParameterDirection.Input,
                "@Email", SqlDbType.VarChar, empl.Email, ParameterDirection.Input,
                "@Pan_No", SqlDbType.VarChar, empl.Pan_No, ParameterDirection.Input,
                "@Service_Tax_No", SqlDbType.VarChar, empl.Service_Tax_No, ParameterDirection.Input,
                "@TIN_No", SqlDbType.VarChar, empl.TIN_No, ParameterDirection.Input,
                "@Company_Name", SqlDbType.VarChar, empl.Company_Name, ParameterDirection.Input,
                "@Enterprise_Membership_ID", SqlDbType.VarChar, empl.Enterprise_Membership_ID, ParameterDirection.Input,
                "@Region", SqlDbType.VarChar, empl.Region, ParameterDirection.Input,
                "@BrokerID", SqlDbType.VarChar, empl.BrokerID, ParameterDirection.Input,
                "@SAP_Vendor_Code", SqlDbType.VarChar, empl.SAP_Vendor_Code, ParameterDirection.Input,
                "@username", SqlDbType.VarChar, empl.username, ParameterDirection.Input,
                "@password", SqlDbType.VarChar, empl.password, ParameterDirection.Input,
                "@createddate", SqlDbType.VarChar, empl.createddate, ParameterDirection.Input,
                "@Request_Pwd", SqlDbType.VarChar, empl.Request_Pwd, ParameterDirection.Input,
                "@Deviceid", SqlDbType.VarChar, empl.Deviceid, ParameterDirection.Input,
                "@platform", SqlDbType.VarChar, empl.platform, ParameterDirection.Input,
                "@mailsend", SqlDbType.VarChar, empl.mailsend, ParameterDirection.Input,
                "@pwdsend", SqlDbType.VarChar, empl.pwdsend, ParameterDirection.Input,
                "@ProfilePic", SqlDbType.VarChar, empl.ProfilePic, ParameterDirection.Input,
                "@BrokerAccountID", SqlDbType.VarChar, empl.BrokerAccountID, ParameterDirection.Input,
                "@BrokerContactID", SqlDbType.VarChar, empl.BrokerContactID, ParameterDirection.Input,
                "@Status", SqlDbType.VarChar, empl.Status, ParameterDirection.Input,
                "@PanCerti", SqlDbType.VarChar, empl.PanCerti, ParameterDirection.Input,
                "@EmpanelmentID", SqlDbType.VarChar, empl.EmpanelmentID, ParameterDirection.Input,

                "@Billing_City", SqlDbType.VarChar, empl.Billing_City, ParameterDirection.Input,
                "@Billing_Zip", SqlDbType.VarChar, empl.Billing_Zip, ParameterDirection.Input,
                "@Billing_Street", SqlDbType.VarChar, empl.Billing_Street, ParameterDirection.Input,
                "@Billing_State", SqlDbType.VarChar, empl.Billing_State, ParameterDirection.Input,
                "@Billing_Country", SqlDbType.VarChar, empl.Billing_Country, ParameterDirection.Input,

                "@Registered_City", SqlDbType.VarChar, empl.Registered_City, ParameterDirection.Input,
                "@Registered_Zip", SqlDbType.VarChar, empl.Registered_Zip, ParameterDirection.Input,
                "@Registered_Street", SqlDbType.VarChar, empl.Registered_Street, ParameterDirection.Input,
                "@Registered_State", SqlDbType.VarChar, empl.Registered_State, ParameterDirection.Input,
                "@Registered_Country", SqlDbType.VarChar, empl.Registered_Country, ParameterDirection.Input,

                "@Communication_City", SqlDbType.VarChar, empl.Communication_City, ParameterDirection.Input,
                "@Communication_Zip", SqlDbType.VarChar, empl.Communication_Zip, ParameterDirection.Input,
                "@Communication_Street", SqlDbType.VarChar, empl.Communication_Street, ParameterDirection.Input,
                "@Communication_State", SqlDbType.VarChar, empl.Communication_State, ParameterDirection.Input,
                "@Communication_Country", SqlDbType.VarChar, empl.Communication_Country, ParameterDirection.Input,
                "@LPIN", SqlDbType.VarChar, empl.LPIN, ParameterDirection.Input,

                "@flag", SqlDbType.VarChar, flag, ParameterDirection.Input);
        }

        public static mEmpanelmentContact GetEmpanelmentContactDetails(string EmplContID)
        {
            // Only EmplContID is set before the "A" lookup. Every other field is filled from the
            // returned row, if there is one.
            mEmpanelmentContact Obj = new mEmpanelmentContact();
            Obj.EmplContID = EmplContID;

            DataSet result = EmpanelmentContactData(Obj, "A");
            // The procedure must return at least one table, or Tables[0] throws. With zero rows
            // the method returns null.
            if (result.Tables[0].Rows.Count > 0)
            {
                DataRow dr = result.Tables[0].Rows[0];
                // DBNull.ToString() gives an empty string, so NULL columns come back as "".
                // UpdateData relies on this when it tests Pan_No. LPIN is sent to the procedure
                // but never read back.
                Obj.EmplContID = dr["EmplContID"].ToString();
                Obj.Name = dr["Name"].ToString();
                Obj.Mobile = dr["Mobile"].ToString();
                Obj.Email = dr["Email"].ToString();
                Obj.Pan_No = dr["Pan_No"].ToString();
                Obj.Service_Tax_No = dr["Service_Tax_No"].ToString();
                Obj.TIN_No = dr["TIN_No"].ToString();
                Obj.Company_Name = dr["Company_Name"].ToString();
                Obj.Enterprise_Membership_ID = dr["Enterprise_Membership_ID"].ToString();
                Obj.Region = dr["Region"].ToString();
                Obj.BrokerID = dr["BrokerID"].ToString();
                Obj.SAP_Vendor_Code = dr["SAP_Vendor_Code"].ToString();
                Obj.username = dr["username"].ToString();
                Obj.password = dr["password"].ToString();
                Obj.createddate = dr["createddate"].ToString();
                Obj.Request_Pwd = dr["Request_Pwd"].ToString();
                Obj.Deviceid = dr["Deviceid"].ToString();
                Obj.platform = dr["platform"].ToString();
                Obj.mailsend = dr["mailsend"].ToString();
                Obj.pwdsend = dr["pwdsend"].ToString();
                Obj.ProfilePic = dr["ProfilePic"].ToString();
                Obj.BrokerAccountID = dr["BrokerAccountID"].ToString();
                Obj.BrokerContactID = dr["BrokerContactID"].ToString();
                Obj.Status = dr["Status"].ToString();
                Obj.PanCerti = dr["PanCerti"].ToString();
                Obj.EmpanelmentID = dr["EmpanelmentID"].ToString();

                Obj.Billing_City = dr["Billing_City"].ToString();
                Obj.Billing_Zip = dr["Billing_Zip"].ToString();
                Obj.Billing_Street = dr["Billing_Street"].ToString();
                Obj.Billing_State = dr["Billing_State"].ToString();
                Obj.Billing_Country = dr["Billing_Country"].ToString();

                Obj.Registered_City = dr["Registered_City"].ToString();
                Obj.Registered_Zip = dr["Registered_Zip"].ToString();
                Obj.Registered_Street = dr["Registered_Street"].ToString();
                Obj.Registered_State = dr["Registered_State"].ToString();
                Obj.Registered_Country = dr["Registered_Country"].ToString();

                Obj.Communication_City = dr["Communication_City"].ToString();
                Obj.Communication_Zip = dr["Communication_Zip"].ToString();
                Obj.Communication_Street = dr["Communication_Street"].ToString();
                Obj.Communication_State = dr["Communication_State"].ToString();
                Obj.Communication_Country = dr["Communication_Country"].ToString();

                return Obj;
            }
            // When this returns null, UpdateData's Obj.Pan_No throws a NullReferenceException.
            // That is caught with Obj still null, so only the error is logged and no PAN is
            // recorded.
            return null;
        }

        private static void UpdateFailedData(string EmplContID)
        {
            mEmpanelmentContact Obj = null;
            try
            {
                Obj = GetEmpanelmentContactDetails(EmplContID);
                string JsonData;
                string url = "https://bookings.partner-api.example:8085/HerokuCommonAPI/getViewBookings?pancrd=" + Obj.Pan_No;
                Log("PanNo", Obj.Pan_No);
                WebRequest request = WebRequest.Create(url);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    JsonData = reader.ReadToEnd();
                }

                List<mBrokerBookingSFDC> lstJSONList = Common.JSONDeSerialize<List<mBrokerBookingSFDC>>(JsonData);
                Log("Count", "Bookings fetched " + lstJSONList.Count().ToString());
                // Stored bookings are deleted only after the new list has been fetched and parsed,
                // in one transaction with the adds.
                using (TransactionScope scope = new TransactionScope())
                {
                    DeleteBrokerBooking(Obj.EmpanelmentID, EmplContID);
                    Log("Activity", "Adding Bookings");
                    foreach (mBrokerBookingSFDC item in lstJSONList)
                    {
                        mBrokerBooking Booking = item.ToBrokerBooking();
                        Booking.EmplContID = EmplContID;
                        Booking.EmplID = Obj.EmpanelmentID;
                        AddBrokerBooking(Booking);
                    }
                    scope.Complete();
                }
            }
            catch (Exception e)
            {
                if (Obj != null)
                {
                    Log_Failed(Obj.Pan_No);
                    failedPanNo.Add(Obj.Pan_No);
                }
                Log("Error", e.Message + "\tStack error:" + e.StackTrace);
            }
        }

        /// <summary>
        /// Rebuilds one contact's enquiries. It loads the details, fetches the enquiries for the
        /// PAN using the bearer token from Main, deletes the stored ones, then adds each fetched
        /// one. Any exception is caught here, so the caller moves on to the next contact.
        /// </summary>
        private static void UpdateData(string EmplContID, string token)
        {
            mEmpanelmentContact Obj = null;
            try
            {
                Obj = GetEmpanelmentContactDetails(EmplContID);

                // An empty PAN, including one that was NULL in the database, skips the contact
                // without a fetch, a delete or a log line.
                if (Obj.Pan_No != "")
                {
                    string JsonData;
                    // The configured base URL is joined directly to the path, so it must end with
                    // a separator. For example "base/" gives "base/getViewEnquirys?pancrd="
                    // followed by the PAN.
                    string url = ConfigurationManager.AppSettings["PartnerApiUrl"] + "getViewEnquirys?pancrd=" + Obj.Pan_No;
                    WebRequest request = WebRequest.Create(url);
                    request.Method = "POST";
                    request.Headers["Authorization"] = "Bearer " + token;

                    // For a non-success status, GetResponse throws a WebException. That lands in
                    // the catch below before anything has been deleted.
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        StreamReader reader = new StreamReader(response.GetResponseStream());
                        JsonData = reader.ReadToEnd();
                    }

                    // The response body must be a JSON array of enquiry objects. Each one is
                    // converted and added in the loop below.
                    List<mBrokerEnquirySFDCNew> lstJSONList = Common.JSONDeSerialize<List<mBrokerEnquirySFDCNew>>(JsonData);
                    Log("Count", "Enquiries fetched " + lstJSONList.Count().ToString());
                    Log("Activity", "Deleting Broker Enquiries");
                    // The delete runs only after the response has been fetched and parsed, so a
                    // network or JSON failure leaves the old enquiries in place; the delete and the
                    // adds share one transaction, so a failure while adding rolls back the delete too.
                    using (TransactionScope scope = new TransactionScope())
                    {
                        DeleteBrokerEnquiry(Obj.EmpanelmentID, EmplContID);
                        Log("Activity", "Adding Broker Enquiries");
                        foreach (mBrokerEnquirySFDCNew item in lstJSONList)
                        {
                            // After conversion, both IDs are overwritten from this contact. The
                            // added rows therefore belong to the contact that was deleted above,
                            // whatever the API returned.
                            mBrokerEnquiry enquiry = item.ToBrokerEnquiry();
                            enquiry.EmplContID = EmplContID;
                            enquiry.EmplID = Obj.EmpanelmentID;
                            // These three fields are set to "-" on every added enquiry, replacing
                            // any converted values.
                            enquiry.SFDC_MobileNumberC = "-";
                            enquiry.SFDC_PropStrengthBrokerContactC = "-";
                            enquiry.SFDC_OldCommentsC = "-";
                            AddBrokerEnquiry(enquiry);
                        }
                        // Complete must be the last step in the scope. An exception before it
                        // makes disposal roll back both the delete and any adds already made.
                        scope.Complete();
                    }
                }
            }
            catch (Exception e)
            {
                // Obj is null only when the details lookup threw or returned null. In that case no
                // PAN is known, and the failure appears only in the main log.
                if (Obj != null)
                {
                    Log_Failed(Obj.Pan_No);
                    failedPanNo.Add(Obj.Pan_No);
                }
                Log("Error", e.Message + "\tStack error:" + e.StackTrace);
            }
        }

        /// <summary>
        /// POSTs JSON credentials to the configured base URL plus "signIn/authenticate" and returns
        /// the "token" property of the reply. It returns null for an empty body, a missing token, a
        /// WebException or any other exception, and Main treats null as fatal.
        /// </summary>
        private static string GetAuthToken()
        {
            Log("Token", "Method Start for Obtaining Token");

            try
            {
                string authUrl = ConfigurationManager.AppSettings["PartnerApiUrl"] + "signIn/authenticate";

                string payload = "{ \"email\":\"internaluser@partner-api.example\", \"password\":\"<password>\" }";

                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(authUrl);
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    request.Accept = "application/json";

                    Log("Payload", "Authentication Payload prepared");

                    // The body has to be written before GetResponse. Disposing the writer also
                    // closes the request stream.
                    using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(payload);
                        writer.Flush();
                        writer.Close();
                    }

                    Console.WriteLine("Hitting the API for Token");
                    Log("Token", "External API hit start for Obtaining Token");

                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            string jsonResponse = reader.ReadToEnd();

                            // A body that is empty or only whitespace is treated as a failure
                            // rather than passed to the JSON parser.
                            if (string.IsNullOrWhiteSpace(jsonResponse))
                            {
                                Log("Error", "Empty response received from authentication API.");
                                return null;
                            }

                            // JObject.Parse throws on invalid JSON or on a top-level array. That
                            // exception is not a WebException, so the outer catch logs it.
                            JObject jsonObject = JObject.Parse(jsonResponse);

                            // The null-conditional yields null when the key is absent, so the
                            // check below covers both a missing token and an empty one.
                            string token = jsonObject["token"]?.ToString();

                            if (string.IsNullOrEmpty(token))
                            {
                                Log("Error", "Token field missing in API response.");
                                return null;
                            }

                            Console.WriteLine("Token obtained successfully.");
                            Log("Token", "Token obtained successfully.");
                            return token;
                        }
                    }
                }
                catch (WebException webEx)
                {
                    string responseText = "";
                    // An HTTP error status carries a Response whose body is read for the log.
                    // Failures such as timeouts or DNS errors have no Response, so only the
                    // message is logged.
                    if (webEx.Response != null)
                    {
                        using (StreamReader reader = new StreamReader(webEx.Response.GetResponseStream()))
                        {
                            responseText = reader.ReadToEnd();
                        }
                    }
                    Log("Error", "WebException during token retrieval: " + webEx.Message + " | API Response: " + responseText);
                }
            }
            catch (Exception ex)
            {
                Log("Error", "Failed to obtain token: " + ex.Message);
            }

            // Reached only after one of the catches has logged a failure.
            return null;
        }

        /// <summary>
        /// Flag "B" adds one enquiry row through the DAL.
        /// </summary>
        public static void AddBrokerEnquiry(mBrokerEnquiry obj)
        {
            BrokerSFDCDataDAL dal = new BrokerSFDCDataDAL();
            dal.BrokerEnquiryData(obj, "B");
        }

        /// <summary>
        /// The parameter order is EmplID then EmplContID, and callers pass the empanelment ID
        /// first. Flag "A" is sent with a model that holds only these two IDs.
        /// </summary>
        public static void DeleteBrokerEnquiry(string EmplID, string EmplContID)
        {
            BrokerSFDCDataDAL dal = new BrokerSFDCDataDAL();
            mBrokerEnquiry model = new mBrokerEnquiry();
            model.EmplContID = EmplContID;
            model.EmplID = EmplID;
            dal.BrokerEnquiryData(model, "A");
        }

        /// <summary>
        /// Flag "B" adds one booking row, the same way as AddBrokerEnquiry does for enquiries.
        /// </summary>
        public static void AddBrokerBooking(mBrokerBooking obj)
        {
            BrokerSFDCDataDAL dal = new BrokerSFDCDataDAL();
            dal.BrokerBookingData(obj, "B");
        }

        /// <summary>
        /// Same parameter order and "A" flag as DeleteBrokerEnquiry, but for booking data.
        /// </summary>
        public static void DeleteBrokerBooking(string EmplID, string EmplContID)
        {
            BrokerSFDCDataDAL dal = new BrokerSFDCDataDAL();
            mBrokerBooking model = new mBrokerBooking();
            model.EmplContID = EmplContID;
            model.EmplID = EmplID;
            dal.BrokerBookingData(model, "A");
        }

        /// <summary>
        /// Echoes the message to the console, then appends "[timestamp]\t \tmessage" to the daily
        /// log in a Logs folder next to the assembly. The file is opened and closed on each call.
        /// File.AppendText creates the file but not the folder.
        /// </summary>
        private static void Log(string type, string message)
        {
            Console.WriteLine(message);
            string pathPrefix = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            using (StreamWriter w = File.AppendText(pathPrefix + "\\Logs\\" + getLogFileName()))
            {
                w.WriteLine(getLogText(type) + "\t \t" + message);
            }
        }

        /// <summary>
        /// Appends the bare PAN, one per line with no timestamp and no console output, to a
        /// separate daily file in the same Logs folder.
        /// </summary>
        private static void Log_Failed(string pan)
        {
            string pathPrefix = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            using (StreamWriter w = File.AppendText(pathPrefix + "\\Logs\\" + getFailedPanLogFileName()))
            {
                w.WriteLine(pan);
            }
        }

        /// <summary>
        /// Any non-empty type produces the current timestamp in brackets. The type text itself is
        /// never written to the file.
        /// </summary>
        private static string getLogText(string type)
        {
            if (type != "")
                return "[" + DateTime.Now.ToString() + "]";
            return "";
        }

        /// <summary>
        /// The name comes from the current date at each call, so a run that crosses midnight writes
        /// to two files.
        /// </summary>
        private static string getLogFileName()
        {
            return "LOG_" + DateTime.Now.ToString("yyyy_MM_dd") + ".txt";
        }

        /// <summary>
        /// Built from the same date format as the main log, so each day's failed-PAN file sits
        /// beside that day's log.
        /// </summary>
        private static string getFailedPanLogFileName()
        {
            return "PAN_FAILED_" + DateTime.Now.ToString("yyyy_MM_dd") + ".txt";
        }
    }
}
