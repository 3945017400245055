-- The example's own venue, guest, products and payment type (ids 900 and up), made afresh on each run.
DELETE FROM SdTransactions WHERE VenueID=900;
DELETE FROM SdReceipts WHERE Comments='Payment Receipt on Folio 900';
DELETE FROM SdVenues WHERE VenueID=900;
DELETE FROM SdAccounts WHERE AccountID=900;
DELETE FROM SdContacts WHERE ContactID=900;
DELETE FROM SdReservations WHERE ReservationID=900;
DELETE FROM SdProductTypes WHERE ProductTypeID=900;
DELETE FROM SdProducts WHERE ProductID IN (900,901);
DELETE FROM SdLevies WHERE LevyID=900;
DELETE FROM SdProductLevies WHERE ProductID=900;
DELETE FROM SdTaxes WHERE TaxID=900;
DELETE FROM SdPaymentTypes WHERE PaymentTypeID=900;
INSERT INTO SdVenues (VenueID, AccountID, Name, EmailManager, TimeArrive, TimeDepart) VALUES (900, 900, 'Example Lodge', 'manager@lodge.example', '14:00', '10:00');
INSERT INTO SdAccounts (AccountID, Name) VALUES (900, 'Example Lodge');
INSERT INTO SdContacts (ContactID, VenueID, Firstname, Lastname, EmailAddress, TelNumberCell) VALUES (900, 900, 'Ann', 'Guest', 'ann@guest.example', '+27 82 000 0900');
INSERT INTO SdReservations (ReservationID, VenueID, ContactID, DateArrival, DateDepart) VALUES (900, 900, 900, CURDATE(), CURDATE() + INTERVAL 2 DAY);
INSERT INTO SdTaxes (TaxID, Name, Percentage) VALUES (900, 'VAT', 15);
INSERT INTO SdProductTypes (ProductTypeID, Name, IsAccommodation) VALUES (900, 'Rooms', 1);
INSERT INTO SdProducts (ProductID, ProductTypeID, Name, Description, Tax1_TaxID) VALUES (900, 900, 'Room 1', 'Double room with a view', 900);
INSERT INTO SdLevies (LevyID, Name, Percentage) VALUES (900, 'Tourism levy', 1);
INSERT INTO SdProductLevies (ProductID, LevyID) VALUES (900, 900);
INSERT INTO SdPaymentTypes (PaymentTypeID, Name, Description) VALUES (900, 'Cash', 'Cash payment');
-- The syncs' data: the document and the two rules (arrivals in 3 days, departures in 1 day), two guests arriving
-- and departing on those days, a reservation whose deposit is overdue, and the CRS interface.
DELETE FROM SdHTMLDocs WHERE HTMLDocID=900;
DELETE FROM SdAutomateCorrespondence;
DELETE FROM SdContacts WHERE ContactID IN (901,902);
DELETE FROM SdReservations WHERE ReservationID IN (901,902,903);
DELETE FROM SdInterfaces WHERE VenueID=900;
DELETE FROM SdGuestReviews WHERE VenueID=900;
UPDATE SdVenues SET AllowSMSWebservice=1, AutoCancelReservations=1, DepositPercentage=50, DepositDays=2 WHERE VenueID=900;
INSERT INTO SdHTMLDocs (HTMLDocID, Name, HTMLBody) VALUES (900, 'Welcome', '<h1>[Venue.Name]</h1><p>Dear [Contact.Firstname] [Contact.Lastname], we look forward to your stay from [Reservation.DateArrival] to [Reservation.DateDepart] (folio [Reservation.ReservationID]).</p>');
INSERT INTO SdAutomateCorrespondence (RuleNo, Active, RuleValue, SendSMS, SMSText, SendDOC, DOCID) VALUES
  (0, 0, 0, 0, NULL, 0, NULL),
  (1, 1, 3, 1, 'We look forward to welcoming you in 3 days', 1, 900),
  (2, 0, 0, 0, NULL, 0, NULL), (3, 0, 0, 0, NULL, 0, NULL), (4, 0, 0, 0, NULL, 0, NULL),
  (5, 1, 1, 1, 'Your check-out is tomorrow at 10:00', 1, 900);
INSERT INTO SdContacts (ContactID, VenueID, Firstname, Lastname, EmailAddress, TelNumberCell) VALUES
  (901, 900, 'Ben', 'Arriving', 'ben@guest.example', '+27 82 000 0901'),
  (902, 900, 'Cara', 'Leaving', 'cara@guest.example', '+27 82 000 0902');
INSERT INTO SdReservations (ReservationID, VenueID, ContactID, DateArrival, DateDepart, DateCreated, IsConfirmed, CRSFolio) VALUES
  (901, 900, 901, CURDATE() + INTERVAL 3 DAY, CURDATE() + INTERVAL 5 DAY, NOW(), 1, 7001),
  (902, 900, 902, CURDATE() - INTERVAL 2 DAY, CURDATE() + INTERVAL 1 DAY, NOW(), 1, 7002),
  (903, 900, 900, CURDATE() + INTERVAL 20 DAY, CURDATE() + INTERVAL 21 DAY, NOW() - INTERVAL 5 DAY, 0, NULL);
INSERT INTO SdInterfaces (VenueID, GuestRevuActive, MajesticActive) VALUES (900, 1, 0);
