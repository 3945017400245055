/*
 * Saves one transaction line, or a quote line, from this object's fields. It first checks and
 * fills in the fields: links, user, default comments, price and tax for the ZIMRA fiscal device,
 * levy lines, and the sign of payments. It then inserts one row into SdQuoteTransactions or
 * SdTransactions inside a database transaction. After the insert it handles receipt records, guest
 * balances, automated correspondence, levy lines and a mirror expense for retained credit. All of
 * these steps read and change the same instance fields, so their order matters. A small helper
 * reads the revenue group of the POS terminal stored on this transaction's saved row.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;

using SBase;
using Newtonsoft.Json;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;


namespace BelraBex {
	/// <summary>
	/// Contains functions for transaction logic and database saving
	/// </summary>
	public partial class SdhTransaction {		
		#region Save transaction

		/// <summary>
		/// The parameters overwrite the matching instance fields before anything is written. A
		/// failed check returns false with no exception and no database write; any exception is
		/// logged and rethrown wrapped. Fields are set before levy generation because
		/// GenerateLevyTrans receives this object and reads them.
		/// </summary>
		private bool saveTranQuote(bool pIsQuote,
								   DateTime pDateCreated,
								   int pAccntID,
								   int pReserID,
								   int pOriginalReserID,
								   int pProductID,
								   int pPaymentID,
								   bool isaCashSale,
								   bool isaReversal,
								   bool isaTransfer,
								   bool isRefund,
								   int pUserID,
								   bool pExcludeLevies,
								   bool pCheckNegative = true) {
			// Reset so a true left over from an earlier save cannot leak into this call; every
			// early return leaves it false.
			Saved = false;

			try {
				// Captured before the ZIMRA price raise and the levy split change Amount and
				// UnitPrice, so the entered values can be restored for product lines further down.
				decimal originalAmount = Amount;
				decimal originalUnitPrice = UnitPrice;

				//validate and prepare the transaction unless it is an opening balance
				if (TransactionType!=Enums.TransactionTypes.OpenBalance) { 
					//validation
					if (isaCashSale) {
						// A cash sale is detached from any reservation, account or contact with
						// -1, and it skips the check that at least one link exists.
						pAccntID = -1;
						pReserID = -1;
						mContactID = -1;
					} else {
						// A non-cash line needs at least one positive link among reservation,
						// contact and account; otherwise nothing is saved.
						if ((pReserID <= 0) && (mContactID <= 0) && (pAccntID <= 0)) {
							return false;
						}

						if (pIsQuote) {
							// Quote lines never carry a contact, whatever was set before.
							mContactID = -1;
						} else {
							// The contact is looked up from the reservation only when the
							// reservation is the sole link given.
							if ((pReserID > 0) && (mContactID <= 0) && (pAccntID <= 0)) {
								mContactID = SdhReservation.GetContactID(pReserID);
							}
						}
					}
					if (mTransactionType == Enums.TransactionTypes.Normal) {
						// A normal line must carry a product, a payment type or a levy, or it is
						// rejected.
						if ((pPaymentID <= 0) && (pProductID <= 0) && (mLevyID <= 0)) {
							return false;
						}
					}

					// The venue is always taken from the active venue, replacing any value already
					// on the object.
					mVenueID = SdlCache.ActiveVenue.VenueID;
					mAccountID = pAccntID;
					mReservationID = pReserID;
					mProductID = pProductID;
					mPaymentTypeID = pPaymentID;
					mIsCashSale = isaCashSale;
					mIsTransferred = isaTransfer;

					// A -1 day-end marker is stored as 0, because these two values go into the
					// insert as raw numbers.
					if (mInHouse_DayEnd == -1) {
						mInHouse_DayEnd = 0;
					}
					if (mDebtors_DayEnd == -1) {
						mDebtors_DayEnd = 0;
					}

					// An existing user is replaced by pUserID only when a cash-up number is set.
					// For example, mUserID 5, pUserID 9 and cash-up 0 keeps 5, while cash-up 3
					// gives 9. With no existing user, pUserID is used.
					if (mUserID > 0) {
						mUserID = (mCashUpNumber > 0) ? pUserID : mUserID;
					} else {
						mUserID = pUserID;
					}

					//add the description to the comments field.
					if (mTransactionType == Enums.TransactionTypes.Normal) {
						// Default comments are filled only when blank. The product's Description
						// is preferred, falling back to its Name when the description is blank.
						// Payment types follow the same rule but are skipped for refunds. If no
						// cached entry matches the id, the comments stay blank.
						if ((mComments == null) || (mComments.Trim().Length == 0)) {
							if (mProductID > 0) {
								foreach (SdhProduct formProduct in SdlCache.Products) {
									if (formProduct.ProductID == mProductID) {
										if ((formProduct.Description == null) || (formProduct.Description.Trim() == "")) {
											mComments = formProduct.Name;
										} else {
											mComments = formProduct.Description;
										}
										break;
									}
								}
							} else if (!isRefund) {
								foreach (SdlPaymentType paymentType in SdlCache.PaymentTypes) {
									if (paymentType.PaymentTypeID == mPaymentTypeID) {
										if ((paymentType.Description == null) || (paymentType.Description.Trim() == "")) {
											mComments = paymentType.Name;
										} else {
											mComments = paymentType.Description;
										}
										break;
									}
								}
							}
						}
					} else {
						//Need to determine what folio type it is
						//If no comments entered then insert the comments
						if ((mComments == null) || (mComments.Trim().Length == 0)) {
							// For non-normal lines with blank comments, expense type 2 gets a
							// commission text naming the reservation, and retained credit
							// deliberately stays blank. Any other expense type is left untouched.
							switch (mExpenseTypeID) {
								case 2:
									mComments = "Commission on Folio " + mReservationID.ToString();
									break;
								case (int)Enums.ExpenseTypes.RetainedCredit:
									break;
							}
						}
					}

					// Runs after the default comment is chosen, so the marker is added to whatever
					// text ended up there. For example, "Coffee" becomes "Coffee (Dbl)".
					if((mProductID > 0) && mIsPOSDouble) {
						Comments += " (Dbl)";
					}

					// When no original reservation is passed, the current reservation stands in as
					// the source.
					if (pOriginalReserID > 0) {
						mOriginalReservationID = pOriginalReserID;
					} else {
						mOriginalReservationID = mReservationID;
					}

					// On ZIMRA, a product line priced above zero but below GetRRPAmount is raised
					// to that amount unless its label is C2. Amount is rebuilt from Quantity and
					// tax is recalculated. For example, UnitPrice 8, rrp 10 and Quantity 3 give
					// UnitPrice 10, Amount 30 and tax computed on 30. TaxLabel goes through a
					// local because a property cannot be passed by ref.
					decimal rrpAmount = GetRRPAmount(ProductID); 
					if (SdlCache.Interfaces.ESDDeviceID == (int)Enums.FiscalDevice.ZIMRA && ProductID > 0 && rrpAmount > UnitPrice && UnitPrice > 0) {
						if (TaxLabel != Enums.TaxLabels.C2.ToString()) {
							UnitPrice = rrpAmount;
							Amount = rrpAmount * Quantity;
							string tempTaxLabel = TaxLabel;
							bool isTwoHundred;
							mTax1 = CalcTax(Amount, Tax1ID, ProductID, RateNameID, DateEffective, out isTwoHundred, ref tempTaxLabel, Quantity);
							TaxLabel = tempTaxLabel;
						}
					}

					// Cleared first so a levy list from an earlier save of this object is never
					// reused.
					mLevyTrans = null;
					if (mTransactionType == Enums.TransactionTypes.Normal && !isRefund) {
						// Levies are generated only for normal, non-refund product lines that are
						// not cancellations and not excluded. The amount and tax fields go by ref,
						// so the generator can adjust them for the levy portion.
						if (!pExcludeLevies && mProductID > 0 && CancelTransactionID <= 0) {
							//Generate levy transactions here and return a list of SdhTransaction items.
							mLevyTrans = GenerateLevyTrans(this, ref mAmount, ref mTax1);
						}

						// Payment lines are stored as negatives. A positive payment amount and its
						// tax are flipped, for example 100 becomes -100. Cancelled, transferred
						// and online-commission payments are left as they are, as is any call with
						// pCheckNegative false. Amounts that are already negative are not touched.
						if (pCheckNegative && mPaymentTypeID > 0 && mAmount > 0M && !IsCancelled && !mIsTransferred && PaymentTypeID != (int)Enums.PaymentTypes.OnlineCommission) {
							mAmount = -mAmount;
							mTax1 = -mTax1;
						}
					}

				} else {
					// An opening balance skips every check above, but it must already carry an
					// account in the field. The pAccntID parameter is not used on this path.
					if (mAccountID > 0) {
						mIsOpenBalance = true;
					} else {
						return false;
					}
				}

				// ZIMRA tax exemption applies only to non-payment lines not already labelled C2.
				// The tax is taken out of the amount when the tab, or else the account, or else
				// the contact has a BuyerLPONumber. For example, Amount 115 with tax 15 becomes
				// Amount 100, tax 0 and label C2. The tab is checked first; the contact is checked
				// only when there is no account.
				if (SdlCache.Interfaces.ESDDeviceID == (int)Enums.FiscalDevice.ZIMRA) {
					// Snapshot used below to measure how much tax the exemption removed.
					decimal amountBeforeExemption = mAmount;
					if (TaxLabel != Enums.TaxLabels.C2.ToString() && PaymentTypeID <= 0) {
						bool isTabExempt = false;
						if (PosTabID > 0) {
							// The tab test only requires the number to be non-null, while the
							// account and contact tests also reject an empty string.
							if (SBase.Utils.CountRows("SdPosTabs", " WHERE BuyerLPONumber IS NOT NULL AND PosTabID=" + PosTabID.ToString()) > 0) {
								mAmount -= mTax1;
								mTax1 = 0;
								Tax1Perc = 0;
								TaxLabel = Enums.TaxLabels.C2.ToString();
								isTabExempt = true;
							}
						}

						// Account and contact are consulted only when the tab did not already
						// exempt the line, so the tax is never removed twice.
						if (!isTabExempt) {
							if (mAccountID > 0) {
								if (SBase.Utils.CountRows(SdlCache.GetSharedTableName("SdAccounts"), " WHERE BuyerLPONumber IS NOT NULL AND BuyerLPONumber <> '' AND AccountID=" + mAccountID.ToString()) > 0) {
									mAmount -= mTax1;
									mTax1 = 0;
									Tax1Perc = 0;
									TaxLabel = Enums.TaxLabels.C2.ToString();
								}
							} else if (mContactID > 0) {
								if (SBase.Utils.CountRows(SdlCache.GetSharedTableName("SdContacts"), " WHERE BuyerLPONumber IS NOT NULL AND BuyerLPONumber <> '' AND ContactID=" + mContactID.ToString()) > 0) {
									mAmount -= mTax1;
									mTax1 = 0;
									Tax1Perc = 0;
									TaxLabel = Enums.TaxLabels.C2.ToString();
								}
							}
						}
					}

					// For product lines, the entered amount is restored less any exempted tax,
					// which undoes the RRP raise for storage. For example, original 24 raised to
					// 30 with 4.5 tax exempted gives Amount 19.5. Levy amounts are then taken off
					// and UnitPrice is recomputed, so 24 with a levy of 2 and Quantity 2 gives 22
					// and a UnitPrice of 11.
					if (SdlCache.Interfaces.ESDDeviceID == (int)Enums.FiscalDevice.ZIMRA && ProductID > 0) {
						Amount = originalAmount - (amountBeforeExemption - mAmount); //keeps the tax taken off a tax-exempt tab, account or contact
						UnitPrice = originalUnitPrice;

						if (!SdlCache.ListIsNullOrEmpty(mLevyTrans)) {
							for (int i = 0; i < mLevyTrans.Count; i++) {
								Amount -= mLevyTrans[i].Amount;
							}
							UnitPrice = Quantity > 0 ? Amount / Quantity : Amount;
						}
					}
				}

				string vsql;
				DbTransaction tDBT = null;
				// Assigned before the insert so the row's TerminalID column carries it; the levy
				// save later receives the same value.
				TerminalID = getRevenueAllocationID();
			    using (IDatabase dbHandler = DatabaseHandler.GetDatabaseHandler()) {
	                try {
	                    // Stays -1 until the sequence returns an id, so a failure before that
	                    // point leaves no id on the object.
	                    mTransactionID = -1;
	                    mDateCreated = pDateCreated;

	                    bool isNonAccommodation = SdhProducts.IsNonAccommodation(mProductID);
	                    // Accommodation product lines keep only the date part of DateEffective.
	                    // Non-accommodation products and lines with no product keep the time.
	                    if (mProductID > 0 && !isNonAccommodation) {
	                        mDateEffective = new DateTime(mDateEffective.Year, mDateEffective.Month, mDateEffective.Day);
	                    }

	                    //Set the rate type.
	                    mRateType = (int)SdhMonthRates.GetRateType(
						                    mDateEffective,
						                    mRateNameID,
						                    SdhProducts.GetProductTypeID(mProductID),
						                    ReservationID);

	                    // The insert runs inside this database transaction; it is committed on
	                    // success and rolled back in the catch.
	                    tDBT = dbHandler.BeginTransaction();
	                    if (pIsQuote) {
	                        // Quotes use their own table and sequence, and the reservation id
	                        // fills the QuoteID column. From PosTabID onward, both tables share
	                        // the same column list.
	                        mTransactionID = SdlSequence.GetNextValue("SdQuoteTransactions");

	                        vsql = "INSERT INTO SdQuoteTransactions (" +
	                                "QuoteTransactionID," +
	                                "QuoteID,";
	                    } else {
	                        mTransactionID = SdlSequence.GetNextValue("SdTransactions");

	                        vsql = "INSERT INTO SdTransactions (" +
	                                "TransactionID," +
	                                "ReservationID,";
	                    }

	                    // A quantity of zero or less becomes 1 so the division cannot fail. For
	                    // example, quantity 0 with amount 50 gives quantity 1 and unit price 50.
	                    if (mQuantity <= 0) {
	                        mQuantity = 1;
	                    }

	                    // Recomputed from the final amount, overriding any UnitPrice set above.
	                    // For example, -100 over quantity 4 gives -25.
	                    mUnitPrice = mAmount / mQuantity;

	                    // The percentage comes from the final tax and amount, after exemption,
	                    // levies and sign flip.
	                    mTax1Perc = calcTaxPercentage(mTax1, mAmount);

	                    // The column list and the VALUES list must stay in the same order, so a
	                    // new column needs both entries. Money and dates go through @ parameters
	                    // and Tax1Perc is formatted with the invariant culture. Adults below zero
	                    // are written as 0 except -2, which is kept; negative child counts are
	                    // written as 0.
	                    vsql = vsql + "PosTabID," +
	                                    "VenueID," +
	                                    "ProductID," +
	                                    "UserID," +
	                                    "AccountID," +
	                                    "ContactID," +
	                                    "TransferedFrom_ReservationID," +
	                                    "Original_AccountID," +
	                                    "BankDate," +
	                                    "DateCreated," +
	                                    "DateEffective," +
	                                    "DateChanged," +
	                                    "ExportDate," +
	                                    "ChangeReason," +
	                                    "Comments," +
	                                    "Quantity," +
	                                    "Amount," +
	                                    "InvRecp," +
	                                    "IsCashSale," +
	                                    "IsTransferred," +
	                                    "IsIncome," +
	                                    "PaymentTypeID," +
	                                    "Tax1_TaxID," +
	                                    "Tax1," +
	                                    "Tomsa_TransactionID," +
	                                    "Comm_TransactionID," +
	                                    "Package_RateNameID," +
	                                    "CreditNoteID," +
	                                    "Refund_TransactionID," +
	                                    "LevyID," +
	                                    "ExpenseTypeID," +
	                                    "CommissionPaid," +
	                                    "IsOpenBalance," +
	                                    "Change_UserID," +
	                                    "Conf_ReservationID," +
	                                    "IsPOSPrinted," +
	                                    "POSComment," +
	                                    "Cancel_TransactionID," +
	                                    "UnitPrice," +
	                                    "Tax1Perc," +
	                                    "CRSPaymentNo," +
	                                    "CRSChargeNo," +
	                                    "POSRevenueID," +
	                                    "TipPaid," +
	                                    "TipPaid_TransactionID," +
	                                    "PackageGroupID," +
	                                    "POSReceipt," +
	                                    "Tip_UserID," +
	                                    "Tip_TransactionID," +
	                                    "Adults," +
	                                    "Child1," +
	                                    "Child2," +
	                                    "Child3," +
	                                    "ForexCurrencyID," +
	                                    "ForexAmount," +
	                                    "ForexExchangeRate," +
	                                    "ForexSymbol," +
	                                    "Change_TransactionID," +
	                                    "LevySource_TransactionID," +
	                                    "RateNameID," +
	                                    "CRS_TransactionID," +
	                                    "CRS_DateCreated," +
	                                    "POSTerminalIDs," +
	                                    "SalesDepartmentID," +
	                                    "StorageAreaID," +
	                                    "StockUpdated," +
	                                    "StockExcluded," +
	                                    "Room_ProductID," +
	                                    "CostPrice," +
	                                    "IsPrePaid," +
	                                    "CreditNote_InvoiceID," +
	                                    "WriteOff_InvoiceID," +
	                                    "IsLongStay," +
	                                    "CashChangeAmount," +
	                                    "Modifier_TransactionID," +
	                                    "CategoryID," +
	                                    "AmountInclLevies," +
	                                    "ConsumedIndicator," +
	                                    "PayoutReason," +
	                                    "ChargedByUserID," +
	                                    "HasBeenPlated," +
	                                    "Barcode," +
	                                    "CreditCardReference," +
	                                    "Originator_UserID," +
	                                    "Debtors_DayEnd," +
	                                    "InHouse_DayEnd," +
	                                    "IsPOSDouble," +
	                                    "POSRateRuleID," +
	                                    "TerminalID," +
	                                    "ModifierRuleID," +
	                                    "ModifierExpenseTranID," +
	                                    "PosRuleCategoryID," +
	                                    "ProcessMessage," +
	                                    "PromotionalValue," +
	                                    "MealCategoryTimeID," +
	                                    "POSRateRuleLinkID," +
	                                    "RecipeCredit_TransactionID," +
	                                    "RecipeExclusions," +
	                                    "IsStockProcessed," +
	                                    "ZapperID," +
	                                    "ESDVerificationCode," +
	                                    "RetainedCreditSource_TransactionID," +
	                                    "RateType," +
	                                    "TaxLabel" +
	                                  ") VALUES (" +
	                                    SBase.Utils.SQLSetIdStr(mTransactionID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mReservationID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mPosTabID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mVenueID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mProductID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mUserID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mAccountID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mContactID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mOriginalReservationID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mOriginalAccountID) + "," +
	                                    "@BankDate," +
	                                    "@DateCreated," +
	                                    "@DateEffective," +
	                                    "@DateChanged," +
	                                    "@ExportDate," +
	                                    Tables.SQLString("SdTransactions", "ChangeReason", mChangeReason, true) + "," +
	                                    Tables.SQLString("SdTransactions", "Comments", mComments, true) + "," +
	                                    mQuantity.ToString() + "," +
	                                    "@Amount," +
	                                    Tables.SQLString("SdTransactions", "InvRecp", mInvRecp, true) + "," +
	                                    DatabaseHandler.SQLBoolean(mIsCashSale) + "," +
	                                    DatabaseHandler.SQLBoolean(mIsTransferred) + "," +
	                                    DatabaseHandler.SQLBoolean(mTransactionType == Enums.TransactionTypes.Income) + "," +
	                                    SBase.Utils.SQLSetIdStr(mPaymentTypeID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mTax1ID) + "," +
	                                    "@Tax1," +
	                                    SBase.Utils.SQLSetIdStr(mTomsaTransID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mCommTransID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mPackageID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mCreditNoteID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mRefundID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mLevyID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mExpenseTypeID) + "," +
	                                    DatabaseHandler.SQLBoolean(mCommissionPaid) + "," +
	                                    DatabaseHandler.SQLBoolean(mIsOpenBalance) + "," +
	                                    SBase.Utils.SQLSetIdStr(mChangeByUserID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mConfResID) + "," +
	                                    DatabaseHandler.SQLBoolean(mIsPOSPrinted) + "," +
	                                    Tables.SQLString("SdTransactions", "POSComment", mPOSComment, true) + "," +
	                                    SBase.Utils.SQLSetIdStr(mCancelTransactionID) + "," +
	                                    "@UnitPrice," +
	                                    mTax1Perc.ToString(CultureInfo.InvariantCulture) + "," +
	                                    SBase.Utils.SQLSetIdStr(mCRSPaymentNo) + "," +
	                                    SBase.Utils.SQLSetIdStr(mCRSChargeNo) + "," +
	                                    SBase.Utils.SQLSetIdStr(mPOSRevenueID) + "," +
	                                    DatabaseHandler.SQLBoolean(mTipPaid) + "," +
	                                    SBase.Utils.SQLSetIdStr(mTipPaid_TransactionID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mPackageGroupID) + "," +
	                                    Tables.SQLString("SdTransactions", "POSReceipt", mPOSReceipt, true) + "," +
	                                    SBase.Utils.SQLSetIdStr(mTip_UserID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mTip_TransactionID) + "," +
	                                    ((mAdults < 0 && mAdults != -2) ? 0 : mAdults).ToString() + "," +
	                                    ((mChild1 < 0) ? 0 : mChild1).ToString() + "," +
	                                    ((mChild2 < 0) ? 0 : mChild2).ToString() + "," +
	                                    ((mChild3 < 0) ? 0 : mChild3).ToString() + "," +
	                                    SBase.Utils.SQLSetIdStr(mForexCurrencyID) + "," +
	                                    "@ForexAmount," +
	                                    "@ForexExchangeRate," +
	                                    Tables.SQLString("SdTransactions", "ForexSymbol", mForexSymbol, true) + "," +
	                                    SBase.Utils.SQLSetIdStr(mChangeTransactionID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mLevySource_TransactionID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mRateNameID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mCRS_TransactionID) + "," +
	                                    "@CRS_DateCreated," +
	                                    SBase.Utils.SQLString(mPOSTerminalID, true) + "," +
	                                    SBase.Utils.SQLSetIdStr(mSalesDepartmentID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mStorageAreaID) + "," +
	                                    DatabaseHandler.SQLBoolean(mStockUpdated) + "," +
	                                    DatabaseHandler.SQLBoolean(mStockExcluded) + "," +
	                                    SBase.Utils.SQLSetIdStr(mRoom_ProductID) + "," +
	                                    "@CostPrice," +
	                                    DatabaseHandler.SQLBoolean(mIsPrePaid) + "," +
	                                    SBase.Utils.SQLSetIdStr(mCreditNote_InvoiceID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mWriteOff_InvoiceID) + "," +
	                                    DatabaseHandler.SQLBoolean(mIsLongStay) + "," +
	                                    "@CashChangeAmount," +
	                                    SBase.Utils.SQLSetIdStr(mModifier_TransactionID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mCategoryID) + "," +
	                                    "@AmountInclLevies," +
	                                    DatabaseHandler.SQLBoolean(mConsumedIndicator) + "," +
	                                    SBase.Utils.SQLString(mPayoutReason, true) + "," +
	                                    SBase.Utils.SQLSetIdStr(mChargedByUserID) + "," +
	                                    DatabaseHandler.SQLBoolean(mHasBeenPlated) + "," +
	                                    SBase.Utils.SQLString(mBarcode, true) + "," +
	                                    SBase.Utils.SQLString(mCreditCardReference, true) + "," +
	                                    SBase.Utils.SQLSetIdStr(mOriginator_UserID) + "," +
	                                    mDebtors_DayEnd.ToString() + "," +
	                                    mInHouse_DayEnd.ToString() + "," +
	                                    DatabaseHandler.SQLBoolean(mIsPOSDouble) + "," +
	                                    SBase.Utils.SQLSetIdStr(mPOSRateRuleID) + "," +
	                                    SBase.Utils.SQLString(mTerminalID, true) + "," +
	                                    SBase.Utils.SQLSetIdStr(mModifierRuleID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mModifierExpenseTranID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mPosRuleCategoryID) + "," +
	                                    SBase.Utils.SQLString(mProcessMessage, true) + "," +
	                                    "@PromotionalValue," +
	                                    SBase.Utils.SQLSetIdStr(mMealCategoryTimeID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mPOSRateRuleLinkID) + "," +
	                                    SBase.Utils.SQLSetIdStr(RecipeCredit_TransactionID) + "," +
	                                    "@RecipeExclusions," +
	                                    "@IsStockProcessed," +
	                                    SBase.Utils.SQLString(ZapperID, true) + "," +
	                                    SBase.Utils.SQLString(ESDVerificationCode, true) + "," +
	                                    SBase.Utils.SQLSetIdStr(RetainedCreditSource_TransactionID) + "," +
	                                    SBase.Utils.SQLSetIdStr(mRateType) + "," +
	                                    SBase.Utils.SQLString(TaxLabel, true) +
	                                  ")";

	                    // The command is bound to the open database transaction. Every @
	                    // placeholder in the statement needs a matching AddParameter call below.
	                    dbHandler.CreateCommand(vsql, tDBT);

	                    // Non-payment lines get the current time as bank date, while payments keep
	                    // their own mBankDate.
	                    if (pPaymentID <= 0) {
	                        dbHandler.AddParameter("@BankDate", DbType.DateTime, DateTime.Now, ParameterDirection.Input);
	                    } else {
	                        dbHandler.AddParameter("@BankDate", DbType.DateTime, mBankDate, ParameterDirection.Input);
	                    }

	                    dbHandler.AddParameter("@DateCreated", DbType.DateTime, mDateCreated, ParameterDirection.Input);
	                    dbHandler.AddParameter("@DateEffective", DbType.DateTime, mDateEffective, ParameterDirection.Input);
	                    dbHandler.AddParameter("@DateChanged", DbType.DateTime, mDateChanged, ParameterDirection.Input);
	                    // A new row always starts with no export date.
	                    dbHandler.AddParameter("@ExportDate", DbType.DateTime, DBNull.Value, ParameterDirection.Input);
	                    dbHandler.AddParameter("@Amount", DbType.Currency, mAmount, ParameterDirection.Input);
	                    dbHandler.AddParameter("@Tax1", DbType.Currency, mTax1, ParameterDirection.Input);
	                    dbHandler.AddParameter("@AmountInclLevies", DbType.Currency, mAmountInclLevies, ParameterDirection.Input);
	                    dbHandler.AddParameter("@UnitPrice", DbType.Currency, mUnitPrice, ParameterDirection.Input);
	                    dbHandler.AddParameter("@ForexAmount", DbType.Currency, mForexAmount, ParameterDirection.Input);
	                    dbHandler.AddParameter("@ForexExchangeRate", DbType.Currency, mForexExchangeRate, ParameterDirection.Input);
	                    dbHandler.AddParameter("@CRS_DateCreated", DbType.DateTime, mCRS_DateCreated, ParameterDirection.Input);
	                    dbHandler.AddParameter("@CostPrice", DbType.Currency, mCostPrice, ParameterDirection.Input);
	                    dbHandler.AddParameter("@CashChangeAmount", DbType.Currency, mCashChangeAmount, ParameterDirection.Input);
	                    dbHandler.AddParameter("@PromotionalValue", DbType.Currency, PromotionalValue, ParameterDirection.Input);
	                    dbHandler.AddParameter("@IsStockProcessed", DbType.Boolean, IsStockProcessed, ParameterDirection.Input);

	                    // The exclusion list is stored as comma-joined text, for example [3, 7]
	                    // becomes "3,7". An empty list stores an empty string.
	                    string recipeExclusions = "";
	                    if (RecipeExclusions.Count > 0) {
	                        recipeExclusions = string.Join(",", RecipeExclusions.Select(x => x.ToString()).ToArray());      
	                    }

	                    dbHandler.AddParameter("@RecipeExclusions", DbType.String, SBase.Utils.SQLStringPar(recipeExclusions, true), ParameterDirection.Input);

	                    // Saved is true only when the insert reports an affected row; the commit
	                    // follows either way.
	                    Saved = dbHandler.ExecuteNonQuery() > 0;

	                    tDBT.Commit();
	                } catch (Exception e) {
	                    // tDBT is still null if the failure came before BeginTransaction, for
	                    // example in the rate type lookup, so there is nothing to roll back.
	                    if (tDBT != null) {
	                        tDBT.Rollback();
	                    }
	                    SBase.Utils.WriteLog(e, SBase.Utils.LogType.Error);
	                    // The outer catch logs and wraps this exception a second time.
	                    throw new Exception("Error saving transactions", e);
	                }
	            }
				//update the receipt's id if there is a receipt
				if (!pIsQuote && !IsCancelled && !isRefund && (mPaymentTypeID > 0)) {
	                string comments = "Payment Receipt on Folio " + mReservationID.ToString();
					//do receipt book keeping
					SdhReceipts tReceipts = new SdhReceipts();
					tReceipts.Comments = comments;
					tReceipts.ReceiptID = mReceiptID;
					tReceipts.TransactionID = mTransactionID;

					tReceipts.Save(pUserID);

					// When the line had no receipt yet, the id assigned by Save is adopted and
					// written back to the stored row.
					if (mReceiptID <= 0) {
						this.mReceiptID = tReceipts.ReceiptID;
	                    updateReceiptID(tReceipts.ReceiptID);
					}
				}

				// Balances are refreshed for the reservation on every path that reaches this
				// point, including quotes and cash sales.
				UpdateBalances(mReservationID); //update guest balance
				
				// Correspondence is sent only after a row was actually inserted.
				if (Saved)
				{
					// Automate web correspondence
					AutomateWebCorrespondence.DoAutomatedCorrespondence(Enums.AutomatedCorrespondenceType.Transactions, -1, ReservationID, this, false);
				}


				// Levy lines are saved after the parent so they can reference its new
				// mTransactionID and the same terminal.
				if (!pExcludeLevies && Saved) {
					saveLevyTransactions(mTransactionID, isaCashSale, pIsQuote, pUserID, mTerminalID);
				}

				// Change-tracking flags are cleared only after the save steps complete; an
				// exception leaves them as they were.
				ValueChanged = false;
				FromSplit = false;

				// Expense type attributed to retained credits to expense account
				if (mAmount > 0 && mReservationID > 0 && mExpenseTypeID == (int)SBase.Enums.ExpenseTypes.RetainedCredit) {
					int retainedCreditExpenseAccount = mAccountID <= 0 ? SdlCache.ActiveVenue.AccountID : mAccountID;
					SdhTransaction mTran = new SdhTransaction(SBase.Enums.TransactionTypes.Expense);
					mTran.Initialise(SBase.Enums.TransactionTypes.Expense);

					mTran.Amount = mAmount * -1;
					mTran.AccountID = retainedCreditExpenseAccount;
					mTran.OriginalAccountID = retainedCreditExpenseAccount;
					mTran.ReservationID = -1;
					mTran.ExpenseTypeID = mExpenseTypeID;
					mTran.TerminalID = mTerminalID;
					mTran.DateEffective = DateTime.Now;
					mTran.Comments = SdlExpenseTypes.GetExpenseTypeDescription(mExpenseTypeID) + " - (" + mReservationID.ToString() + " - " + SdhReservation.GetGuestName(mReservationID) + ")";
					mTran.RetainedCreditSource_TransactionID = TransactionID;
					mTran.ConfResID = -1;
					mTran.SaveResTran(pUserID, true);
				}
			} catch (Exception ex) {
				// Catches failures from every step after the checks, including the already-wrapped
				// insert error.
				SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
				throw new Exception("Error saving transactions", ex);
			}

			// Returns false for every early exit and when the insert affected no rows.
			return Saved;
		}
		
		#endregion



		#region POS utility function

        /// <remarks>
        /// Gets the revenue group of the POS terminal
        /// the transaction was captured on.
        /// </remarks>
		private int GetPosRevenueID() {
			// Returns 0 when no terminal matches, and the last row's RevGroup when several do.
			int iPosTerminalId = 0;
			DataSet tPosTerminals = new DataSet(); 
            using (IDatabase DBHandler = DatabaseHandler.GetDatabaseHandler()) {
				// The subquery reads POSTerminalIDs from the stored row by TransactionID, so this
				// only finds a value after the transaction has been saved.
				string query = "SELECT RevGroup FROM SdPosTerminals WHERE TerminalNo = (SELECT POSTerminalIDs FROM SdTransactions WHERE TransactionID = " + this.TransactionID.ToString() + ")";
				DBHandler.CreateCommand(query, null);
				using(DbDataAdapter DBAdapter = DBHandler.CreateAdapter())
					DBAdapter.Fill(tPosTerminals);
			}

			DataTable tPosTerminalsTable = new DataTable();
			// Fill puts the single result set in the first table of the DataSet.
			if((tPosTerminals != null) && (tPosTerminals.Tables != null))
			    tPosTerminalsTable = tPosTerminals.Tables[0];
			
			if(tPosTerminalsTable.Rows != null)
				foreach(DataRow row in tPosTerminalsTable.Rows) {
					// Each row overwrites the previous value, so only the last row's RevGroup is
					// kept.
					iPosTerminalId = Convert.ToInt32(row[0]);
				}
			
			return iPosTerminalId;
		}

		#endregion
	}
}
