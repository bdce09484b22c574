/*
 * Enumerates RDO codes, each with a caption naming a place or office, nested in regions that only
 * group the source text. No member sets a value, so the compiler numbers them from 0 in
 * declaration order, and the digits in a name are not its integer. Lettered pairs such as RDO017A
 * and RDO017B take two consecutive integers, and the jump in names from RDO115 to RDO122 leaves no
 * gap in the integers.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Adding, removing or moving a member shifts the integer of every member after it, so an
    /// integer saved earlier would then read as a different code; only members appended after
    /// RDO123 leave existing values as they are.
    /// </summary>
    public enum RDOInfo
    {
        #region RDO
        #region Luzon

        #region Ilocos Region
        /// <summary>
        /// RDO001 comes first and has the value 0, which is also what an RDOInfo field holds before
        /// anything is assigned.
        /// </summary>
        [XafDisplayName("Laoag City, Ilocos Norte")]
        RDO001,
        [XafDisplayName("Vigan, Ilocos Sur")]
        RDO002,
        [XafDisplayName("San Fernando, La Union")]
        RDO003,
        [XafDisplayName("Calasiao, West Pangasinan")]
        RDO004,
        [XafDisplayName("Alaminos, West Pangasinan")]
        RDO005,
        [XafDisplayName("Urdaneta, East Pangasinan")]
        RDO006,
        #endregion

        #region Cordillera Administrative Region
        /// <summary>
        /// The Cordillera members start at 6, after the six Ilocos members 0 to 5, so RDO007 is 6
        /// and RDO012 is 11.
        /// </summary>
        [XafDisplayName("Bangued, Abra")]
        RDO007,
        [XafDisplayName("Baguio City")]
        RDO008,
        [XafDisplayName("La Trinidad, Benguet")]
        RDO009,
        [XafDisplayName("Bontoc, Mt. Province")]
        RDO010,
        [XafDisplayName("Tabuk, Kalinga-Apayao")]
        RDO011,
        [XafDisplayName("Lagawe, Ifugao")]
        RDO012,
        #endregion

        #region Region 2 (Cagayan Valley)
        /// <summary>
        /// RDO013 to RDO016 take 12 to 15, one below their digits, as every member has been since
        /// RDO001.
        /// </summary>
        [XafDisplayName("Tuguegarao, Cagayan")]
        RDO013,
        [XafDisplayName("Bayombong, Nueva Vizcaya")]
        RDO014,
        [XafDisplayName("Iligan, Isabela")]
        RDO015,
        [XafDisplayName("Cabarroguis, Quirino")]
        RDO016,
        #endregion

        #region Region 3 (Central Luzon)
        /// <summary>
        /// RDO017A has the value 16 and RDO017B 17, so RDO018 lands on 18 and the digits match the
        /// values until the next lettered pair.
        /// </summary>
        [XafDisplayName("Tarlac, Tarlac City")]
        RDO017A,
        [XafDisplayName("Paniqui, Tarlac")]
        RDO017B,
        [XafDisplayName("Olongapo City")]
        RDO018,
        [XafDisplayName("SBMA")]
        RDO019,
        [XafDisplayName("Balanga, Bataan")]
        RDO020,
        [XafDisplayName("North Pampanga")]
        RDO021A,
        /// <summary>
        /// RDO021B takes 22, pushing RDO022 to 23; each lettered pair from here adds one more to
        /// the gap between a name's digits and its value.
        /// </summary>
        [XafDisplayName("South Pampanga")]
        RDO021B,
        [XafDisplayName("Baler, Aurora")]
        RDO022,
        [XafDisplayName("North Nueva Ecija")]
        RDO023A,
        [XafDisplayName("South Nueva Ecija")]
        RDO023B,
        [XafDisplayName("Valenzuela")]
        RDO024,
        [XafDisplayName("Plaridel, Bulacan")]
        RDO025A,
        [XafDisplayName("Marilao, Bulacan")]
        RDO025B,
        #endregion

        #region National Capital Region
        /// <summary>
        /// RDO026 is 29, three above its digits, after the pairs at 021, 023 and 025.
        /// </summary>
        [XafDisplayName("Malabon, Navotas")]
        RDO026,
        [XafDisplayName("Caloocan City")]
        RDO027,
        [XafDisplayName("Novaliches")]
        RDO028,
        [XafDisplayName("San Nicolas, Tondo")]
        RDO029,
        [XafDisplayName("Binondo")]
        RDO030,
        [XafDisplayName("Sta. Cruz")]
        RDO031,
        [XafDisplayName("Quiapo-Sampaloc-San Miguel")]
        RDO032,
        [XafDisplayName("Intramuros-Ermita-Malate")]
        RDO033,
        [XafDisplayName("Paco-Pandacan-Sta. Ana")]
        RDO034,
        #endregion

        #region Region 4-A (Southern Luzon)
        /// <summary>
        /// RDO035 starts this group at 38, and RDO043A and RDO043B take 46 and 47.
        /// </summary>
        [XafDisplayName("Romblon")]
        RDO035,
        [XafDisplayName("Puerto Princesa")]
        RDO036,
        [XafDisplayName("San Jose, Occidental Mindoro")]
        RDO037,
        [XafDisplayName("North, Quezon City")]
        RDO038,
        [XafDisplayName("South, Quezon City")]
        RDO039,
        [XafDisplayName("Cubao")]
        RDO040,
        [XafDisplayName("Mandaluyong")]
        RDO041,
        [XafDisplayName("San Juan")]
        RDO042,
        [XafDisplayName("East Pasig")]
        RDO043A,
        [XafDisplayName("West Pasig")]
        RDO043B,
        [XafDisplayName("Taguig-Pateros")]
        RDO044,
        [XafDisplayName("Marikina")]
        RDO045,
        [XafDisplayName("Cainta-Taytay")]
        RDO046,
        [XafDisplayName("East Makati")]
        RDO047,
        [XafDisplayName("West Makati")]
        RDO048,
        [XafDisplayName("North Makati")]
        RDO049,
        [XafDisplayName("South Makati")]
        RDO050,
        [XafDisplayName("Pasay City")]
        RDO051,
        [XafDisplayName("Paranaque")]
        RDO052,
        /// <summary>
        /// RDO053A and RDO053B take 57 and 58, and RDO054A and RDO054B take 59 and 60, so RDO055 is
        /// 61.
        /// </summary>
        [XafDisplayName("Las Pinas City")]
        RDO053A,
        [XafDisplayName("Muntinlupa City")]
        RDO053B,
        [XafDisplayName("Trece Martirez City, South Cavite")]
        RDO054A,
        [XafDisplayName("Bacoor, North Cavite")]
        RDO054B,
        [XafDisplayName("San Pablo City")]
        RDO055,
        [XafDisplayName("Calamba, Laguna")]
        RDO056,
        [XafDisplayName("San Pedro, Laguna")]
        RDO057,
        [XafDisplayName("Batangas City")]
        RDO058,
        [XafDisplayName("Lipa City")]
        RDO059,
        [XafDisplayName("Lucena City")]
        RDO060,
        [XafDisplayName("Gumaca, Quezon")]
        RDO061,
        [XafDisplayName("Boac, Marinduque")]
        RDO062,
        [XafDisplayName("Calapan, Oriental Mindoro")]
        RDO063,
        [XafDisplayName("Daet, Camarines Norte")]
        RDO064,
        [XafDisplayName("Naga City")]
        RDO065,
        [XafDisplayName("Iriga City")]
        RDO066,
        [XafDisplayName("Legazpi City")]
        RDO067,
        [XafDisplayName("Sorsogon, Sorsogon")]
        RDO068,
        [XafDisplayName("Virac, Catanduanes")]
        RDO069,
        /// <summary>
        /// RDO070 is 76, the last member in the Luzon group.
        /// </summary>
        [XafDisplayName("Masbate, Masbate")]
        RDO070,
        #endregion
        #endregion

        #region Visayas

        #region Region 6 (Western Visayas)
        /// <summary>
        /// RDO071 starts the Visayas group at 77; RDO078 is 84.
        /// </summary>
        [XafDisplayName("Kalibo, Aklan")]
        RDO071,
        [XafDisplayName("Roxas City")]
        RDO072,
        [XafDisplayName("San Jose, Antique")]
        RDO073,
        [XafDisplayName("Iloilo City")]
        RDO074,
        [XafDisplayName("Zarraga, Iloilo City")]
        RDO075,
        [XafDisplayName("Victorias, Northern Negros Occ.")]
        RDO076,
        [XafDisplayName("Bacolod City")]
        RDO077,
        [XafDisplayName("SBinalbagan, Negros Occidental")]
        RDO078,
        #endregion

        #region Region 7 (Central Visayas)
        /// <summary>
        /// RDO079 to RDO084 take 85 to 90, six above their digits.
        /// </summary>
        [XafDisplayName("Dumaguete City")]
        RDO079,
        [XafDisplayName("Mandaue City")]
        RDO080,
        [XafDisplayName("Cebu City North")]
        RDO081,
        [XafDisplayName("Cebu City South")]
        RDO082,
        [XafDisplayName("Talisay Cebu")]
        RDO083,
        [XafDisplayName("Tagbilaran City")]
        RDO084,
        #endregion

        #region Region 8 (Eastern Visayas)
        /// <summary>
        /// RDO085 to RDO090 take 91 to 96, closing the Visayas group.
        /// </summary>
        [XafDisplayName("Catarman, Northern Samar")]
        RDO085,
        [XafDisplayName("Borongan, Eastern Samar")]
        RDO086,
        [XafDisplayName("Catbalogan, Western Samar")]
        RDO087,
        [XafDisplayName("Tacloban City")]
        RDO088,
        [XafDisplayName("Ormoc City")]
        RDO089,
        [XafDisplayName("Maasin, Southern Leyte")]
        RDO090,
        #endregion
        #endregion

        #region Mindanao

        #region Region 9 (Zamboanga Peninsula)
        /// <summary>
        /// RDO091 starts the Mindanao group at 97, and RDO093A and RDO093B take 99 and 100.
        /// </summary>
        [XafDisplayName("Dipolog City")]
        RDO091,
        [XafDisplayName("Pagadian City")]
        RDO092,
        [XafDisplayName("Zamboanga City")]
        RDO093A,
        [XafDisplayName("Zamboanga Sibugay")]
        RDO093B,
        [XafDisplayName("Isabela, Basilan")]
        RDO094,
        [XafDisplayName("Jolo, Sulu")]
        RDO095,
        [XafDisplayName("Bongao, Tawi-Tawi")]
        RDO096,
        #endregion

        #region Region 10 (Northern Mindanao)
        /// <summary>
        /// RDO097 to RDO102 take 104 to 109, seven above their digits.
        /// </summary>
        [XafDisplayName("Gingoog City")]
        RDO097,
        [XafDisplayName("Cagayan de Oro City")]
        RDO098,
        [XafDisplayName("Malaybalay, Bukidnon")]
        RDO099,
        [XafDisplayName("Ozamis City")]
        RDO100,
        [XafDisplayName("Iligan City")]
        RDO101,
        [XafDisplayName("Marawi City")]
        RDO102,
        #endregion

        #region Region 13/Caraga
        /// <summary>
        /// RDO103 to RDO106 take 110 to 113.
        /// </summary>
        [XafDisplayName("Butuan City")]
        RDO103,
        [XafDisplayName("Bayugan, Agusan del Sur")]
        RDO104,
        [XafDisplayName("Surigao City")]
        RDO105,
        [XafDisplayName("Tandag, Surigao del Sur")]
        RDO106,
        #endregion

        #region Region 12/ARMM
        /// <summary>
        /// RDO107 to RDO111 take 114 to 118.
        /// </summary>
        [XafDisplayName("Cotabato City")]
        RDO107,
        [XafDisplayName("Kidapawan, North Cotabato")]
        RDO108,
        [XafDisplayName("Tacurong, Sultan Kudarat")]
        RDO109,
        [XafDisplayName("General Santos City")]
        RDO110,
        [XafDisplayName("Koronadal, South Cotabato")]
        RDO111,
        #endregion

        #region Region 11/Southern Mindanao
        [XafDisplayName("Tagum, Davao del Norte")]
        RDO112,
        /// <summary>
        /// RDO113A and RDO113B take 120 and 121, so RDO114 is 122 and RDO115 is 123.
        /// </summary>
        [XafDisplayName("West Davao City")]
        RDO113A,
        [XafDisplayName("East Davao City")]
        RDO113B,
        [XafDisplayName("Mati, Davao Oriental")]
        RDO114,
        [XafDisplayName("Digos, Davao del Sur")]
        RDO115,
        #endregion
        #endregion

        #region Special Offices

        #region Region 4(a) Special Office
        /// <summary>
        /// RDO122 follows RDO115 directly and so has the value 124; the integer 122 belongs to
        /// RDO114, not to this member.
        /// </summary>
        [XafDisplayName("Makati Large Taxpayers District Office")]
        RDO122,
        #endregion

        #region Region 7 Spececial Office
        /// <summary>
        /// RDO123 is the last member, with the value 125; a member appended after it would get 126.
        /// </summary>
        [XafDisplayName("Cebu Large Taxpayer District Office")]
        RDO123,
        #endregion
        #endregion
        #endregion
    }
}
