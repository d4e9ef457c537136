/*
 * Receives an enquiry in the API's own field names and converts it into the mBrokerEnquiry shape
 * that the stored procedure call takes.
 */
namespace VALRIDORPartnerConnect.Model.Empanel
{
    // One enquiry as the partner API's getViewEnquirys returns it.
    public class mBrokerEnquirySFDCNew
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Mobile_Number__c { get; set; }
        public string PropStrength__Broker_Contact__c { get; set; }
        public string Old_Comments__c { get; set; }

        /// <summary>
        /// Copies the five API fields one to one into the SFDC_ fields. EmplContID and EmplID are
        /// left null for the caller to fill in.
        /// </summary>
        public mBrokerEnquiry ToBrokerEnquiry()
        {
            mBrokerEnquiry enquiry = new mBrokerEnquiry();
            enquiry.SFDC_Id = Id;
            enquiry.SFDC_Name = Name;
            enquiry.SFDC_MobileNumberC = Mobile_Number__c;
            enquiry.SFDC_PropStrengthBrokerContactC = PropStrength__Broker_Contact__c;
            enquiry.SFDC_OldCommentsC = Old_Comments__c;
            return enquiry;
        }
    }
}
