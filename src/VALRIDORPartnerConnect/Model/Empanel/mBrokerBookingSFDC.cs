namespace VALRIDORPartnerConnect.Model.Empanel
{
    // One booking as the partner API's getViewBookings returns it.
    public class mBrokerBookingSFDC
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public mBrokerBooking ToBrokerBooking()
        {
            mBrokerBooking booking = new mBrokerBooking();
            booking.SFDC_Id = Id;
            booking.SFDC_Name = Name;
            return booking;
        }
    }
}
