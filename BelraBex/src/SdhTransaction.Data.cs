/*
 * Holds one transaction row as private fields behind property wrappers, together with the pricing
 * and save helpers its save path uses. SaveResTran passes the object's current link ids and flags
 * on to saveTranQuote. The levy helpers split a gross amount into the charge itself and one
 * transaction per product levy, and those levy transactions are saved afterwards, each pointing
 * back at the charge. CancelAllTransactions reverses every open row of a reservation by copying it
 * with the amount and tax negated, and UpdateBalances then sums only the rows that are not part of
 * a cancelled pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SBase;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex {
	/// <summary>
	/// A transaction's data (one row of SdTransactions) and the helpers its save uses
	/// </summary>
	public partial class SdhTransaction {
		/// <summary>
		/// The field initialisers are the reset values: Initialise copies every field from a blank
		/// object, so each field's initialiser decides what a cleared transaction holds.
		/// </summary>
		private Enums.TransactionTypes mTransactionType;
		private int mTransactionID = -1;
		private int mReservationID = -1;
		private int mOriginalReservationID = -1;
		private int mVenueID = -1;
		private int mAccountID = -1;
		private int mOriginalAccountID = -1;
		private int mContactID = -1;
		private int mProductID = -1;
		private int mPaymentTypeID = -1;
		private int mUserID = -1;
		private int mPosTabID = -1;
		private int mLevyID = -1;
		private int mExpenseTypeID = -1;
		private int mCashUpNumber = -1;
		private int mInHouse_DayEnd = -1;
		private int mDebtors_DayEnd = -1;
		private int mRateType = -1;
		private int mRateNameID = -1;
		/// <summary>
		/// A new transaction counts one unit.
		/// </summary>
		private int mQuantity = 1;
		private int mTax1ID = -1;
		private int mTomsaTransID = -1;
		private int mCommTransID = -1;
		private int mPackageID = -1;
		private int mCreditNoteID = -1;
		private int mRefundID = -1;
		private int mChangeByUserID = -1;
		private int mConfResID = -1;
		private int mCancelTransactionID = -1;
		private int mCRSPaymentNo = -1;
		private int mCRSChargeNo = -1;
		private int mPOSRevenueID = -1;
		private int mTipPaid_TransactionID = -1;
		private int mPackageGroupID = -1;
		private int mTip_UserID = -1;
		private int mTip_TransactionID = -1;
		private int mAdults;
		private int mChild1;
		private int mChild2;
		private int mChild3;
		private int mForexCurrencyID = -1;
		private int mChangeTransactionID = -1;
		private int mLevySource_TransactionID = -1;
		private int mCRS_TransactionID = -1;
		private int mSalesDepartmentID = -1;
		private int mStorageAreaID = -1;
		private int mRoom_ProductID = -1;
		private int mCreditNote_InvoiceID = -1;
		private int mWriteOff_InvoiceID = -1;
		private int mModifier_TransactionID = -1;
		private int mCategoryID = -1;
		private int mChargedByUserID = -1;
		private int mOriginator_UserID = -1;
		private int mPOSRateRuleID = -1;
		private int mModifierRuleID = -1;
		private int mModifierExpenseTranID = -1;
		private int mPosRuleCategoryID = -1;
		private int mMealCategoryTimeID = -1;
		private int mPOSRateRuleLinkID = -1;
		private int mReceiptID = -1;
		private decimal mAmount;
		private decimal mUnitPrice;
		private decimal mTax1;
		private float mTax1Perc;
		private decimal mForexAmount;
		private decimal mForexExchangeRate;
		private decimal mCostPrice;
		private decimal mCashChangeAmount;
		private decimal mAmountInclLevies;
		private bool mIsCashSale;
		private bool mIsTransferred;
		private bool mIsPOSDouble;
		private bool mIsOpenBalance;
		private bool mCommissionPaid;
		private bool mIsPOSPrinted;
		private bool mTipPaid;
		private bool mStockUpdated;
		private bool mStockExcluded;
		private bool mIsPrePaid;
		private bool mIsLongStay;
		private bool mConsumedIndicator;
		private bool mHasBeenPlated;
		private string mComments = "";
		private string mChangeReason = "";
		private string mInvRecp = "";
		private string mPOSComment = "";
		private string mPOSReceipt = "";
		private string mForexSymbol = "";
		private string mPOSTerminalID = "";
		private string mPayoutReason = "";
		private string mBarcode = "";
		private string mCreditCardReference = "";
		private string mTerminalID = "";
		private string mProcessMessage = "";
		/// <summary>
		/// These dates take the time the blank object is built, so a call to Initialise moves them
		/// to the moment of the reset.
		/// </summary>
		private DateTime mDateCreated = DateTime.Now;
		private DateTime mDateEffective = DateTime.Now;
		private DateTime mBankDate = DateTime.Now;
		private DateTime mDateChanged = DateTime.Now;
		private DateTime mCRS_DateCreated = DateTime.Now;
		/// <summary>
		/// Levy transactions that belong to this charge. saveLevyTransactions does nothing while
		/// this is null or empty.
		/// </summary>
		private List<SdhTransaction> mLevyTrans;

		/// <summary>
		/// A transaction with no type given is a Normal one.
		/// </summary>
		public SdhTransaction() : this(Enums.TransactionTypes.Normal) { }

		public SdhTransaction(Enums.TransactionTypes pTransactionType) {
			Initialise(pTransactionType);
		}

		/// <summary>
		/// Builds an object that holds only its field initialisers and never calls Initialise.
		/// Initialise uses it as a template, and the bool exists only to give this constructor a
		/// distinct signature.
		/// </summary>
		private SdhTransaction(bool pBlank) { }

		/// <summary>Clears every value back to a new transaction of the given type.</summary>
		public void Initialise(Enums.TransactionTypes pTransactionType) {
			// Every instance field, public or private, is copied from the blank, including the
			// backing fields of the auto-properties. This means RecipeExclusions receives the
			// blank's new list, and flags such as Saved go back to false.
			SdhTransaction blank = new SdhTransaction(true);
			foreach (FieldInfo field in typeof(SdhTransaction).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				field.SetValue(this, field.GetValue(blank));
			// The type is set after the copy loop, because the loop would otherwise overwrite it
			// with the enum's default value.
			mTransactionType = pTransactionType;
		}

		public bool Saved { get; set; }
		public bool ValueChanged { get; set; }
		public bool FromSplit { get; set; }
		public decimal PromotionalValue { get; set; }
		public bool IsStockProcessed { get; set; }
		public List<int> RecipeExclusions { get; set; } = new List<int>();
		public int RecipeCredit_TransactionID { get; set; } = -1;
		public int RetainedCreditSource_TransactionID { get; set; } = -1;
		public string ZapperID { get; set; } = "";
		public string ESDVerificationCode { get; set; } = "";
		public string TaxLabel { get; set; } = "";

		public Enums.TransactionTypes TransactionType { get { return mTransactionType; } }
		/// <summary>
		/// Any positive id counts as cancelled, so both -1 and 0 read as not cancelled.
		/// </summary>
		public bool IsCancelled { get { return mCancelTransactionID > 0; } }
		public int TransactionID { get { return mTransactionID; } set { mTransactionID = value; } }
		public int ReservationID { get { return mReservationID; } set { mReservationID = value; } }
		public int OriginalReservationID { get { return mOriginalReservationID; } set { mOriginalReservationID = value; } }
		public int AccountID { get { return mAccountID; } set { mAccountID = value; } }
		public int OriginalAccountID { get { return mOriginalAccountID; } set { mOriginalAccountID = value; } }
		public int ContactID { get { return mContactID; } set { mContactID = value; } }
		public int ProductID { get { return mProductID; } set { mProductID = value; } }
		public int PaymentTypeID { get { return mPaymentTypeID; } set { mPaymentTypeID = value; } }
		public int UserID { get { return mUserID; } set { mUserID = value; } }
		public int PosTabID { get { return mPosTabID; } set { mPosTabID = value; } }
		public int ExpenseTypeID { get { return mExpenseTypeID; } set { mExpenseTypeID = value; } }
		public int RateNameID { get { return mRateNameID; } set { mRateNameID = value; } }
		public int Tax1ID { get { return mTax1ID; } set { mTax1ID = value; } }
		public int CancelTransactionID { get { return mCancelTransactionID; } set { mCancelTransactionID = value; } }
		public int ConfResID { get { return mConfResID; } set { mConfResID = value; } }
		public int ReceiptID { get { return mReceiptID; } }
		public int Quantity { get { return mQuantity; } set { mQuantity = value; } }
		public decimal Amount { get { return mAmount; } set { mAmount = value; } }
		public decimal UnitPrice { get { return mUnitPrice; } set { mUnitPrice = value; } }
		public decimal Tax1 { get { return mTax1; } set { mTax1 = value; } }
		public float Tax1Perc { get { return mTax1Perc; } set { mTax1Perc = value; } }
		public string Comments { get { return mComments; } set { mComments = value; } }
		public string TerminalID { get { return mTerminalID; } set { mTerminalID = value; } }
		public DateTime DateEffective { get { return mDateEffective; } set { mDateEffective = value; } }
		public DateTime BankDate { get { return mBankDate; } set { mBankDate = value; } }
		public DateTime CRS_DateCreated { get { return mCRS_DateCreated; } set { mCRS_DateCreated = value; } }
		public int CRS_TransactionID { get { return mCRS_TransactionID; } set { mCRS_TransactionID = value; } }
		public string CreditCardReference { get { return mCreditCardReference; } set { mCreditCardReference = value; } }
		public int VenueID { get { return mVenueID; } set { mVenueID = value; } }
		public int PackageID { get { return mPackageID; } set { mPackageID = value; } }
		public int Adults { get { return mAdults; } set { mAdults = value; } }
		public int Child1 { get { return mChild1; } set { mChild1 = value; } }
		public int Child2 { get { return mChild2; } set { mChild2 = value; } }
		public int Child3 { get { return mChild3; } set { mChild3 = value; } }
		public decimal AmountInclLevies { get { return mAmountInclLevies; } set { mAmountInclLevies = value; } }

		/// <summary>Saves the transaction on its reservation, contact or account.</summary>
		public bool SaveResTran(int pUserID, bool pExcludeLevies = false) {
			// Saves as a real transaction rather than a quote, dated now, with the object's own
			// account, reservation, product and payment type. The cancelled and refund flags come
			// from whether those link ids are positive, and the user is taken from pUserID, not
			// from UserID.
			return saveTranQuote(false, DateTime.Now, mAccountID, mReservationID, mOriginalReservationID, mProductID, mPaymentTypeID,
			                     mIsCashSale, mCancelTransactionID > 0, mIsTransferred, mRefundID > 0, pUserID, pExcludeLevies);
		}

		/// <summary>The product's recommended retail price.</summary>
		private decimal GetRRPAmount(int pProductID) {
			SdhProduct product = SdhProducts.Get(pProductID);
			// An unknown product has an RRP of 0.
			return product == null ? 0 : product.RRP;
		}

		/// <summary>The tax included in an amount, at the tax's rate (the product's tax when none is given).</summary>
		private decimal CalcTax(decimal pAmount, int pTaxID, int pProductID, int pRateNameID, DateTime pDate, out bool pIsTwoHundred, ref string pTaxLabel, int pQuantity) {
			// This is always false on return from this method.
			pIsTwoHundred = false;
			// A tax id of zero or less falls back to the product's tax. An unknown product gives
			// -1, which then yields no tax.
			if (pTaxID <= 0) pTaxID = SdhProducts.GetProductTaxID(pProductID);
			Structs.TaxInfo tax = SdlCache.GetTaxInfo(pTaxID);
			// A tax whose id is not positive counts as none: 0 is returned and pTaxLabel keeps
			// whatever value it already had.
			if (tax.mTaxID <= 0) return 0;
			pTaxLabel = tax.mTaxLabel;
			// Extracts the tax already included in a gross amount as amount × rate / (100 + rate).
			// For example, 115.00 at 15% gives 115 × 15 / 115 = 15.00. The result is rounded to 2
			// places, with midpoints going to even.
			return Math.Round(pAmount * (decimal)tax.mPercentage / (100 + (decimal)tax.mPercentage), 2);
		}

		private static float calcTaxPercentage(decimal pTax, decimal pAmount) {
			// Reverses the tax calculation above, giving the percentage as tax / (amount − tax) ×
			// 100. For example, a tax of 15 on 115 gives 15 / 100 × 100 = 15. A net amount of zero
			// returns 0 instead of dividing by zero.
			if (pAmount - pTax == 0) return 0;
			return (float)Math.Round(pTax / (pAmount - pTax) * 100, 2);
		}

		/// <summary>The terminal the transaction is allocated to: its own, else this program's.</summary>
		private string getRevenueAllocationID() {
			// A null or empty terminal id falls back to this workstation's TerminalNo.
			return string.IsNullOrEmpty(mTerminalID) ? SdlCache.ActiveTerminal.TerminalNo : mTerminalID;
		}

		/// <summary>
		/// One transaction per levy of the product. The levies are part of the amount charged,
		/// so the charge keeps the amount less its levies and the tax on that amount.
		/// </summary>
		private static List<SdhTransaction> GenerateLevyTrans(SdhTransaction pSource, ref decimal pAmount, ref decimal pTax) {
			List<SdhTransaction> levyTrans = new List<SdhTransaction>();
			// Every levy is a percentage of the original gross, not of what remains after earlier
			// levies. For example, a gross of 110 with two 5% levies gives 5.50 each and leaves
			// 99.00 for the charge.
			decimal gross = pAmount;
			foreach (SdlLevy levy in SdhProducts.GetLevies(pSource.mProductID)) {
				// Each levy transaction takes the source's type, links, user, date and rate name,
				// but its product id stays -1.
				SdhTransaction levyTran = new SdhTransaction(pSource.mTransactionType);
				levyTran.mLevyID = levy.LevyID;
				levyTran.mComments = levy.Name;
				levyTran.mAmount = Math.Round(gross * levy.Percentage / 100, 2);
				levyTran.mReservationID = pSource.mReservationID;
				levyTran.mContactID = pSource.mContactID;
				levyTran.mAccountID = pSource.mAccountID;
				levyTran.mUserID = pSource.mUserID;
				levyTran.mDateEffective = pSource.mDateEffective;
				levyTran.mRateNameID = pSource.mRateNameID;
				levyTrans.Add(levyTran);
				pAmount -= levyTran.mAmount;
			}
			// The tax is scaled by net over gross. Continuing the example, a tax of 14.35 becomes
			// 14.35 × 99 / 110 = 12.915, which rounds to 12.92. A gross of zero leaves the tax
			// unchanged and avoids dividing by zero.
			if (gross != 0) pTax = Math.Round(pTax * pAmount / gross, 2);
			// AmountInclLevies is set only when the product has at least one levy; otherwise it
			// keeps its earlier value.
			if (levyTrans.Count > 0) pSource.mAmountInclLevies = gross;
			return levyTrans;
		}

		private void saveLevyTransactions(int pSourceTransactionID, bool pIsCashSale, bool pIsQuote, int pUserID, string pTerminalID) {
			if (SdlCache.ListIsNullOrEmpty(mLevyTrans)) return;
			foreach (SdhTransaction levyTran in mLevyTrans) {
				// Each levy points at the id the charge was saved under, and takes the terminal id
				// passed in.
				levyTran.mLevySource_TransactionID = pSourceTransactionID;
				levyTran.mTerminalID = pTerminalID;
				// Levies are saved with the charge's creation time and links, with no product or
				// payment type, never flagged as cancelled or refunded, and with true passed for
				// levy exclusion.
				levyTran.saveTranQuote(pIsQuote, mDateCreated, mAccountID, mReservationID, mOriginalReservationID, -1, -1,
				                       pIsCashSale, false, mIsTransferred, false, pUserID, true);
			}
		}

		private void updateReceiptID(int pReceiptID) {
			// Only the database column is written here; the mReceiptID field is left unchanged.
			SdlDB.Execute("UPDATE SdTransactions SET ReceiptID=" + Utils.SQLSetIdStr(pReceiptID) + " WHERE TransactionID=" + mTransactionID.ToString());
		}

		/// <summary>
		/// Cancels each transaction of the reservation that is not cancelled (or only its accommodation and their levies): a reversing
		/// row of the opposite amount is added, and each of the two names the other in Cancel_TransactionID.
		/// </summary>
		public static void CancelAllTransactions(int pReservationID, int pUserID, string pReason, bool pOnlyAccommodation = false, bool pUpdateBalances = true) {
			// Keeps only rows whose source is a transaction on a product of an accommodation type.
			// The source is the row itself, or, for a levy, the charge it came from.
			string accommodation = " AND COALESCE(LevySource_TransactionID, TransactionID) IN (SELECT t.TransactionID FROM SdTransactions t JOIN SdProducts p ON p.ProductID=t.ProductID" +
			                       " JOIN SdProductTypes y ON y.ProductTypeID=p.ProductTypeID WHERE y.IsAccommodation=1)";
			// Only rows with a NULL Cancel_TransactionID are taken. Both originals already
			// cancelled and their reversals are skipped, so running this a second time adds
			// nothing new.
			foreach (int id in SdlDB.Query("SELECT TransactionID FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND ReservationID=" + pReservationID.ToString() + (pOnlyAccommodation ? accommodation : ""), r => r.GetInt32(0))) {
				// The reversal's id is taken from the sequence before the row is copied.
				string reversal = SdlSequence.GetNextValue("SdTransactions").ToString();
				// Copying the whole row through a temporary table keeps every other column
				// identical. The amount and tax are negated so that the pair sums to zero, and
				// ReceiptID is cleared. The table is dropped within the same batch, so the same
				// name can be reused on the next pass of the loop.
				SdlDB.Execute("CREATE TEMPORARY TABLE CancelTran AS SELECT * FROM SdTransactions WHERE TransactionID=" + id + ";" +
				              "UPDATE CancelTran SET TransactionID=" + reversal + ", Amount=-Amount, Tax1=-Tax1, ReceiptID=NULL, Cancel_TransactionID=" + id +
				              ", DateCreated=NOW(), DateChanged=NOW(), ChangeReason=" + Utils.SQLString(pReason, true) + ", Change_UserID=" + Utils.SQLSetIdStr(pUserID) + ";" +
				              "INSERT INTO SdTransactions SELECT * FROM CancelTran; DROP TEMPORARY TABLE CancelTran;" +
				              "UPDATE SdTransactions SET Cancel_TransactionID=" + reversal + " WHERE TransactionID=" + id);
			}
			// Passing false lets the caller recompute the balance later, for example after several
			// changes.
			if (pUpdateBalances) UpdateBalances(pReservationID);
		}

		/// <summary>The reservation's balance: the sum of its transactions that are not cancelled.</summary>
		public static void UpdateBalances(int pReservationID) {
			// An id of zero or less returns without updating anything.
			if (pReservationID <= 0) return;
			// Both rows of a cancelled pair carry Cancel_TransactionID, so neither is counted. For
			// example, charges of 100 and 50 with the 50 cancelled give a balance of 100. With no
			// open rows, COALESCE gives 0.
			SdlDB.Execute("UPDATE SdReservations SET Balance=(SELECT COALESCE(SUM(Amount),0) FROM SdTransactions" +
			              " WHERE ReservationID=" + pReservationID.ToString() + " AND Cancel_TransactionID IS NULL)" +
			              " WHERE ReservationID=" + pReservationID.ToString());
		}
	}
}
