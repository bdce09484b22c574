/*
 * Maps a business-object type, or for a few screens a name string, to a tutorial video link. When
 * GlobalData.CountryCode equals "MM", it chooses an alternate link. Each constructor stores either
 * a Type or a string. GetVideoLink tests the Type first against a fixed list of types and uses the
 * string only when no Type was given. It then calls one private helper per target. Each helper
 * reads the country code when it is called, so the result follows that global even if it changes
 * after the attribute is created. Targets that match nothing get an empty string.
 */
using System;
using PelriNo.BO;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Sys;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class OnlineVideoAttribute : Attribute
    {
        /// <summary>
        /// Backing field for VideoLink. Neither constructor assigns it.
        /// </summary>
        private string videoLink;
        /// <summary>
        /// Assigned only by the Type constructor. When it is non-null, GetVideoLink matches on it
        /// and never looks at strTargetType.
        /// </summary>
        private Type targetType;
        /// <summary>
        /// Assigned only by the string constructor. GetVideoLink reads it only when targetType is
        /// null.
        /// </summary>
        private string strTargetType;
        /// <summary>
        /// Leaves strTargetType null, so only type matching can apply. Passing null leaves both
        /// targets empty, and GetVideoLink then returns an empty string.
        /// </summary>
        public OnlineVideoAttribute(Type targetType)
        {
            this.targetType = targetType;
        }
        /// <summary>
        /// For screens that have no listed business-object type. The name must equal one of the
        /// four literals in GetVideoLink exactly, including letter case.
        /// </summary>
        public OnlineVideoAttribute(string targetType)
        {
            strTargetType = targetType;
        }
        /// <summary>
        /// Null when the instance was built with the string constructor.
        /// </summary>
        public Type TargetType => targetType;
        /// <summary>
        /// Unless assigned, for example as a named argument where the attribute is applied, this
        /// stays null because neither constructor sets it.
        /// </summary>
        public string VideoLink { get => videoLink; set => videoLink = value; }

        /// <summary>
        /// Each check is exact Type equality, so a subclass of a listed type does not match and
        /// falls through to an empty result. For example, typeof(Journal) returns
        /// GetJournalVideoLink's value, and the string "bankrecon" in lower case matches nothing
        /// and returns empty.
        /// </summary>
        public string GetVideoLink()
        {
            // Never reassigned, so the empty string is what comes back for an unlisted type, an
            // unknown name, or no target at all.
            string result = "";
            // A Type target takes precedence. Each constructor fills only one field, so for any
            // instance at most one branch can run.
            if (TargetType != null)
            {
                if (TargetType == typeof(APCN)) return GetAPCNVideoLink();
                if (TargetType == typeof(APDN)) return GetAPDNVideoLink();
                if (TargetType == typeof(APPayment)) return GetAPPaymentVideoLink();
                if (TargetType == typeof(Bills)) return GetBillVideoLink();
                if (TargetType == typeof(CreditorCategory)) return GetCreditorCategoryVideoLink();
                if (TargetType == typeof(Creditors)) return GetCreditorVideoLink();
                if (TargetType == typeof(PastAPCN)) return GetPastAPCNVideoLink();
                if (TargetType == typeof(PastAPDN)) return GetPastAPDNVideoLink();
                if (TargetType == typeof(PastAPPayment)) return GetPastAPPaymentVideoLink();
                if (TargetType == typeof(PastBills)) return GetPastBillVideoLink();
                if (TargetType == typeof(Purchasers)) return GetPurchaserVideoLink();
                if (TargetType == typeof(ARCN)) return GetARCNVideoLink();
                if (TargetType == typeof(ARDN)) return GetARDNVideoLink();
                if (TargetType == typeof(ARReceipt)) return GetARReceiptVideoLink();
                if (TargetType == typeof(DebtorCategory)) return GetDebtorCategoryVideoLink();
                if (TargetType == typeof(Debtors)) return GetDebtorVideoLink();
                if (TargetType == typeof(Deposits)) return GetDepositVideoLink();
                if (TargetType == typeof(Invoices)) return GetInvoiceVideoLink();
                if (TargetType == typeof(PastARCN)) return GetPastARCNVideoLink();
                if (TargetType == typeof(PastARDN)) return GetPastARDNVideoLink();
                if (TargetType == typeof(PastARReceipt)) return GetPastARReceiptVideoLink();
                if (TargetType == typeof(PastInvoices)) return GetPastInvoiceVideoLink();
                if (TargetType == typeof(SalesPersons)) return GetSalesPersonVideoLink();
                if (TargetType == typeof(ADAccountLink)) return GetADAccountVideoLink();
                if (TargetType == typeof(Journal)) return GetJournalVideoLink();
                if (TargetType == typeof(Payment)) return GetPaymentVideoLink();
                if (TargetType == typeof(Receipt)) return GetReceiptVideoLink();
                if (TargetType == typeof(CashPurchases)) return GetCashPurchaseVideoLink();
                if (TargetType == typeof(GoodsReceivedNotes)) return GetGRNVideoLink();
                if (TargetType == typeof(PRApprovers)) return GetPRApproverVideoLink();
                if (TargetType == typeof(PurchaseDN)) return GetPurchaseDNVideoLink();
                if (TargetType == typeof(PurchaseInvoices)) return GetPurchaseInvoiceVideoLink();
                if (TargetType == typeof(PurchaseOrders)) return GetPurchaseOrderVideoLink();
                if (TargetType == typeof(PurchaseRequisitions)) return GetPurchaseRequisitionVideoLink();
                if (TargetType == typeof(PurchaseReturns)) return GetPurchaseReturnVideoLink();
                if (TargetType == typeof(CashSales)) return GetCashSaleVideoLink();
                if (TargetType == typeof(DeliveryOrders)) return GetDeliveryOrderVideoLink();
                if (TargetType == typeof(Quotations)) return GetQuotationVideoLink();
                if (TargetType == typeof(SalesCN)) return GetSalesCNVideoLink();
                if (TargetType == typeof(SalesDN)) return GetSalesDNVideoLink();
                if (TargetType == typeof(SalesInvoices)) return GetSalesInvoiceVideoLink();
                if (TargetType == typeof(SalesOrders)) return GetSalesOrderVideoLink();
                if (TargetType == typeof(StockAccountPresets)) return GetStockAccountPresetVideoLink();
                if (TargetType == typeof(StockAdjustments)) return GetStockAdjustmentVideoLink();
                if (TargetType == typeof(StockCategories)) return GetStockCategoryVideoLink();
                if (TargetType == typeof(StockClasses)) return GetStockClassVideoLink();
                if (TargetType == typeof(StockGroups)) return GetStockGroupVideoLink();
                if (TargetType == typeof(StockIns)) return GetStockInVideoLink();
                if (TargetType == typeof(StockLocations)) return GetStockLocationVideoLink();
                if (TargetType == typeof(StockOB)) return GetStockOBVideoLink();
                if (TargetType == typeof(StockOuts)) return GetStockOutVideoLink();
                if (TargetType == typeof(Stocks)) return GetStockVideoLink();
                if (TargetType == typeof(StockTransfers)) return GetStockTransferVideoLink();
            }
            else if (!string.IsNullOrEmpty(strTargetType))
            {
                // == on strings compares ordinally and is case-sensitive, so "BankRecon" and
                // "bankrecon" differ.
                if (strTargetType == "BankRecon") return GetBankReconVideoLink();
                if (strTargetType == "BankReconOB") return GetBankReconOBVideoLink();
                if (strTargetType == "ARBatchKnockoff") return GetARBatchKnockoffVideoLink();
                if (strTargetType == "APBatchKnockoff") return GetAPBatchKnockoffVideoLink();
            }
            return result;
        }
        /// <summary>
        /// Pattern shared by most helpers below: start from a default link and replace it only when
        /// the country code equals "MM". Any other value keeps the default.
        /// </summary>
        private string GetJournalVideoLink()
        {
            string result = "https://youtu.be/cg45eFP1wlI";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/i0mXRQ4xmq0";

            return result;
        }
        /// <summary>
        /// Reached only for typeof(Payment), which is separate from APPayment and has its own pair
        /// of links.
        /// </summary>
        private string GetPaymentVideoLink()
        {
            string result = "https://youtu.be/5lCLOXd92Lo";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/otoJhPsfS7k";
            return result;
        }
        /// <summary>
        /// Reached only for typeof(Receipt), which is separate from ARReceipt.
        /// </summary>
        private string GetReceiptVideoLink()
        {
            string result = "https://youtu.be/DKJGVatUDwQ";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/_IJLaNhfdc8";
            return result;
        }
        /// <summary>
        /// Reached for typeof(APCN). Uses the default link unless the country code is "MM".
        /// </summary>
        private string GetAPCNVideoLink()
        {
            string result = "https://youtu.be/fRGuKGmVj-c";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/esNkifvGBpA";
            return result;
        }
        /// <summary>
        /// Reached for typeof(APDN). It has the same two-way choice on the country code.
        /// </summary>
        private string GetAPDNVideoLink()
        {
            string result = "https://youtu.be/uk0nBtso4p0";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/zYMPt-uzSGA";
            return result;
        }
        /// <summary>
        /// Reached for typeof(APPayment). Its links differ from both Payment and PastAPPayment.
        /// </summary>
        private string GetAPPaymentVideoLink()
        {
            string result = "https://youtu.be/opqUewJ__WA";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/Fx-0saKziTI";
            return result;
        }
        /// <summary>
        /// Reached for typeof(Bills). PastBills goes to a separate helper.
        /// </summary>
        private string GetBillVideoLink()
        {
            string result = "https://youtu.be/8wKtFwZcIOs";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/B0meteewi7w";
            return result;
        }
        /// <summary>
        /// Reached for typeof(CreditorCategory). Uses the default link or the "MM" link.
        /// </summary>
        private string GetCreditorCategoryVideoLink()
        {
            string result = "https://youtu.be/YBrWaF2_uwg";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/y10EyZYDWbA";
            return result;
        }
        /// <summary>
        /// Reached for typeof(Creditors).
        /// </summary>
        private string GetCreditorVideoLink()
        {
            string result = "https://youtu.be/u62nFYnmh-U";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/p-8xK_2nWYs";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PastAPCN). Its links are separate from APCN's.
        /// </summary>
        private string GetPastAPCNVideoLink()
        {
            string result = "https://youtu.be/Pg8z0Ddha0o";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/xKtqQTFKaRk";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PastAPDN).
        /// </summary>
        private string GetPastAPDNVideoLink()
        {
            string result = "https://youtu.be/nKtSzOsDlr0";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/6IruxkqtjhI";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PastAPPayment).
        /// </summary>
        private string GetPastAPPaymentVideoLink()
        {
            string result = "https://youtu.be/9H4KPwJa8EI";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/zIbI6r4fkQY";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PastBills).
        /// </summary>
        private string GetPastBillVideoLink()
        {
            string result = "https://youtu.be/2W7XZMwDZfU";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/7GDmve9EAZU";
            return result;
        }
        /// <summary>
        /// Reached for typeof(Purchasers).
        /// </summary>
        private string GetPurchaserVideoLink()
        {
            string result = "https://youtu.be/9vuEAYyjuxw";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/so5cwXGghCc";
            return result;
        }
        /// <summary>
        /// Reached for typeof(ARCN). Uses the default link or the "MM" link.
        /// </summary>
        private string GetARCNVideoLink()
        {
            string result = "https://youtu.be/jrKXCzq8vVQ";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/uccVJo5X0wk";
            return result;
        }
        /// <summary>
        /// Unlike its siblings, the default here is empty. Outside "MM", ARDN therefore gets an
        /// empty string, which callers cannot tell apart from an unmatched target.
        /// </summary>
        private string GetARDNVideoLink()
        {
            string result = "";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/Jd1UqRBlVZM";
            return result;
        }
        /// <summary>
        /// Reached for typeof(ARReceipt).
        /// </summary>
        private string GetARReceiptVideoLink()
        {
            string result = "https://youtu.be/Mbf3-SIMBXg";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/JgrS9Y-k5xk";
            return result;
        }
        /// <summary>
        /// Reached for typeof(DebtorCategory).
        /// </summary>
        private string GetDebtorCategoryVideoLink()
        {
            string result = "https://youtu.be/5RUl-yjy1mA";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/KDHCH7RZHRg";
            return result;
        }
        /// <summary>
        /// Reached for typeof(Debtors).
        /// </summary>
        private string GetDebtorVideoLink()
        {
            string result = "https://youtu.be/hJOP9_PiPNg";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/h2NHXkfoB1E";
            return result;
        }
        /// <summary>
        /// No country branch, so every country code gets the same link.
        /// </summary>
        private string GetDepositVideoLink()
        {
            return "https://youtu.be/1kYsu5zM0iQ";
        }
        /// <summary>
        /// Reached for typeof(Invoices), which is separate from SalesInvoices and PurchaseInvoices.
        /// </summary>
        private string GetInvoiceVideoLink()
        {
            string result = "https://youtu.be/m8-of2uH-58";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/Y-oSI9pJT4I";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PastARCN).
        /// </summary>
        private string GetPastARCNVideoLink()
        {
            string result = "https://youtu.be/SUr1ZWD6WLI";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/l9PpPBKwnvc";
            return result;
        }
        /// <summary>
        /// No country branch. PastARDN has a link for every country code, while ARDN has one only
        /// for "MM".
        /// </summary>
        private string GetPastARDNVideoLink()
        {
            return "https://youtu.be/lWvrhojGag0";
        }
        /// <summary>
        /// Reached for typeof(PastARReceipt).
        /// </summary>
        private string GetPastARReceiptVideoLink()
        {
            string result = "https://youtu.be/NRjRC098qM0";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/yRG3599gRfw";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PastInvoices).
        /// </summary>
        private string GetPastInvoiceVideoLink()
        {
            string result = "https://youtu.be/GkE5O1WY7NE";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/hz1Ooak6C4k";
            return result;
        }
        /// <summary>
        /// Reached for typeof(SalesPersons).
        /// </summary>
        private string GetSalesPersonVideoLink()
        {
            string result = "https://youtu.be/VxNGiwCPz68";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/n6_NQw8G5nc";
            return result;
        }
        /// <summary>
        /// Reached for typeof(ADAccountLink). The helper's name drops the Link part of the type
        /// name.
        /// </summary>
        private string GetADAccountVideoLink()
        {
            string result = "https://youtu.be/chuimqhPkGk";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/4F3-zcBC8nE";
            return result;
        }
        /// <summary>
        /// Reached for typeof(CashPurchases).
        /// </summary>
        private string GetCashPurchaseVideoLink()
        {
            string result = "https://youtu.be/l2DFoKRdwbQ";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/IxpvyHeZqxk";
            return result;
        }
        /// <summary>
        /// Reached for typeof(GoodsReceivedNotes).
        /// </summary>
        private string GetGRNVideoLink()
        {
            string result = "https://youtu.be/UV76z2ESwC0";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/ANvBJkxMOF4";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PRApprovers).
        /// </summary>
        private string GetPRApproverVideoLink()
        {
            string result = "https://youtu.be/xG5LjTySjDw";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/0zsX0eieYOM";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PurchaseDN).
        /// </summary>
        private string GetPurchaseDNVideoLink()
        {
            string result = "https://youtu.be/iHeseaNSEI0";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/QVp_qRl_ifs";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PurchaseInvoices).
        /// </summary>
        private string GetPurchaseInvoiceVideoLink()
        {
            string result = "https://youtu.be/_i1zyq9Ns90";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/fl9Uxt-lMoI";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PurchaseOrders).
        /// </summary>
        private string GetPurchaseOrderVideoLink()
        {
            string result = "https://youtu.be/Z-dE6iVMYV8";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/jXq-bk1ZqSs";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PurchaseRequisitions).
        /// </summary>
        private string GetPurchaseRequisitionVideoLink()
        {
            string result = "https://youtu.be/ZGf3nHQwDzY";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/XXK_MN0lU2A";
            return result;
        }
        /// <summary>
        /// Reached for typeof(PurchaseReturns).
        /// </summary>
        private string GetPurchaseReturnVideoLink()
        {
            string result = "https://youtu.be/-bSrWPoPQWg";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/Z3cWD-3yqWo";
            return result;
        }
        /// <summary>
        /// Reached for typeof(CashSales).
        /// </summary>
        private string GetCashSaleVideoLink()
        {
            string result = "https://youtu.be/7xuV-PZA-R4";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/cgAjef-J784";
            return result;
        }
        /// <summary>
        /// Reached for typeof(DeliveryOrders).
        /// </summary>
        private string GetDeliveryOrderVideoLink()
        {
            string result = "https://youtu.be/bE3QkL-YuN0";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/wpFWEaIIups";
            return result;
        }
        /// <summary>
        /// Reached for typeof(Quotations).
        /// </summary>
        private string GetQuotationVideoLink()
        {
            string result = "https://youtu.be/y7GDZIt2pWA";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/_ETxczW-ZGo";
            return result;
        }
        /// <summary>
        /// Reached for typeof(SalesCN).
        /// </summary>
        private string GetSalesCNVideoLink()
        {
            string result = "https://youtu.be/cEdH7sjM_iA";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/fd505sWTm6c";
            return result;
        }
        /// <summary>
        /// Reached for typeof(SalesDN).
        /// </summary>
        private string GetSalesDNVideoLink()
        {
            string result = "https://youtu.be/2E6tmnJyF2E";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/3p15y8SNy_c";
            return result;
        }
        /// <summary>
        /// Reached for typeof(SalesInvoices).
        /// </summary>
        private string GetSalesInvoiceVideoLink()
        {
            string result = "https://youtu.be/7GLQGKSU63M";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/qWQ9BD-za9M";
            return result;
        }
        /// <summary>
        /// Reached for typeof(SalesOrders).
        /// </summary>
        private string GetSalesOrderVideoLink()
        {
            string result = "https://youtu.be/5CaQGITRMZw";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/KpGc-RxPM0U";
            return result;
        }
        /// <summary>
        /// Reached for typeof(StockAccountPresets).
        /// </summary>
        private string GetStockAccountPresetVideoLink()
        {
            string result = "https://youtu.be/fOp9Wd404pk";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/UHzz9lhefhw";
            return result;
        }
        /// <summary>
        /// Reached for typeof(StockAdjustments).
        /// </summary>
        private string GetStockAdjustmentVideoLink()
        {
            string result = "https://youtu.be/985ta_7tzwI";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/Q1Uz-ADZ8TM";
            return result;
        }
        /// <summary>
        /// Reached for typeof(StockCategories).
        /// </summary>
        private string GetStockCategoryVideoLink()
        {
            string result = "https://youtu.be/yuq6YYEP4jo";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/961DKBQlrPc";
            return result;
        }
        /// <summary>
        /// Reached for typeof(StockClasses).
        /// </summary>
        private string GetStockClassVideoLink()
        {
            string result = "https://youtu.be/bX7XJ82nSW4";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/AWI6JDYY00A";
            return result;
        }
        /// <summary>
        /// Reached for typeof(StockGroups).
        /// </summary>
        private string GetStockGroupVideoLink()
        {
            string result = "https://youtu.be/XfCpXKwpCzw";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/PKf7lFSahug";
            return result;
        }
        /// <summary>
        /// Reached for typeof(StockIns).
        /// </summary>
        private string GetStockInVideoLink()
        {
            string result = "https://youtu.be/mMbd87RNwPg";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/fZaNidY1k_c";
            return result;
        }
        /// <summary>
        /// Reached for typeof(StockLocations).
        /// </summary>
        private string GetStockLocationVideoLink()
        {
            string result = "https://youtu.be/sHNBf5Ip4HQ";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/q1D7YG4DCfc";
            return result;
        }
        /// <summary>
        /// Reached for typeof(StockOB).
        /// </summary>
        private string GetStockOBVideoLink()
        {
            string result = "https://youtu.be/SdMue5LVwr4";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/I_y4AIDQiZw";
            return result;
        }
        /// <summary>
        /// Reached for typeof(StockOuts).
        /// </summary>
        private string GetStockOutVideoLink()
        {
            string result = "https://youtu.be/wtN0QcRpkvw";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/JLuBG47Hp1o";
            return result;
        }
        /// <summary>
        /// Reached for typeof(Stocks). StockOB, StockIns and the other stock types each have their
        /// own helper.
        /// </summary>
        private string GetStockVideoLink()
        {
            string result = "https://youtu.be/HiXLoUlLjY8";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/TJCYSsKs3pM";
            return result;
        }
        /// <summary>
        /// Reached for typeof(StockTransfers).
        /// </summary>
        private string GetStockTransferVideoLink()
        {
            string result = "https://youtu.be/ZGy4uZppzI8";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/WAxtS_cFzK4";
            return result;
        }
        /// <summary>
        /// Reached only through the string "BankRecon", since this target has no type branch.
        /// </summary>
        private string GetBankReconVideoLink()
        {
            string result = "https://youtu.be/dRX9mQNHVvQ";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/9w97VUYzyP4";
            return result;
        }
        /// <summary>
        /// Reached only through the string "BankReconOB". That string is checked separately and
        /// does not match "BankRecon".
        /// </summary>
        private string GetBankReconOBVideoLink()
        {
            string result = "https://youtu.be/z-DvcZkbjlw";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/IG0rz6AlbOQ";
            return result;
        }
        /// <summary>
        /// Reached only through the string "ARBatchKnockoff".
        /// </summary>
        private string GetARBatchKnockoffVideoLink()
        {
            string result = "https://youtu.be/c83Syl3vvjs";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/27H3nwIT3jg";
            return result;
        }
        /// <summary>
        /// Reached only through the string "APBatchKnockoff". Like the other string targets, it
        /// picks the "MM" link or the default.
        /// </summary>
        private string GetAPBatchKnockoffVideoLink()
        {
            string result = "https://youtu.be/vs8l9bu6pk4";
            if (GlobalData.CountryCode == "MM") result = "https://youtu.be/oKZFaCk_6lQ";
            return result;
        }
    }
}
