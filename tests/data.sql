-- The tests' venue and lookups (ids 800 and up), made afresh once per run; each test adds its own rows (ids from 100000),
-- which a new run clears first.
DELETE FROM SdReservations WHERE ReservationID >= 100000;
DELETE FROM SdContacts WHERE ContactID >= 100000;
DELETE FROM SdTransactions WHERE VenueID=800;
DELETE FROM SdVenues WHERE VenueID=800;
DELETE FROM SdAccounts WHERE AccountID=800;
DELETE FROM SdProductTypes WHERE ProductTypeID=800;
DELETE FROM SdProducts WHERE ProductID IN (800,801);
DELETE FROM SdLevies WHERE LevyID=800;
DELETE FROM SdProductLevies WHERE ProductID=800;
DELETE FROM SdTaxes WHERE TaxID=800;
DELETE FROM SdPaymentTypes WHERE PaymentTypeID=800;
DELETE FROM SdExpenseTypes WHERE ExpenseTypeID=3;
DELETE FROM SdHTMLDocs WHERE HTMLDocID=800;
DELETE FROM SdInterfaces WHERE VenueID=800;
INSERT INTO SdVenues (VenueID, AccountID, Name, EmailManager, TimeArrive, TimeDepart, AllowSMSWebservice, DepositPercentage, DepositDays)
  VALUES (800, 800, 'Test Lodge', 'manager@test.example', '14:00', '10:00', 1, 50, 2);
INSERT INTO SdAccounts (AccountID, Name) VALUES (800, 'Test Lodge');
INSERT INTO SdTaxes (TaxID, Name, Percentage) VALUES (800, 'VAT', 15);
INSERT INTO SdProductTypes (ProductTypeID, Name, IsAccommodation) VALUES (800, 'Rooms', 1);
INSERT INTO SdProducts (ProductID, ProductTypeID, Name, Description, Tax1_TaxID) VALUES (800, 800, 'Room', 'Room with levy', 800), (801, 800, 'Dinner', '', 800);
INSERT INTO SdLevies (LevyID, Name, Percentage) VALUES (800, 'Tourism levy', 1);
INSERT INTO SdProductLevies (ProductID, LevyID) VALUES (800, 800);
INSERT INTO SdPaymentTypes (PaymentTypeID, Name, Description) VALUES (800, 'Card', '');
INSERT INTO SdExpenseTypes (ExpenseTypeID, Name, Description) VALUES (3, 'Retained credit', '');
INSERT INTO SdHTMLDocs (HTMLDocID, Name, HTMLBody) VALUES (800, 'Reminder', '<p>Dear [Contact.Firstname], see you on [Reservation.DateArrival] at [Venue.Name].</p>');
