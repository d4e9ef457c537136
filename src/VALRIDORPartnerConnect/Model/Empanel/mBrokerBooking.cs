/*
 * Carries the four strings BrokerBookingData sends to usp_BrokerBooking as parameters.
 */
namespace VALRIDORPartnerConnect.Model.Empanel
{
    public class mBrokerBooking
    {
        public string EmplContID { get; set; }
        public string EmplID { get; set; }
        public string SFDC_Id { get; set; }
        public string SFDC_Name { get; set; }
    }
}
