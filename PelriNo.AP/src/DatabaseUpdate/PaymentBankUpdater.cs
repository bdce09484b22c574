/*
 * Seeds the PaymentBanks table with a fixed list of 142 bank records as part of a DevExpress XAF
 * database update. XAF builds the updater with an object space and the version stored in the
 * database. It then calls UpdateDatabaseAfterUpdateSchema once the schema is current. That method
 * checks two guards in order: whether the stored version is older than a threshold, and whether
 * any PaymentBanks object exists. Only when both pass does it send raw SQL INSERT statements one
 * after another through ExecuteNonQueryCommand; the object space is used only for the count, and
 * the rows themselves go straight to the table.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using DevExpress.Xpo;
using System;
using PelriNo.BO.Others;

namespace PelriNo.AP.DatabaseUpdate
{
    /// <summary>
    /// Declares no fields of its own. Everything it uses (ObjectSpace, CurrentDBVersion and
    /// ExecuteNonQueryCommand) comes from ModuleUpdater, so the only state involved is what the
    /// base class holds during one update run.
    /// </summary>
    public class PaymentBankUpdater : ModuleUpdater
    {
        /// <summary>
        /// Passes both arguments through unchanged. The object space becomes ObjectSpace, which is
        /// read once for the row count, and currentDBVersion becomes CurrentDBVersion, the value
        /// compared against the seeding threshold. Nothing else is prepared here, so constructing
        /// the updater touches no data.
        /// </summary>
        public PaymentBankUpdater(IObjectSpace objectSpace, Version currentDBVersion) :
            base(objectSpace, currentDBVersion)
        {
        }


        /// <summary>
        /// Runs after the schema update, which is why the raw INSERTs can name the PaymentBanks
        /// table and its BankName, BankCode, City and Branch columns: by this point they exist.
        /// Seeding before the schema update would find no table to insert into on a database where
        /// it has not yet been created.
        /// </summary>
        public override void UpdateDatabaseAfterUpdateSchema()
        {
            // Lets ModuleUpdater finish its own post-schema work before any seeding starts, so the
            // base behaviour always runs first and the data step is added after it.
            base.UpdateDatabaseAfterUpdateSchema();


            // System.Version compares major, minor, build and revision in that order, so the block
            // is entered only for databases recorded at an earlier version. For example, a stored
            // 2019.1.0.0 is less than 2019.1.0.1 and enters, and 2018.12.5.3 is less because 2018
            // < 2019. A stored 2019.1.0.1 or 2019.2.0.0 is not less, so the whole block is skipped
            // and this method inserts nothing.
            if (base.CurrentDBVersion < new Version("2019.1.0.1"))
            {
                // Counts PaymentBanks objects through the object space rather than with SQL; only
                // whether the result is zero matters to the test that follows.
                int dataCount = ObjectSpace.GetObjects<PaymentBanks>().Count;

                // Second guard: even an old database is left alone if it already holds any
                // PaymentBanks record. For example, a database at 2019.0.0.0 with one bank entered
                // by hand has dataCount 1, so no statement runs and that one row is still the
                // whole table afterwards. The list is never merged into existing data, which also
                // keeps this block from adding a second copy of every row.
                if (dataCount == 0)
                {
                    // Reused for every statement below. The empty initial value is overwritten
                    // before the first execution, so it is never sent to the database.
                    string sql = string.Empty;

                    // Every statement names the four columns explicitly and supplies values in the
                    // same order: name, code, city, branch. Values are single-quoted SQL literals,
                    // so any value containing an apostrophe would end its literal early; none here
                    // do. Branch is the empty string '' when there is no branch text, not NULL, so
                    // queries on Branch must test for '' rather than IS NULL. Columns left unnamed
                    // take whatever default the database assigns.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('AFFIN BANK BERHAD', 'PHBMMYKL', 'KUALA LUMPUR', '')");
                    // The second argument false means errors are not silenced. If a statement
                    // fails, the exception leaves this method and the statements after it are
                    // never attempted. Each call runs as soon as its string is built, so
                    // statements execute strictly in listing order.
                    ExecuteNonQueryCommand(sql, false);

                    // string.Format is called with a format string and no arguments. Each literal
                    // therefore passes through unchanged only while it contains no braces; a '{'
                    // or '}' in any value would be read as a format item and throw FormatException
                    // before the statement reached the database.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('AFFIN HWANG INVESTMENT BANK BERHAD', 'HDSBMY2P', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('AFFIN ISLAMIC BANK BERHAD', 'AIBBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    // Because rows go in as raw SQL, whatever initialisation, property logic or
                    // validation the persistent class defines does not run for them. The object
                    // space also does not track them as new objects during this call.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('AIA BHD.', 'AIACMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('AL RAJHI BANKING AND INVESTMENT CORPORATION(MALAYSIA) BHD', 'RJHIMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('ALKHAIR INTERNATIONAL ISLAMIC BANK BERHAD', 'UIIBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('ALLIANCE BANK MALAYSIA BERHAD', 'MFBBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('ALLIANCE INVESTMENT BANK BERHAD', 'MBAMMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('ALLIANCE ISLAMIC BANK BERHAD', 'ALSRMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    // This row and the next share the same BankName, so names are not unique in
                    // the table; the two are told apart by BankCode, City and Branch. Code that
                    // looks up a bank by name alone can get more than one record from this seed.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('AMBANK(M) BERHAD', 'ARBKMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    // Every code in the list is either 8 or 11 characters long. Each 11-character
                    // code, like this one, starts with an 8-character code that also appears in
                    // the list, here the one in the row above. Parentheses and periods in the
                    // Branch text are plain characters inside the quoted literal and do not affect
                    // the SQL.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('AMBANK(M) BERHAD', 'ARBKMYKLLAB', 'LABUAN', '(LABUAN OFFSHORE BRANCH(LICENSED LABUAN BANK NO.080097D))')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('AMINVESTMENT BANK BERHAD(FORMERLY KNOWN AS AMMERCHANT BANK BERHAD', 'AMMBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('AMISLAMIC BANK BERHAD', 'AISLMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('ASIAN FINANCE BANK BERHAD', 'AFBQMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANGKOK BANK BERHAD', 'BKKBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    // City and Branch are independent columns. This row has a city other than the
                    // most common one with an empty Branch, while other rows pair the same city
                    // with branch text, so code should not infer one column from the other.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK AL HABIB LIMITED', 'BAHLMY2A', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK ISLAM MALAYSIA BERHAD', 'BIMBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK ISLAM MALAYSIA BERHAD LABUAN OFFSHORE BRANCH', 'BISLMYKA', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK KERJASAMA RAKYAT MALAYSIA BERHAD(BANK RAKYAT)', 'BKRMMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    // The name carries its own parenthesised suffix, and the next row repeats it
                    // exactly, suffix included, with a longer code and a Branch value. An
                    // exact-match lookup by name therefore returns both rows.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK MUAMALAT MALAYSIA BERHAD (6175-W)', 'BMMBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK MUAMALAT MALAYSIA BERHAD (6175-W)', 'BMMBMYKLTFD', 'KUALA LUMPUR', '(TRADE FINANCE)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK NEGARA MALAYSIA', 'BNMAMY2K', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK NEGARA MALAYSIA', 'BNMAMYKL', 'KUALA LUMPUR', '(HEAD OFFICE)')");
                    ExecuteNonQueryCommand(sql, false);

                    // This row and the next three share one name. The first three also share City
                    // and an empty Branch, so BankCode is the only column that tells them apart,
                    // and a list showing only name, city and branch would display three identical
                    // entries.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK OF AMERICA, MALAYSIA BERHAD', 'BOFAMY2X', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK OF AMERICA, MALAYSIA BERHAD', 'BOFAMY2XGRC', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK OF AMERICA, MALAYSIA BERHAD', 'BOFAMY2XLMY', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK OF AMERICA, MALAYSIA BERHAD', 'BOFAMY2XLBN', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK OF CHINA(MALAYSIA) BERHAD', 'BKCHMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    // When a row has branch text, the parentheses are part of the stored literal,
                    // as here. Rows without one hold '' rather than '()', so display code that
                    // joins name and branch gets its brackets from the data, not from formatting.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK OF NOVA SCOTIA, THE', 'NOSCMY2L', 'LABUAN', '(THE LABUAN BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK OF TOKYO - MITSUBISHI UFJ (MALAYSIA) BERHAD', 'BOTKMYKX', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK OF TOKYO - MITSUBISHI UFJ, LTD., THE', 'BOTKMYKA', 'LABUAN', '(LABUAN BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BANK PERTANIAN MALAYSIA BERHAD - AGROBANK', 'AGOBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BNP PARIBAS', 'BNPAMYKA', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BNP PARIBAS MALAYSIA BERHAD', 'BNPAMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('BNP PARIBAS MALAYSIA BERHAD', 'BNPAMYKLSPI', 'KUALA LUMPUR', '(BNPPM ISLAMIC BANKING WINDOW)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CAGAMAS BERHAD', 'CAGAMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CHINA CONSTRUCTION BANK (MALAYSIA) BERHAD', 'PCBCMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CIMB BANK (L) LIMITED', 'CIBBMYKA', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    // This row and the next hold the same name exactly, and the row after them
                    // starts with the same words but adds text after a comma. Prefix searches on
                    // BankName therefore return more rows than exact matches.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CIMB BANK BERHAD', 'CIBBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CIMB BANK BERHAD', 'CIBBMYKLSBL', 'KUALA LUMPUR', '(SECURITIES BORROWING AND LENDING)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CIMB BANK BERHAD, LABUAN OFFSHORE BRANCH', 'CIBBMY2L', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CIMB INVESTMENT BANK BERHAD', 'COIMMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CIMB ISLAMIC BANK BERHAD', 'CTBBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CIMB-PRINCIPAL ASSET MANAGEMENT BERHAD', 'CANHMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CITIBANK BERHAD', 'CITIMYKLPEN', 'GEORGETOWN', '(PENANG BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    // The City value itself contains a comma. Because it sits inside single
                    // quotes, the database reads it as part of one value and not as a separator
                    // between VALUES items. Some cities are stored as a bare name and others as a
                    // city-and-state pair, so filters on City need to allow both forms.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CITIBANK BERHAD', 'CITIMYKLJOD', 'JOHOR BAHRU, JOHOR', '(JOHOR BAHRU BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CITIBANK BERHAD', 'CITIMYKL', 'KUALA LUMPUR', '(JALAN AMPANG)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('CITIBANK BERHAD', 'CITIMYKLLAB', 'KUALA LUMPUR', '(LAB)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('DBS BANK LTD, LABUAN BRANCH', 'DBSSMY2A', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('DEUTSCHE BANK (MALAYSIA) BERHAD', 'DEUTMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('DEUTSCHE BANK (MALAYSIA) BERHAD', 'DEUTMYKLGMO', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('DEUTSCHE BANK (MALAYSIA) BERHAD', 'DEUTMYKLIBW', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    // Branch text may contain commas too, as here, and the same quoting rule keeps
                    // it as one value.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('DEUTSCHE BANK (MALAYSIA) BERHAD', 'DEUTMYKLISB', 'KUALA LUMPUR', '(INTERNATIONAL ISLAMIC BANKING, MALAYSIA BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('DEUTSCHE BANK (MALAYSIA) BERHAD', 'DEUTMYKLBLB', 'LABUAN', '(LABUAN BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('EXPORT-IMPORT BANK OF MALAYSIA BERHAD', 'EXMBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('FELDA GLOBAL VENTURES CAPITAL SDN. BHD.', 'FGVCMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('FIDELITY ASIA BANK LTD', 'FABEMY22', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('FIRST EAST EXPORT BANK', 'FEEBMYKA', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('HONG LEONG BANK BERHAD', 'HLBBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('HONG LEONG BANK BERHAD, LABUAN INTERNATIONAL BRANCH', 'HLBLMY22', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('HONG LEONG INVESTMENT BANK BERHAD', 'HLIVMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('HONG LEONG ISLAMIC BANK BERHAD', 'HLIBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('HSBC (MALAYSIA) TRUSTEE BERHAD', 'HSTMMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('HSBC (MALAYSIA) TRUSTEE BERHAD', 'HSTMMYKLGWS', 'KUALA LUMPUR', '(GLOBAL WEALTH SOLUTIONS)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('HSBC AMANAH MALAYSIA BERHAD', 'HMABMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('HSBC BANK MALAYSIA BERHAD', 'HBMBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('IBH INVESTMENT BANK LIMITED', 'IBHIMY2L', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('INDIA INTERNATIONAL BANK (MALAYSIA) BERHAD', 'IIMBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('INDUSTRIAL AND COMMERCIAL BANK OF CHINA (MALAYSIA) BERHAD.', 'ICBKMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('INDUSTRIAL AND COMMERCIAL BANK OF CHINA (MALAYSIA) BERHAD.', 'ICBKMYKLLAB', 'LABUAN', '(LABUAN BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    // Three rows in a row share this exact name, and only the first has an empty
                    // Branch. The fourth row spells the name differently and so counts as a
                    // separate entry in any name comparison.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('J.P.MORGAN CHASE BANK BERHAD', 'CHASMYKX', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('J.P.MORGAN CHASE BANK BERHAD', 'CHASMYKXSEC', 'KUALA LUMPUR', '(JPMORGAN SECURITIES - MALAYSIA)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('J.P.MORGAN CHASE BANK BERHAD', 'CHASMYKXKEY', 'KUALA LUMPUR', '(TEST KEY AND BKE ADMINISTRATION)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('JPMORGAN CHASE BANK, N.A., LABUAN BRANCH', 'CHASMY2A', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('KAF INVESTMENT BANK BERHAD', 'KAFBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('KENANGA INVESTMENT BANK BERHAD', 'ECMLMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('KUWAIT FINANCE HOUSE (MALAYSIA) BERHAD', 'KFHOMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    // Starts a run of 25 consecutive rows that all carry this exact BankName and
                    // differ only by code, city and branch. This is the largest group of same-name
                    // rows in the seed.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLBWC', 'BUTTERWORTH, PENANG', '(TRADE FINANCE CENTER)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLIPH', 'IPOH, PERAK', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLJOB', 'JOHOR BAHRU, JOHOR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLKIN', 'KOTA KINABALU, SABAH', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLBAN', 'KUALA LUMPUR', '(BANGSAR BARU BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLBBG', 'KUALA LUMPUR', '(BUKIT BINTANG BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLWEB', 'KUALA LUMPUR', '(CASH MANAGEMENT DEPARTMENT)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLCSD', 'KUALA LUMPUR', '(CUSTODIAN SERVICES DEPARTMENT)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLKEP', 'KUALA LUMPUR', '(KEPONG BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLPUD', 'KUALA LUMPUR', '(PUDU BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLSUB', 'KUALA LUMPUR', '(SUBANG AIRPORT)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLKLC', 'KUALA LUMPUR', '(TRADE FINANCE CENTER)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLWSD', 'KUALA LUMPUR', '(WISMA SIME DARBY BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLMAL', 'MALACCA, MALACCA', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLPSG', 'PASIR GUDANG, JOHOR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLPEN', 'PENANG, PENANG', '')");
                    ExecuteNonQueryCommand(sql, false);

                    // Same name and same City string as the row above; only the code and the
                    // Branch text separate them, so grouping by City merges the two.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLPGC', 'PENANG, PENANG', '(TRADE FINANCE CENTER)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLPJY', 'PETALING JAYA, SELANGOR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLPJC', 'PETALING JAYA, SELANGOR', '(TRADE FINANCE CENTER)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLYSL', 'PETALING JAYA, SELANGOR', '(YONG SHOOK LIN BRANCH)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLPKG', 'PORT KLANG, SELANGOR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLSBN', 'SEREMBAN, NEGERI SEMBILAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLSHA', 'SHAH ALAM, SELANGOR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYAN BANKING BERHAD (MAYBANK)', 'MBBEMYKLSAC', 'SHAH ALAM, SELANGOR', '(TRADE FINANCE CENTER)')");
                    ExecuteNonQueryCommand(sql, false);

                    // Here City is a single place name with no state, unlike the city-and-state
                    // pairs just above. City is plain free text and not a normalised key.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MALAYSIA AIRLINES BERHAD', 'MAYHMY22', 'SUBANG', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MAX MONEY SDN BHD', 'MMSBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MAYBANK INTERNATIONAL (L) LTD.', 'MBBEMYKA', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MAYBANK INTERNATIONAL LABUAN BRANCH', 'MBBEMY2L', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MAYBANK INVESTMENT BANK BERHAD', 'MBEAMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MAYBANK ISLAMIC BERHAD', 'MBISMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MEGA INTERNATIONAL COMMERCIAL BANK CO., LTD. LABUAN BRANCH', 'ICBCMY2L', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MERCEDES-BENZ MALAYSIA SDN. BHD.', 'DABEMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MERCEDES-BENZ SERVICES MALAYSIA SDN. BHD.', 'MBSMMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MIDDLE EAST INVESTMENT BANK LTD', 'MEIBMYKA', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MIZUHO BANK (MALAYSIA) BERHAD', 'MHCBMYKA', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('MIZUHO BANK, LTD., LABUAN BRANCH', 'MHCBMY2L', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('NATIONAL BANK OF ABU DHABI', 'NBADMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('NATIONAL BANK OF ABU DHABI', 'NBADMYKLLAU', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('NOMURA ASSET MANAGEMENT MALAYSIA SDN BHD', 'NOCMMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('OCBC AL-AMIN BANK BERHAD', 'OABBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('OCBC BANK (MALAYSIA) BERHAD', 'OCBCMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('OVERSEA-CHINESE BANKING CORP. LTD, LABUAN BRANCH', 'OCBCMYKA', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('PETROLIAM NASIONAL BERHAD', 'PTROMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('PETROLIAM NASIONAL BERHAD', 'PTROMYKLFSD', 'KUALA LUMPUR', '(KLCC)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('PG ASIA INVESTMENT BANK LTD', 'AINEMY22', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('POS MALAYSIA BERHAD', 'POSMMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('PUBLIC BANK (L) LTD', 'PBLLMYKA', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('PUBLIC BANK BERHAD', 'PBBEMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('PUBLIC ISLAMIC BANK BERHAD', 'PUIBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('RHB BANK (L) LTD', 'RHBBMYKA', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('RHB BANK BERHAD', 'RHBBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('RHB INVESTMENT BANK BERHAD', 'OSKIMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('RHB ISLAMIC BANK BERHAD', 'RHBAMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    // Here Branch describes a scope rather than a location, so the column holds
                    // arbitrary descriptive text; nothing in this method checks or constrains its
                    // content.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('STANDARD CHARTERED BANK MALAYSIA BERHAD', 'SCBLMYKX', 'KUALA LUMPUR', '(ALL OFFICES IN MALAYSIA)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('STANDARD CHARTERED BANK MALAYSIA BERHAD', 'SCBLMYKXLAB', 'LABUAN', '(LABUAN OFFSHORE BANKING UNIT ONLY)')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('STANDARD CHARTERED SAADIQ BERHAD', 'SCSRMYKK', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('SUMITOMO MITSUI BANKING CORPORATION', 'SMBCMYKA', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('SUMITOMO MITSUI BANKING CORPORATION MALAYSIA BERHAD', 'SMBCMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('THE BANK OF NOVA SCOTIA BERHAD', 'NOSCMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('THE HONGKONG AND SHANGHAI BANKING CORPORATION LIMITED', 'HSBCMYKA', 'LABUAN', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('TMC SERVICES SDN. BHD.', 'TMCBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('UNITED OVERSEAS BANK (MALAYSIA) BERHAD', 'UOVBMYKL', 'KUALA LUMPUR', '')");
                    ExecuteNonQueryCommand(sql, false);

                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('UNITED OVERSEAS BANK (MALAYSIA) BERHAD', 'UOVBMYKLCND', 'KUALA LUMPUR', '(CUSTODIAN AND NOMINEES DEPARTMENT)')");
                    ExecuteNonQueryCommand(sql, false);

                    // Last statement of the seed. Once these rows are present, a later run sees a
                    // non-zero count and skips the block, whatever the stored version is.
                    sql = string.Format("Insert into PaymentBanks(BankName, BankCode, City, Branch) Values ('UNITED OVERSEAS BANK LIMITED LABUAN BRANCH', 'UOVBMY2L', 'LABUAN', '')");
                    // Like every call above, a failure here propagates out of the method, and
                    // nothing in this method undoes the statements that ran before it.
                    ExecuteNonQueryCommand(sql, false);
                }
            }

        }
    }
}
