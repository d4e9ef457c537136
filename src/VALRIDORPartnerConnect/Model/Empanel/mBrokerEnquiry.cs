/*
 * Carries the seven strings BrokerEnquiryData sends to usp_BrokerEnquiry; ToBrokerEnquiry fills
 * only the SFDC_ fields, leaving EmplContID and EmplID null.
 */
namespace VALRIDORPartnerConnect.Model.Empanel
{
    public class mBrokerEnquiry
    {
        public string EmplContID { get; set; }
        public string EmplID { get; set; }
        public string SFDC_Id { get; set; }
        public string SFDC_Name { get; set; }
        public string SFDC_MobileNumberC { get; set; }
        public string SFDC_PropStrengthBrokerContactC { get; set; }
        public string SFDC_OldCommentsC { get; set; }
    }
}
