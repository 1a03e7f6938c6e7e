/*
 * Assigns each listed table the number written to refOutercodes.ObjectType for its outercodes. The
 * members run from 1 to 48 with no gaps or repeats.
 */
namespace OBMETRO.SQLiteTransport.Realization
{
    /// <summary>
    /// Object type written to refOutercodes.ObjectType for a table's outercodes; 0 (no member) is
    /// written for tables not listed.
    /// </summary>
    public enum OutercodesCustomTableType
    {
        /// <summary>
        /// These numbers are stored in the database, so renumbering a member changes how rows
        /// already written are read back. A new table should take the next unused number, 49.
        /// </summary>
        refQstTemplates = 1,
        refQstTemplatesRoutes = 2,
        refQstTemplatesBuypoints = 3,
        refQstTopics = 4,
        refGoodsMix = 5,
        refQstTemplatesRows = 6,
        refQstTemplatesRowsDefValues = 7,
        refAddressClassifier = 8,
        refAttributes = 9,
        refBuyPoints = 10,
        refQstAnswers = 11,
        refBuyerCAgents = 12,
        refBuyerTypes = 13,
        refBuyers = 14,
        refQuestionsAnswers = 15,
        refCashRegisters = 16,
        refClassifiers = 17,
        refCounteragentsEx = 18,
        refCountries = 19,
        refCurrencies = 20,
        refDiscounts = 21,
        refSegments = 22,
        refDistribChannels = 23,
        refDistributors = 24,
        refEmployeesPositions = 25,
        refEmployeesRoles = 26,
        refFirms = 27,
        refPropertiesHistory = 28,
        refGoods = 29,
        refGoodsGroups = 30,
        refGoodsUnits = 31,
        refOwnJuridicalPersons = 32,
        refPhotoObjects = 33,
        refPhysicalPersons = 34,
        refPositions = 35,
        refPriceList = 36,
        refPriceTypes = 37,
        refRoles = 38,
        refRoutes = 39,
        refStores = 40,
        refUnits = 41,
        refVATRates = 42,
        refBuypointTypes = 43,
        /// <summary>
        /// DocJournal and jrnVisits are the only members without the ref prefix; they are numbered
        /// like the others.
        /// </summary>
        DocJournal = 44,
        jrnVisits = 45,
        refDC = 46,
        refFilters = 47,
        refPayTypes = 48
    }
}
