/*
 * Exceptions raised when posting setup is missing or a transaction breaks a business rule. Most
 * take their message from CaptionHelper.GetDisplayText for an ExceptionId, so the text is the
 * localized caption for that id. Some also carry the key, tax code id or default-interface types
 * involved, so a caller can point the user at the setting to fix. Classes that store their own
 * text override Message instead of passing the text to the base constructor.
 */
using System;
using PelriNo.Common;
using DevExpress.ExpressApp.Utils;

namespace PelriNo.Exceptions
{
    public class AccruedAccountPaymentNotDefined : System.Exception
    {
        public AccruedAccountPaymentNotDefined()
            : base(CaptionHelper.GetDisplayText(ExceptionId.AccruedPaymentPostingAccountNotDefined))
        {
        }
    }

    public class AccruedAccountPurchaseNotDefined : System.Exception
    {
        public AccruedAccountPurchaseNotDefined()
            : base(CaptionHelper.GetDisplayText(ExceptionId.AccruedPurchasePostingAccountNotDefined))
        {
        }
    }

    /// <summary>
    /// The base constructor gets no message; the text lives in _message, either as given or looked
    /// up for an ExceptionId, and the overridden Message returns it.
    /// </summary>
    public class AccountLockedException : System.Exception
    {
        private string _message;

        public AccountLockedException(string message)
        {
            _message = message;
        }

        public AccountLockedException(ExceptionId message)
        {
            _message = CaptionHelper.GetDisplayText(message);
        }

        public override string Message
        {
            get
            {
                return _message;
            }
        }
    }

    /// <summary>
    /// Same pattern as AccountLockedException: the text as given or the caption for an ExceptionId,
    /// returned through Message.
    /// </summary>
    public class GSTSettingsNotDefinedException : System.Exception
    {
        private string _message;

        public GSTSettingsNotDefinedException(string message)
        {
            _message = message;
        }

        public GSTSettingsNotDefinedException(ExceptionId message)
        {
            _message = CaptionHelper.GetDisplayText(message);
        }

        public override string Message
        {
            get
            {
                return _message;
            }
        }      
    }

    public class TaxCodeGLAccountNotDefinedException : System.Exception
    {
        private string _Message;

        /// <summary>
        /// The localized caption is used as a format template, with taxCode filling its {0} slot;
        /// TaxCodeId keeps the tax's key for the caller.
        /// </summary>
        public TaxCodeGLAccountNotDefinedException(Guid taxId, string taxCode)
        {
            TaxCodeId = taxId;
            _Message = string.Format(CaptionHelper.GetDisplayText(ExceptionId.TaxCodePostingAccountNotDefined), taxCode);
        }

        public override string Message
        {
            get
            {
                return _Message;
            }
        }

        public Guid TaxCodeId { get; private set; }
    }

    public class SSTBadDebtAccountNotDefinedException : System.Exception
    {
        public SSTBadDebtAccountNotDefinedException()
            : base(CaptionHelper.GetDisplayText(ExceptionId.SSTBadDebtPostingAccountNotDefined))
        {
        }
    }

    public class BankChargeAccountNotDefinedException : DefaultInterfaceAccountNotDefined
    {
        /// <summary>
        /// A null or empty message falls back to the localized default text; this goes through the
        /// base string constructor, so DIATypes stays null.
        /// </summary>
        public BankChargeAccountNotDefinedException(string message = null)
            : base(string.IsNullOrEmpty(message) ? ExceptionLocalizer.GetExceptionMessage(ExceptionId.DefaultBankChargesAccountNotFound) : message)
        {
        }
    }

    /// <summary>
    /// Gives this assembly one entry point for turning an ExceptionId into its display text.
    /// </summary>
    internal class ExceptionLocalizer : CaptionHelper
    {
        internal static string GetExceptionMessage(ExceptionId exceptionId)
        {
            return GetDisplayText(exceptionId);
        }
    }

    public class TransactionLimitException : System.Exception
    {
        public TransactionLimitException(string message = null)
            : base(string.IsNullOrEmpty(message) ? "Transaction Limit reached!" : message)
        {
        }
    }

    public class ClearedInBankReconException
    {
        public ClearedInBankReconException()
        {
        }
    }

    public class DebitCreditUnbalanceException : System.Exception
    {
        /// <summary>
        /// Totals use the custom format #.##, so 100.456 shows as 100.46 and 12.5 as 12.5, while a
        /// zero total prints as empty text.
        /// </summary>
        public DebitCreditUnbalanceException(decimal totalDebit, decimal totalCredit)
            : base(string.Format("This transaction is unbalance.\r\nTotal debit: {0}.\r\nTotal credit: {1}.", totalDebit.ToString("#.##"), totalCredit.ToString("#.##")))
        {
        }

        public DebitCreditUnbalanceException(string message)
            : base(message)
        {
        }
    }
    
    public class DefaultInterfaceAccountNotDefined : System.Exception
    {        
        public DefaultInterfaceAccountNotDefined(string message)
            : base(message)
        {
        }
        
        /// <summary>
        /// With no arguments, DIATypes is an empty array; the message is the same localized text
        /// whatever types are passed, so the types are available only through DIATypes.
        /// </summary>
        public DefaultInterfaceAccountNotDefined(params DIAType[] diaTypes)
            : base(ExceptionLocalizer.GetExceptionMessage(ExceptionId.DefaultInterfaceAccountNotFound))
        {
            DIATypes = diaTypes;
        }

        public DIAType[] DIATypes { get; set; }
    }

    public class ForexAccountNotDefinedException : Exception
    {
        /// <summary>
        /// CurrencyKey records which currency lacks a forex gain/loss account; the message itself
        /// does not include it.
        /// </summary>
        public ForexAccountNotDefinedException(int currencyKey)
            : base(CaptionHelper.GetDisplayText(ExceptionId.ForexGainLossAccountNotFound))
        {
            CurrencyKey = currencyKey;
        }

        public int CurrencyKey { get; set; }

    }
    public class MultiCurrencyException : System.Exception
    {
        private string _currencyCode;

        private string _ConflictCurrencyCode;
        public MultiCurrencyException(string currencyCode, string conflictCurrencyCode)
        {
            _currencyCode = currencyCode;
            _ConflictCurrencyCode = conflictCurrencyCode;
        }
    }
    public class DeferredVATAccountNotDefined : System.Exception
    {
        public DeferredVATAccountNotDefined()
            : base(CaptionHelper.GetDisplayText(ExceptionId.DeferredVATPostingAccountNotDefined))
        {
        }
    }
}
