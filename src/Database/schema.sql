-- MariaDB schema for WalkInConsole; safe to load again.
CREATE TABLE IF NOT EXISTS EmpanelmentContact (
  EmplContID VARCHAR(50) NOT NULL PRIMARY KEY,
  Name VARCHAR(255),
  Mobile VARCHAR(255),
  Email VARCHAR(255),
  Pan_No VARCHAR(255),
  Service_Tax_No VARCHAR(255),
  TIN_No VARCHAR(255),
  Company_Name VARCHAR(255),
  Enterprise_Membership_ID VARCHAR(255),
  Region VARCHAR(255),
  BrokerID VARCHAR(255),
  SAP_Vendor_Code VARCHAR(255),
  username VARCHAR(255),
  password VARCHAR(255),
  createddate VARCHAR(255),
  Request_Pwd VARCHAR(255),
  Deviceid VARCHAR(255),
  platform VARCHAR(255),
  mailsend VARCHAR(255),
  pwdsend VARCHAR(255),
  ProfilePic VARCHAR(255),
  BrokerAccountID VARCHAR(255),
  BrokerContactID VARCHAR(255),
  Status VARCHAR(255),
  PanCerti VARCHAR(255),
  EmpanelmentID VARCHAR(255),
  Billing_City VARCHAR(255),
  Billing_Zip VARCHAR(255),
  Billing_Street VARCHAR(255),
  Billing_State VARCHAR(255),
  Billing_Country VARCHAR(255),
  Registered_City VARCHAR(255),
  Registered_Zip VARCHAR(255),
  Registered_Street VARCHAR(255),
  Registered_State VARCHAR(255),
  Registered_Country VARCHAR(255),
  Communication_City VARCHAR(255),
  Communication_Zip VARCHAR(255),
  Communication_Street VARCHAR(255),
  Communication_State VARCHAR(255),
  Communication_Country VARCHAR(255),
  LPIN VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS BrokerEnquiry (
  EmplContID VARCHAR(50),
  EmplID VARCHAR(50),
  SFDC_Id VARCHAR(50),
  SFDC_Name VARCHAR(255),
  SFDC_MobileNumberC VARCHAR(255),
  SFDC_PropStrengthBrokerContactC VARCHAR(255),
  SFDC_OldCommentsC VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS BrokerBooking (
  EmplContID VARCHAR(50),
  EmplID VARCHAR(50),
  SFDC_Id VARCHAR(50),
  SFDC_Name VARCHAR(255)
);

-- Each contact's EmplContID, under the column name Program reads.
CREATE OR REPLACE PROCEDURE usp_GetBookingEmplID()
  SELECT EmplContID AS EmplID FROM EmpanelmentContact;

-- Takes every field Program sends; flag 'A' returns the contact's row.
CREATE OR REPLACE PROCEDURE usp_EmpanelmentContact(
  EmplContID VARCHAR(255),
  Name VARCHAR(255),
  Mobile VARCHAR(255),
  Email VARCHAR(255),
  Pan_No VARCHAR(255),
  Service_Tax_No VARCHAR(255),
  TIN_No VARCHAR(255),
  Company_Name VARCHAR(255),
  Enterprise_Membership_ID VARCHAR(255),
  Region VARCHAR(255),
  BrokerID VARCHAR(255),
  SAP_Vendor_Code VARCHAR(255),
  username VARCHAR(255),
  password VARCHAR(255),
  createddate VARCHAR(255),
  Request_Pwd VARCHAR(255),
  Deviceid VARCHAR(255),
  platform VARCHAR(255),
  mailsend VARCHAR(255),
  pwdsend VARCHAR(255),
  ProfilePic VARCHAR(255),
  BrokerAccountID VARCHAR(255),
  BrokerContactID VARCHAR(255),
  Status VARCHAR(255),
  PanCerti VARCHAR(255),
  EmpanelmentID VARCHAR(255),
  Billing_City VARCHAR(255),
  Billing_Zip VARCHAR(255),
  Billing_Street VARCHAR(255),
  Billing_State VARCHAR(255),
  Billing_Country VARCHAR(255),
  Registered_City VARCHAR(255),
  Registered_Zip VARCHAR(255),
  Registered_Street VARCHAR(255),
  Registered_State VARCHAR(255),
  Registered_Country VARCHAR(255),
  Communication_City VARCHAR(255),
  Communication_Zip VARCHAR(255),
  Communication_Street VARCHAR(255),
  Communication_State VARCHAR(255),
  Communication_Country VARCHAR(255),
  LPIN VARCHAR(255),
  flag VARCHAR(10))
  SELECT * FROM EmpanelmentContact WHERE flag = 'A' AND EmpanelmentContact.EmplContID = EmplContID;

DELIMITER //

-- Flag 'A' deletes the rows of one EmplID and EmplContID pair, 'B' inserts one row.
CREATE OR REPLACE PROCEDURE usp_BrokerEnquiry(EmplContID VARCHAR(50), EmplID VARCHAR(50), SFDC_Id VARCHAR(50), SFDC_Name VARCHAR(255),
  SFDC_MobileNumberC VARCHAR(255), SFDC_PropStrengthBrokerContactC VARCHAR(255), SFDC_OldCommentsC VARCHAR(255), flag VARCHAR(10))
BEGIN
  IF flag = 'A' THEN
    DELETE FROM BrokerEnquiry WHERE BrokerEnquiry.EmplID = EmplID AND BrokerEnquiry.EmplContID = EmplContID;
  ELSEIF flag = 'B' THEN
    INSERT INTO BrokerEnquiry VALUES (EmplContID, EmplID, SFDC_Id, SFDC_Name, SFDC_MobileNumberC, SFDC_PropStrengthBrokerContactC, SFDC_OldCommentsC);
  END IF;
END //

CREATE OR REPLACE PROCEDURE usp_BrokerBooking(EmplContID VARCHAR(50), EmplID VARCHAR(50), SFDC_Id VARCHAR(50), SFDC_Name VARCHAR(255), flag VARCHAR(10))
BEGIN
  IF flag = 'A' THEN
    DELETE FROM BrokerBooking WHERE BrokerBooking.EmplID = EmplID AND BrokerBooking.EmplContID = EmplContID;
  ELSEIF flag = 'B' THEN
    INSERT INTO BrokerBooking VALUES (EmplContID, EmplID, SFDC_Id, SFDC_Name);
  END IF;
END //

DELIMITER ;
