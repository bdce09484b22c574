/*
 * Builds the lists of tax description choices offered for a tax code, with one method per tax
 * description enum, plus a helper that turns any such enum value into its display caption. Every
 * list method follows the same path: start with NA, and stop there if the code has no tax type.
 * Otherwise it maps the tax type's Pos to the Attributes.TaxType enum and appends the members for
 * that type. Each method except the LK one chooses between its output and input members by
 * IsOutputTax. Types without a case add nothing, so the caller always gets at least NA.
 */
using DevExpress.Data.Filtering;
using PelriNo.BO.GST;
using PelriNo.Common;
using PelriNo.Enums;
using System;

namespace PelriNo.BO.GST
{
    /// <summary>
    /// Static and stateless. Each method takes a TaxCodes row, which must not be null because its
    /// TaxType is read at once, and returns a new List built on that call.
    /// </summary>
    internal static class TaxDescriptionLookupSourceHelper
    {
        public static System.Collections.Generic.IList<TaxDescriptionMV> GetTaxDescriptionMV_Lookup(TaxCodes taxCode)
        {
            // NA goes in first, so the lookup is never empty and NA always sits at index 0, ahead
            // of the type-specific members.
            System.Collections.Generic.List<TaxDescriptionMV> CustomSource = new System.Collections.Generic.List<TaxDescriptionMV>(); CustomSource.Add(TaxDescriptionMV.NA);
            if (taxCode.TaxType != null)
            {
                // The cast relies on the Pos numbers stored in TaxTypes rows matching the numeric
                // values of Attributes.TaxType. A Pos that matches no case yields a list of NA
                // alone.
                PelriNo.Attributes.TaxType TaxTypeId = ((PelriNo.Attributes.TaxType)taxCode.TaxType.Pos);
                // Output and input codes get separate sets. For example, an output SR code returns
                // NA, SR, TGSTST, while an input SR code returns NA, GCE, GIPTX, TGSTIP.
                if (taxCode.IsOutputTax)
                {
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            CustomSource.AddRange(new TaxDescriptionMV[] { TaxDescriptionMV.SR, TaxDescriptionMV.TGSTST });
                            break;
                        case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                            // A single member is added with Add; the one-element AddRange calls
                            // elsewhere have the same effect.
                            CustomSource.Add(TaxDescriptionMV.ZR);
                            break;
                        case PelriNo.Attributes.TaxType.EX: //Exempted
                            CustomSource.AddRange(new TaxDescriptionMV[] { TaxDescriptionMV.ES });
                            break;
                        case PelriNo.Attributes.TaxType.OS: //Out of scope
                            CustomSource.AddRange(new TaxDescriptionMV[] { TaxDescriptionMV.OS });
                            break;
                    }
                }
                else
                {
                    // Input codes have no OS case here, so an out-of-scope input code offers NA
                    // alone.
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            CustomSource.AddRange(new TaxDescriptionMV[] { TaxDescriptionMV.GCE, TaxDescriptionMV.GIPTX, TaxDescriptionMV.TGSTIP });
                            break;
                        case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                            CustomSource.AddRange(new TaxDescriptionMV[] { TaxDescriptionMV.IM, TaxDescriptionMV.ZP });
                            break;
                        case PelriNo.Attributes.TaxType.EX: //Exempted
                            CustomSource.AddRange(new TaxDescriptionMV[] { TaxDescriptionMV.EP });
                            break;
                    }
                }
            }
            // Callers get the members in insertion order: NA first, then the array members in the
            // order written.
            return CustomSource;
        }
        /// <summary>
        /// Same shape as the MV lookup. Output codes have no EX case and input codes cover only SR
        /// and OS. An exempt code in either direction, or a zero-rated input code, therefore offers
        /// NA alone.
        /// </summary>
        public static System.Collections.Generic.IList<TaxDescriptionKH> GetTaxDescriptionKH_Lookup(TaxCodes taxCode)
        {
            System.Collections.Generic.List<TaxDescriptionKH> CustomSource = new System.Collections.Generic.List<TaxDescriptionKH>(); CustomSource.Add(TaxDescriptionKH.NA);
            if (taxCode.TaxType != null)
            {
                PelriNo.Attributes.TaxType TaxTypeId = ((PelriNo.Attributes.TaxType)taxCode.TaxType.Pos);
                if (taxCode.IsOutputTax)
                {
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            CustomSource.AddRange(new TaxDescriptionKH[] { TaxDescriptionKH.SRG, TaxDescriptionKH.SRS });
                            break;
                        case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                            CustomSource.Add(TaxDescriptionKH.ZRE);
                            break;
                        case PelriNo.Attributes.TaxType.OS: //Out of scope
                            CustomSource.AddRange(new TaxDescriptionKH[] { TaxDescriptionKH.OS });
                            break;
                    }
                }
                else
                {
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            CustomSource.AddRange(new TaxDescriptionKH[] { TaxDescriptionKH.TX, TaxDescriptionKH.IM });
                            break;
                        case PelriNo.Attributes.TaxType.OS: //Out of scope
                            CustomSource.AddRange(new TaxDescriptionKH[] { TaxDescriptionKH.OP });
                            break;
                    }
                }
            }
            return CustomSource;
        }
        /// <summary>
        /// Unlike the other lookups, IsOutputTax is not consulted. SR gives NA, VAT, NBT and ZR
        /// gives NA, ZR for both directions; every other type gives NA only.
        /// </summary>
        public static System.Collections.Generic.IList<TaxDescriptionLK> GetTaxDescriptionLK_Lookup(TaxCodes taxCode)
        {
            System.Collections.Generic.List<TaxDescriptionLK> CustomSource = new System.Collections.Generic.List<TaxDescriptionLK>(); CustomSource.Add(TaxDescriptionLK.NA);
            if (taxCode.TaxType != null)
            {
                PelriNo.Attributes.TaxType TaxTypeId = ((PelriNo.Attributes.TaxType)taxCode.TaxType.Pos);
                switch (TaxTypeId)
                {
                    case PelriNo.Attributes.TaxType.SR: //Standard Rated
                        CustomSource.AddRange(new TaxDescriptionLK[] { TaxDescriptionLK.VAT, TaxDescriptionLK.NBT });
                        break;
                    case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                        CustomSource.Add(TaxDescriptionLK.ZR);
                        break;
                }
            }
            return CustomSource;
        }
        /// <summary>
        /// SR, ZR, EX and OS each have a case in both directions, so for these four types the list
        /// always grows beyond NA. SR is the largest, with four output and five input members
        /// besides NA.
        /// </summary>
        public static System.Collections.Generic.IList<TaxDescriptionPH> GetTaxDescriptionPH_Lookup(TaxCodes taxCode)
        {
            System.Collections.Generic.List<TaxDescriptionPH> CustomSource = new System.Collections.Generic.List<TaxDescriptionPH>(); CustomSource.Add(TaxDescriptionPH.NA);
            if (taxCode.TaxType != null)
            {
                PelriNo.Attributes.TaxType TaxTypeId = ((PelriNo.Attributes.TaxType)taxCode.TaxType.Pos);
                if (taxCode.IsOutputTax)
                {
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.OS: //Out of scope
                            CustomSource.AddRange(new TaxDescriptionPH[] { TaxDescriptionPH.OS });
                            break;
                        case PelriNo.Attributes.TaxType.EX: //Exempted
                            CustomSource.AddRange(new TaxDescriptionPH[] { TaxDescriptionPH.EX_S, TaxDescriptionPH.EX_SS });
                            break;
                        case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                            CustomSource.AddRange(new TaxDescriptionPH[] { TaxDescriptionPH.ZR_S, TaxDescriptionPH.ZR_SS });
                            break;
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            CustomSource.AddRange(new TaxDescriptionPH[] { TaxDescriptionPH.SR_SP, TaxDescriptionPH.SR_SG, TaxDescriptionPH.SR_SPS, TaxDescriptionPH.SR_SGS });
                            break;
                    }
                }
                else
                {
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.OS: //Out of scope
                            CustomSource.AddRange(new TaxDescriptionPH[] { TaxDescriptionPH.OP });
                            break;
                        case PelriNo.Attributes.TaxType.EX: //Exempted
                            CustomSource.AddRange(new TaxDescriptionPH[] { TaxDescriptionPH.EX_P, TaxDescriptionPH.EX_PI });
                            break;
                        case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                            CustomSource.AddRange(new TaxDescriptionPH[] { TaxDescriptionPH.ZR_P, TaxDescriptionPH.ZR_PS });
                            break;
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            CustomSource.AddRange(new TaxDescriptionPH[] { TaxDescriptionPH.SR_PCG, TaxDescriptionPH.SR_PNCD, TaxDescriptionPH.SR_PNCI, TaxDescriptionPH.SR_PSD, TaxDescriptionPH.SR_PSI });
                            break;
                    }
                }
            }
            return CustomSource;
        }
        /// <summary>
        /// Only SR adds members. An OS, EX or ZR code returns NA alone, just as unlisted types do.
        /// An SR code yields NA plus eight members, in the order written, whether it is output or
        /// input.
        /// </summary>
        public static System.Collections.Generic.IList<TaxDescriptionIN> GetTaxDescriptionIN_Lookup(TaxCodes taxCode)
        {
            System.Collections.Generic.List<TaxDescriptionIN> CustomSource = new System.Collections.Generic.List<TaxDescriptionIN>(); CustomSource.Add(TaxDescriptionIN.NA);
            if (taxCode.TaxType != null)
            {
                PelriNo.Attributes.TaxType TaxTypeId = ((PelriNo.Attributes.TaxType)taxCode.TaxType.Pos);
                if (taxCode.IsOutputTax)
                {
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.OS: //Out of scope
                            break;
                        case PelriNo.Attributes.TaxType.EX: //Exempted
                            break;
                        case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                            break;
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            CustomSource.AddRange(new TaxDescriptionIN[] { TaxDescriptionIN.LC_SR_12, TaxDescriptionIN.IS_SR_12, TaxDescriptionIN.LC_SR_18, TaxDescriptionIN.IS_SR_18, TaxDescriptionIN.LC_LR_5, TaxDescriptionIN.IS_SR_5, TaxDescriptionIN.LC_HR_28, TaxDescriptionIN.IS_HR_28});
                            break;
                    }
                }
                else
                {
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.OS: //Out of scope
                            break;
                        case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                            break;
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            CustomSource.AddRange(new TaxDescriptionIN[] { TaxDescriptionIN.LC_TX_12, TaxDescriptionIN.IS_TX_12, TaxDescriptionIN.LC_TX_18, TaxDescriptionIN.IS_TX_18, TaxDescriptionIN.LC_TX_5, TaxDescriptionIN.IS_TX_5, TaxDescriptionIN.LC_TX_28, TaxDescriptionIN.IS_TX_28 });
                            break;
                    }
                }
            }
            return CustomSource;
        }
        /// <summary>
        /// The broadest lookup. It also handles the NA tax type, giving GS for output codes and
        /// seven members for input codes. Its exempt output list is the longest, at sixteen
        /// members, followed by standard-rated input at fifteen.
        /// </summary>
        public static System.Collections.Generic.IList<TaxDescription> GetTaxDescription_Lookup(TaxCodes taxCode)
        {
            System.Collections.Generic.List<TaxDescription> CustomSource = new System.Collections.Generic.List<TaxDescription>(); CustomSource.Add(TaxDescription.NA);
            if (taxCode.TaxType != null)
            {
                // The IsOutputTax test shares this line with the cast, and both branches switch on
                // the same TaxTypeId.
                PelriNo.Attributes.TaxType TaxTypeId = ((PelriNo.Attributes.TaxType)taxCode.TaxType.Pos);                if (taxCode.IsOutputTax)
                {
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.NA:
                            CustomSource.AddRange(new TaxDescription[] { TaxDescription.GS });
                            break;
                        case PelriNo.Attributes.TaxType.OS: //Out of scope
                            CustomSource.AddRange(new TaxDescription[] { TaxDescription.OS, TaxDescription.OSER, TaxDescription.OSOV, TaxDescription.NS, TaxDescription.OSTXM });
                            break;
                        case PelriNo.Attributes.TaxType.EX: //Exempted
                            CustomSource.AddRange(new TaxDescription[] { TaxDescription.RS, TaxDescription.ES, TaxDescription.ES43, TaxDescription.ESN43, TaxDescription.ESDCA, TaxDescription.STDA, TaxDescription.STEP, TaxDescription.STGEX, TaxDescription.STPA, TaxDescription.STPB, TaxDescription.STPC1, TaxDescription.STPC2, TaxDescription.STPC3, TaxDescription.STPC4, TaxDescription.STPC5, TaxDescription.STSA });
                            break;
                        case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                            CustomSource.AddRange(new TaxDescription[] { TaxDescription.ZR, TaxDescription.ZDA, TaxDescription.ZRL, TaxDescription.NTX });
                            break;
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            CustomSource.AddRange(new TaxDescription[] { TaxDescription.SR, TaxDescription.DS, TaxDescription.AS, TaxDescription.SRMS, TaxDescription.SRJS, TaxDescription.SRDCA, TaxDescription.DSATS, TaxDescription.DSIMS, TaxDescription.SR0, TaxDescription.ST, TaxDescription.SVT, TaxDescription.SVTD, TaxDescription.STU, TaxDescription.SVTU });
                            break;
                    }
                }
                else
                {
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.NA:
                            // IM and IS each appear under more than one input tax type: IM also
                            // under SR, and IS also under ZR. The same description can therefore
                            // be reached from different tax types.
                            CustomSource.AddRange(new TaxDescription[] { TaxDescription.IM, TaxDescription.IS, TaxDescription.GP, TaxDescription.IMS, TaxDescription.RP, TaxDescription.TXFRS, TaxDescription.TXJS });
                            break;
                        case PelriNo.Attributes.TaxType.OS: //Out of scope
                            CustomSource.AddRange(new TaxDescription[] { TaxDescription.NR, TaxDescription.OP, TaxDescription.NP });
                            break;
                        case PelriNo.Attributes.TaxType.EX: //Exempted
                            CustomSource.AddRange(new TaxDescription[] { TaxDescription.EP, TaxDescription.PTEX, TaxDescription.PTPC1, TaxDescription.PTPC2, TaxDescription.PTPC3, TaxDescription.PTPC4, TaxDescription.PTPC5 });
                            break;
                        case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                            CustomSource.AddRange(new TaxDescription[] { TaxDescription.IS, TaxDescription.ZP });
                            break;
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            CustomSource.AddRange(new TaxDescription[] { TaxDescription.TX, TaxDescription.IM, TaxDescription.BL, TaxDescription.TXE43, TaxDescription.TXN43, TaxDescription.TXRE, TaxDescription.AP, TaxDescription.STI, TaxDescription.TXNC, TaxDescription.TXER, TaxDescription.IMCG, TaxDescription.IMRE, TaxDescription.TX0, TaxDescription.PT, TaxDescription.ESVT });
                            break;
                    }
                }
            }
            return CustomSource;
        }
        /// <summary>
        /// The only lookup that reads the DM, NR, DE and IM tax types: DM for output codes, and NR,
        /// DE and IM for input codes.
        /// </summary>
        public static System.Collections.Generic.IList<TaxDescriptionSG> GetTaxDescriptionSG_Lookup(TaxCodes taxCode)
        {
            System.Collections.Generic.List<TaxDescriptionSG> CustomSource = new System.Collections.Generic.List<TaxDescriptionSG>();            CustomSource.Add(TaxDescriptionSG.NA);


            if (taxCode.TaxType != null)
            {
                PelriNo.Attributes.TaxType TaxTypeId = ((PelriNo.Attributes.TaxType)taxCode.TaxType.Pos);                if (taxCode.IsOutputTax)
                {
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.OS: //Out of scope
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.OS });
                            break;
                        case PelriNo.Attributes.TaxType.DM:
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.DS });
                            break;
                        case PelriNo.Attributes.TaxType.EX: //Exempted
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.ES33, TaxDescriptionSG.ESN33 });
                            break;
                        case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.ZR });
                            break;
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            // An output SR code yields NA, SR, SRCAS, SRCAC.
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.SR, TaxDescriptionSG.SRCAS, TaxDescriptionSG.SRCAC });
                            break;
                    }
                }
                else
                {
                    switch (TaxTypeId)
                    {
                        case PelriNo.Attributes.TaxType.OS: //Out of scope
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.OP });
                            break;
                        case PelriNo.Attributes.TaxType.EX: //Exempted
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.EP });
                            break;
                        case PelriNo.Attributes.TaxType.NR: //NR
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.NR });
                            break;
                        case PelriNo.Attributes.TaxType.DE:
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.BL });
                            break;
                        case PelriNo.Attributes.TaxType.IM: //Import
                            // An input IM code yields NA, IM, ME, IGDS in that order.
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.IM, TaxDescriptionSG.ME, TaxDescriptionSG.IGDS });
                            break;
                        case PelriNo.Attributes.TaxType.ZR: //Zero-Rated
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.ZP });
                            break;
                        case PelriNo.Attributes.TaxType.SR: //Standard Rated
                            // An input SR code yields NA followed by five members, from TX to
                            // TXRE.
                            CustomSource.AddRange(new TaxDescriptionSG[] { TaxDescriptionSG.TX, TaxDescriptionSG.TXCA, TaxDescriptionSG.TXESS, TaxDescriptionSG.TXN33, TaxDescriptionSG.TXRE });
                            break;
                    }
                }
            }

            return CustomSource;
        }
    }
    /// <summary>
    /// Returns the display caption for a value of whichever tax description enum it is given, so
    /// one helper serves all the lookup enums above.
    /// </summary>
    internal static class TaxCodeDescriptionHelper
    {
        internal static String GetDefaultDescription(object taxDescription)
        {
            // The descriptor is built from the argument's runtime type, so a null argument throws
            // NullReferenceException before any caption is read.
            DevExpress.ExpressApp.Utils.EnumDescriptor ed = new DevExpress.ExpressApp.Utils.EnumDescriptor(taxDescription.GetType());
            // GetCaption returns the display caption XAF holds for the value, which need not match
            // the member name.
            return ed.GetCaption(taxDescription);
        }
    }
}
