-- The example's venue (950) with its CRS interface, a room type and two rooms, one held by a reservation in temp storage's way,
-- a reservation flagged for upload, and the lookups the CRS's reservations name. Made afresh on each run.
DELETE FROM SdTransactions WHERE VenueID=950;
DELETE FROM SdReservationContacts WHERE ReservationID IN (SELECT ReservationID FROM SdReservations WHERE VenueID=950);
DELETE FROM SdReservations WHERE VenueID=950;
DELETE FROM SdVenues WHERE VenueID=950;
DELETE FROM SdInterfaces WHERE VenueID=950;
DELETE FROM SdAccounts WHERE AccountID=950;
DELETE FROM SdContacts WHERE ContactID IN (950,951);
DELETE FROM SdProductTypes WHERE ProductTypeID=950;
DELETE FROM SdProducts WHERE ProductID IN (950,951);
DELETE FROM SdTaxes WHERE TaxID=950;
DELETE FROM SdSRSAvailability WHERE ReservationID IN (950,951,952);
DELETE FROM SdRateNames WHERE RateNameID IN (950,951);
DELETE FROM SdMonthRates WHERE RateNameID IN (950,951);
INSERT INTO SdVenues (VenueID, AccountID, Name, Int_UserID, TimeArrive, TimeDepart, PrimaryTaxCode) VALUES (950, 950, 'Example CRS Lodge', 950, '14:00', '10:00', 950);
INSERT INTO SdAccounts (AccountID, Name) VALUES (950, 'Example CRS Lodge');
INSERT INTO SdInterfaces (VenueID, AutoMoveTempBookings) VALUES (950, 1);
INSERT INTO SdTaxes (TaxID, Name, Percentage) VALUES (950, 'VAT', 15);
INSERT INTO SdProductTypes (ProductTypeID, Name, IsAccommodation) VALUES (950, 'Chalets', 1);
INSERT INTO SdProducts (ProductID, ProductTypeID, Name, Description, Tax1_TaxID) VALUES (950, 950, 'Chalet 1', 'Chalet 1', 950), (951, 950, 'Chalet 2', 'Chalet 2', 950);
INSERT INTO SdContacts (ContactID, VenueID, Firstname, Lastname, EmailAddress) VALUES (950, 950, 'Una', 'Uploaded', 'una@guest.example'), (951, 950, 'Tom', 'Temp', 'tom@guest.example');
INSERT INTO SdReservations (ReservationID, VenueID, ContactID, ProductID, DateArrival, DateDepart, DateCreated, Adults, IsTempStorage) VALUES
  (950, 950, 950, 951, CURDATE() + INTERVAL 5 DAY, CURDATE() + INTERVAL 7 DAY, NOW(), 2, 0),
  (951, 950, 951, 950, CURDATE() + INTERVAL 30 DAY, CURDATE() + INTERVAL 32 DAY, NOW(), 1, 1);
INSERT INTO SdReservationContacts (ReservationID, ContactID, SortOrder) VALUES (950, 950, 0), (951, 951, 0);
INSERT INTO SdSRSAvailability (ReservationID) VALUES (950);
