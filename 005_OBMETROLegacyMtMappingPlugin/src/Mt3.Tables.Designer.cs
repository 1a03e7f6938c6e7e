namespace OBMETRO.LegacyMtMappingPlugin {
    using System.Data;

    /// <summary>
    /// The typed tables of Mt3: each table the conversions use, with the columns they read and write
    /// (named and typed as the conversions use them); the other tables are made empty, by name.
    /// </summary>
    public partial class Mt3 {
        internal void InitVars() {
            this.InitVars(true);
        }

        private void SchemaChanged(object sender, global::System.ComponentModel.CollectionChangeEventArgs e) {
            if (e.Action == global::System.ComponentModel.CollectionChangeAction.Remove) {
                this.InitVars();
            }
        }

        public chGetIdDataTable chGetId { get { return this.tablechGetId; } }
        public ConstsDataTable Consts { get { return this.tableConsts; } }
        public dhGoodsReturnDataTable dhGoodsReturn { get { return this.tabledhGoodsReturn; } }
        public dhMerchandiseDataTable dhMerchandise { get { return this.tabledhMerchandise; } }
        public dhPreOrderDataTable dhPreOrder { get { return this.tabledhPreOrder; } }
        public dhReceiptCashOrderDataTable dhReceiptCashOrder { get { return this.tabledhReceiptCashOrder; } }
        public dhSalesDataTable dhSales { get { return this.tabledhSales; } }
        public DocJournalDataTable DocJournal { get { return this.tableDocJournal; } }
        public drGoodsReturnDataTable drGoodsReturn { get { return this.tabledrGoodsReturn; } }
        public drMerchandiseDataTable drMerchandise { get { return this.tabledrMerchandise; } }
        public drPreOrderDataTable drPreOrder { get { return this.tabledrPreOrder; } }
        public drReceiptCashOrderDataTable drReceiptCashOrder { get { return this.tabledrReceiptCashOrder; } }
        public drSalesDataTable drSales { get { return this.tabledrSales; } }
        public enTimeZonesDataTable enTimeZones { get { return this.tableenTimeZones; } }
        public jrnAgentEventsDataTable jrnAgentEvents { get { return this.tablejrnAgentEvents; } }
        public JrnAgentGPSDataTable JrnAgentGPS { get { return this.tableJrnAgentGPS; } }
        public refBuyerCAgentsDataTable refBuyerCAgents { get { return this.tablerefBuyerCAgents; } }
        public refBuyersDataTable refBuyers { get { return this.tablerefBuyers; } }
        public refBuyPointsDataTable refBuyPoints { get { return this.tablerefBuyPoints; } }
        public refBuypointTypesDataTable refBuypointTypes { get { return this.tablerefBuypointTypes; } }
        public refClassifierNamesDataTable refClassifierNames { get { return this.tablerefClassifierNames; } }
        public refClassifiersDataTable refClassifiers { get { return this.tablerefClassifiers; } }
        public refCounteragentsExDataTable refCounteragentsEx { get { return this.tablerefCounteragentsEx; } }
        public refCountriesDataTable refCountries { get { return this.tablerefCountries; } }
        public refCurrenciesDataTable refCurrencies { get { return this.tablerefCurrencies; } }
        public refEmployeesPositionsDataTable refEmployeesPositions { get { return this.tablerefEmployeesPositions; } }
        public refEmployeesRolesDataTable refEmployeesRoles { get { return this.tablerefEmployeesRoles; } }
        public refGoodsDataTable refGoods { get { return this.tablerefGoods; } }
        public refGoodsGroupsDataTable refGoodsGroups { get { return this.tablerefGoodsGroups; } }
        public refGoodsUnitsDataTable refGoodsUnits { get { return this.tablerefGoodsUnits; } }
        public refMessageAgentsDataTable refMessageAgents { get { return this.tablerefMessageAgents; } }
        public refMessageBuyPointsDataTable refMessageBuyPoints { get { return this.tablerefMessageBuyPoints; } }
        public refMessagesDataTable refMessages { get { return this.tablerefMessages; } }
        public refOwnJuridicalPersonsDataTable refOwnJuridicalPersons { get { return this.tablerefOwnJuridicalPersons; } }
        public refPayTypesDataTable refPayTypes { get { return this.tablerefPayTypes; } }
        public refPhysicalPersonsDataTable refPhysicalPersons { get { return this.tablerefPhysicalPersons; } }
        public refPositionsDataTable refPositions { get { return this.tablerefPositions; } }
        public refPriceListDataTable refPriceList { get { return this.tablerefPriceList; } }
        public refPriceTypesDataTable refPriceTypes { get { return this.tablerefPriceTypes; } }
        public refPriceTypesClientsDataTable refPriceTypesClients { get { return this.tablerefPriceTypesClients; } }
        public refRoleRightsDataTable refRoleRights { get { return this.tablerefRoleRights; } }
        public refRolesDataTable refRoles { get { return this.tablerefRoles; } }
        public refRoutesDataTable refRoutes { get { return this.tablerefRoutes; } }
        public refRouteTerritoryDataTable refRouteTerritory { get { return this.tablerefRouteTerritory; } }
        public refRouteVisitsDataTable refRouteVisits { get { return this.tablerefRouteVisits; } }
        public refStoresDataTable refStores { get { return this.tablerefStores; } }
        public refTaskTypesDataTable refTaskTypes { get { return this.tablerefTaskTypes; } }
        public refUnitsDataTable refUnits { get { return this.tablerefUnits; } }
        public refVATRatesDataTable refVATRates { get { return this.tablerefVATRates; } }
        public rgBuyersDataTable rgBuyers { get { return this.tablergBuyers; } }
        public rgRestsDataTable rgRests { get { return this.tablergRests; } }
        public SettingsDataTable Settings { get { return this.tableSettings; } }
        public refDistributorsDataTable refDistributors { get { return this.tablerefDistributors; } }
        public refFirmsDataTable refFirms { get { return this.tablerefFirms; } }
        public refCATreatiesDataTable refCATreaties { get { return this.tablerefCATreaties; } }
        public refBuypointAgreementsDataTable refBuypointAgreements { get { return this.tablerefBuypointAgreements; } }

        public partial class alPositionVisionDataTable : MtDataTable<DataRow> { public alPositionVisionDataTable() : base("alPositionVision") { } internal alPositionVisionDataTable(DataTable table) : base(table) { } }
        public partial class AsynchStornoQueueCountDataTable : MtDataTable<DataRow> { public AsynchStornoQueueCountDataTable() : base("AsynchStornoQueueCount") { } internal AsynchStornoQueueCountDataTable(DataTable table) : base(table) { } }
        public partial class dhAdvertEquipmentDataTable : MtDataTable<DataRow> { public dhAdvertEquipmentDataTable() : base("dhAdvertEquipment") { } internal dhAdvertEquipmentDataTable(DataTable table) : base(table) { } }
        public partial class dhBankReceiptDataTable : MtDataTable<DataRow> { public dhBankReceiptDataTable() : base("dhBankReceipt") { } internal dhBankReceiptDataTable(DataTable table) : base(table) { } }
        public partial class dhExpenseCashOrderDataTable : MtDataTable<DataRow> { public dhExpenseCashOrderDataTable() : base("dhExpenseCashOrder") { } internal dhExpenseCashOrderDataTable(DataTable table) : base(table) { } }
        public partial class dhGoodsReceiptDataTable : MtDataTable<DataRow> { public dhGoodsReceiptDataTable() : base("dhGoodsReceipt") { } internal dhGoodsReceiptDataTable(DataTable table) : base(table) { } }
        public partial class dhGoodsRequestDataTable : MtDataTable<DataRow> { public dhGoodsRequestDataTable() : base("dhGoodsRequest") { } internal dhGoodsRequestDataTable(DataTable table) : base(table) { } }
        public partial class dhMoneyRequestDataTable : MtDataTable<DataRow> { public dhMoneyRequestDataTable() : base("dhMoneyRequest") { } internal dhMoneyRequestDataTable(DataTable table) : base(table) { } }
        public partial class dhMovementDataTable : MtDataTable<DataRow> { public dhMovementDataTable() : base("dhMovement") { } internal dhMovementDataTable(DataTable table) : base(table) { } }
        public partial class dhPackageRestsDataTable : MtDataTable<DataRow> { public dhPackageRestsDataTable() : base("dhPackageRests") { } internal dhPackageRestsDataTable(DataTable table) : base(table) { } }
        public partial class dhPackageSalesDataTable : MtDataTable<DataRow> { public dhPackageSalesDataTable() : base("dhPackageSales") { } internal dhPackageSalesDataTable(DataTable table) : base(table) { } }
        public partial class dhPhotoReportDataTable : MtDataTable<DataRow> { public dhPhotoReportDataTable() : base("dhPhotoReport") { } internal dhPhotoReportDataTable(DataTable table) : base(table) { } }
        public partial class dhRECODataTable : MtDataTable<DataRow> { public dhRECODataTable() : base("dhRECO") { } internal dhRECODataTable(DataTable table) : base(table) { } }
        public partial class dhSurveyDataTable : MtDataTable<DataRow> { public dhSurveyDataTable() : base("dhSurvey") { } internal dhSurveyDataTable(DataTable table) : base(table) { } }
        public partial class dhWorkingDayOfAgentDataTable : MtDataTable<DataRow> { public dhWorkingDayOfAgentDataTable() : base("dhWorkingDayOfAgent") { } internal dhWorkingDayOfAgentDataTable(DataTable table) : base(table) { } }
        public partial class drAdvertEquipmentDataTable : MtDataTable<DataRow> { public drAdvertEquipmentDataTable() : base("drAdvertEquipment") { } internal drAdvertEquipmentDataTable(DataTable table) : base(table) { } }
        public partial class drGoodsReceiptDataTable : MtDataTable<DataRow> { public drGoodsReceiptDataTable() : base("drGoodsReceipt") { } internal drGoodsReceiptDataTable(DataTable table) : base(table) { } }
        public partial class drGoodsRequestDataTable : MtDataTable<DataRow> { public drGoodsRequestDataTable() : base("drGoodsRequest") { } internal drGoodsRequestDataTable(DataTable table) : base(table) { } }
        public partial class drMovementDataTable : MtDataTable<DataRow> { public drMovementDataTable() : base("drMovement") { } internal drMovementDataTable(DataTable table) : base(table) { } }
        public partial class drPackageRestsDataTable : MtDataTable<DataRow> { public drPackageRestsDataTable() : base("drPackageRests") { } internal drPackageRestsDataTable(DataTable table) : base(table) { } }
        public partial class drPackageSalesDataTable : MtDataTable<DataRow> { public drPackageSalesDataTable() : base("drPackageSales") { } internal drPackageSalesDataTable(DataTable table) : base(table) { } }
        public partial class drPhotoReportDataTable : MtDataTable<DataRow> { public drPhotoReportDataTable() : base("drPhotoReport") { } internal drPhotoReportDataTable(DataTable table) : base(table) { } }
        public partial class drSurveyDataTable : MtDataTable<DataRow> { public drSurveyDataTable() : base("drSurvey") { } internal drSurveyDataTable(DataTable table) : base(table) { } }
        public partial class drSurveyValuesDataTable : MtDataTable<DataRow> { public drSurveyValuesDataTable() : base("drSurveyValues") { } internal drSurveyValuesDataTable(DataTable table) : base(table) { } }
        public partial class drWorkingDayOfAgentDataTable : MtDataTable<DataRow> { public drWorkingDayOfAgentDataTable() : base("drWorkingDayOfAgent") { } internal drWorkingDayOfAgentDataTable(DataTable table) : base(table) { } }
        public partial class enAACEventsDataTable : MtDataTable<DataRow> { public enAACEventsDataTable() : base("enAACEvents") { } internal enAACEventsDataTable(DataTable table) : base(table) { } }
        public partial class enAddAttrsTypesDataTable : MtDataTable<DataRow> { public enAddAttrsTypesDataTable() : base("enAddAttrsTypes") { } internal enAddAttrsTypesDataTable(DataTable table) : base(table) { } }
        public partial class enBuyersHistoryDataTable : MtDataTable<DataRow> { public enBuyersHistoryDataTable() : base("enBuyersHistory") { } internal enBuyersHistoryDataTable(DataTable table) : base(table) { } }
        public partial class enCntrAgentTypesDataTable : MtDataTable<DataRow> { public enCntrAgentTypesDataTable() : base("enCntrAgentTypes") { } internal enCntrAgentTypesDataTable(DataTable table) : base(table) { } }
        public partial class enComputeTypeDataTable : MtDataTable<DataRow> { public enComputeTypeDataTable() : base("enComputeType") { } internal enComputeTypeDataTable(DataTable table) : base(table) { } }
        public partial class enDiscountTypeDataTable : MtDataTable<DataRow> { public enDiscountTypeDataTable() : base("enDiscountType") { } internal enDiscountTypeDataTable(DataTable table) : base(table) { } }
        public partial class enDocStatusDataTable : MtDataTable<DataRow> { public enDocStatusDataTable() : base("enDocStatus") { } internal enDocStatusDataTable(DataTable table) : base(table) { } }
        public partial class enERightsDataTable : MtDataTable<DataRow> { public enERightsDataTable() : base("enERights") { } internal enERightsDataTable(DataTable table) : base(table) { } }
        public partial class enExchangeCommandsDataTable : MtDataTable<DataRow> { public enExchangeCommandsDataTable() : base("enExchangeCommands") { } internal enExchangeCommandsDataTable(DataTable table) : base(table) { } }
        public partial class enFacingDataTable : MtDataTable<DataRow> { public enFacingDataTable() : base("enFacing") { } internal enFacingDataTable(DataTable table) : base(table) { } }
        public partial class enFiltersTypesDataTable : MtDataTable<DataRow> { public enFiltersTypesDataTable() : base("enFiltersTypes") { } internal enFiltersTypesDataTable(DataTable table) : base(table) { } }
        public partial class enImportDocStateDataTable : MtDataTable<DataRow> { public enImportDocStateDataTable() : base("enImportDocState") { } internal enImportDocStateDataTable(DataTable table) : base(table) { } }
        public partial class enMerchParticipationDataTable : MtDataTable<DataRow> { public enMerchParticipationDataTable() : base("enMerchParticipation") { } internal enMerchParticipationDataTable(DataTable table) : base(table) { } }
        public partial class enNDSStatusDataTable : MtDataTable<DataRow> { public enNDSStatusDataTable() : base("enNDSStatus") { } internal enNDSStatusDataTable(DataTable table) : base(table) { } }
        public partial class enOperationTypesDataTable : MtDataTable<DataRow> { public enOperationTypesDataTable() : base("enOperationTypes") { } internal enOperationTypesDataTable(DataTable table) : base(table) { } }
        public partial class enPayStatusDataTable : MtDataTable<DataRow> { public enPayStatusDataTable() : base("enPayStatus") { } internal enPayStatusDataTable(DataTable table) : base(table) { } }
        public partial class enPrintDocTypeDataTable : MtDataTable<DataRow> { public enPrintDocTypeDataTable() : base("enPrintDocType") { } internal enPrintDocTypeDataTable(DataTable table) : base(table) { } }
        public partial class enRestsShowTypeDataTable : MtDataTable<DataRow> { public enRestsShowTypeDataTable() : base("enRestsShowType") { } internal enRestsShowTypeDataTable(DataTable table) : base(table) { } }
        public partial class enRightsDataTable : MtDataTable<DataRow> { public enRightsDataTable() : base("enRights") { } internal enRightsDataTable(DataTable table) : base(table) { } }
        public partial class enStoreTypesDataTable : MtDataTable<DataRow> { public enStoreTypesDataTable() : base("enStoreTypes") { } internal enStoreTypesDataTable(DataTable table) : base(table) { } }
        public partial class enTableFieldsDataTable : MtDataTable<DataRow> { public enTableFieldsDataTable() : base("enTableFields") { } internal enTableFieldsDataTable(DataTable table) : base(table) { } }
        public partial class enTablesDataTable : MtDataTable<DataRow> { public enTablesDataTable() : base("enTables") { } internal enTablesDataTable(DataTable table) : base(table) { } }
        public partial class enTablesUpDataTable : MtDataTable<DataRow> { public enTablesUpDataTable() : base("enTablesUp") { } internal enTablesUpDataTable(DataTable table) : base(table) { } }
        public partial class enTblFieldsUpDataTable : MtDataTable<DataRow> { public enTblFieldsUpDataTable() : base("enTblFieldsUp") { } internal enTblFieldsUpDataTable(DataTable table) : base(table) { } }
        public partial class FilterParamsDataTable : MtDataTable<DataRow> { public FilterParamsDataTable() : base("FilterParams") { } internal FilterParamsDataTable(DataTable table) : base(table) { } }
        public partial class JrnAgentGPSDetailsDataTable : MtDataTable<DataRow> { public JrnAgentGPSDetailsDataTable() : base("JrnAgentGPSDetails") { } internal JrnAgentGPSDetailsDataTable(DataTable table) : base(table) { } }
        public partial class jrnVisitsDataTable : MtDataTable<DataRow> { public jrnVisitsDataTable() : base("jrnVisits") { } internal jrnVisitsDataTable(DataTable table) : base(table) { } }
        public partial class nmDocNumbersDataTable : MtDataTable<DataRow> { public nmDocNumbersDataTable() : base("nmDocNumbers") { } internal nmDocNumbersDataTable(DataTable table) : base(table) { } }
        public partial class nmDocNumeratorsDataTable : MtDataTable<DataRow> { public nmDocNumeratorsDataTable() : base("nmDocNumerators") { } internal nmDocNumeratorsDataTable(DataTable table) : base(table) { } }
        public partial class refAACDataTable : MtDataTable<DataRow> { public refAACDataTable() : base("refAAC") { } internal refAACDataTable(DataTable table) : base(table) { } }
        public partial class refAACDocsDataTable : MtDataTable<DataRow> { public refAACDocsDataTable() : base("refAACDocs") { } internal refAACDocsDataTable(DataTable table) : base(table) { } }
        public partial class refAACRoutesDataTable : MtDataTable<DataRow> { public refAACRoutesDataTable() : base("refAACRoutes") { } internal refAACRoutesDataTable(DataTable table) : base(table) { } }
        public partial class refAACZonesDataTable : MtDataTable<DataRow> { public refAACZonesDataTable() : base("refAACZones") { } internal refAACZonesDataTable(DataTable table) : base(table) { } }
        public partial class refAddressAltNamesDataTable : MtDataTable<DataRow> { public refAddressAltNamesDataTable() : base("refAddressAltNames") { } internal refAddressAltNamesDataTable(DataTable table) : base(table) { } }
        public partial class refAddressClassifierDataTable : MtDataTable<DataRow> { public refAddressClassifierDataTable() : base("refAddressClassifier") { } internal refAddressClassifierDataTable(DataTable table) : base(table) { } }
        public partial class refAddressLevelsDataTable : MtDataTable<DataRow> { public refAddressLevelsDataTable() : base("refAddressLevels") { } internal refAddressLevelsDataTable(DataTable table) : base(table) { } }
        public partial class refAddressTypesDataTable : MtDataTable<DataRow> { public refAddressTypesDataTable() : base("refAddressTypes") { } internal refAddressTypesDataTable(DataTable table) : base(table) { } }
        public partial class refAgentTasksDataTable : MtDataTable<DataRow> { public refAgentTasksDataTable() : base("refAgentTasks") { } internal refAgentTasksDataTable(DataTable table) : base(table) { } }
        public partial class refAgreementsDataTable : MtDataTable<DataRow> { public refAgreementsDataTable() : base("refAgreements") { } internal refAgreementsDataTable(DataTable table) : base(table) { } }
        public partial class refAttributesDataTable : MtDataTable<DataRow> { public refAttributesDataTable() : base("refAttributes") { } internal refAttributesDataTable(DataTable table) : base(table) { } }
        public partial class refAttributesValuesDataTable : MtDataTable<DataRow> { public refAttributesValuesDataTable() : base("refAttributesValues") { } internal refAttributesValuesDataTable(DataTable table) : base(table) { } }
        public partial class refBuyerTypesDataTable : MtDataTable<DataRow> { public refBuyerTypesDataTable() : base("refBuyerTypes") { } internal refBuyerTypesDataTable(DataTable table) : base(table) { } }
        public partial class refBuypointPositionsDataTable : MtDataTable<DataRow> { public refBuypointPositionsDataTable() : base("refBuypointPositions") { } internal refBuypointPositionsDataTable(DataTable table) : base(table) { } }
        public partial class refCashRegistersDataTable : MtDataTable<DataRow> { public refCashRegistersDataTable() : base("refCashRegisters") { } internal refCashRegistersDataTable(DataTable table) : base(table) { } }
        public partial class refCodeGenerationTypesDataTable : MtDataTable<DataRow> { public refCodeGenerationTypesDataTable() : base("refCodeGenerationTypes") { } internal refCodeGenerationTypesDataTable(DataTable table) : base(table) { } }
        public partial class refConfigMTDataTable : MtDataTable<DataRow> { public refConfigMTDataTable() : base("refConfigMT") { } internal refConfigMTDataTable(DataTable table) : base(table) { } }
        public partial class refConfigMTConnectDataTable : MtDataTable<DataRow> { public refConfigMTConnectDataTable() : base("refConfigMTConnect") { } internal refConfigMTConnectDataTable(DataTable table) : base(table) { } }
        public partial class refConfigMTFilesDataTable : MtDataTable<DataRow> { public refConfigMTFilesDataTable() : base("refConfigMTFiles") { } internal refConfigMTFilesDataTable(DataTable table) : base(table) { } }
        public partial class refConfigRpConnectDataTable : MtDataTable<DataRow> { public refConfigRpConnectDataTable() : base("refConfigRpConnect") { } internal refConfigRpConnectDataTable(DataTable table) : base(table) { } }
        public partial class refConfigUploadDataTable : MtDataTable<DataRow> { public refConfigUploadDataTable() : base("refConfigUpload") { } internal refConfigUploadDataTable(DataTable table) : base(table) { } }
        public partial class refDayScheduleDataTable : MtDataTable<DataRow> { public refDayScheduleDataTable() : base("refDaySchedule") { } internal refDayScheduleDataTable(DataTable table) : base(table) { } }
        public partial class refDCDataTable : MtDataTable<DataRow> { public refDCDataTable() : base("refDC") { } internal refDCDataTable(DataTable table) : base(table) { } }
        public partial class refDCBuypointsDataTable : MtDataTable<DataRow> { public refDCBuypointsDataTable() : base("refDCBuypoints") { } internal refDCBuypointsDataTable(DataTable table) : base(table) { } }
        public partial class refDCDistributionsDataTable : MtDataTable<DataRow> { public refDCDistributionsDataTable() : base("refDCDistributions") { } internal refDCDistributionsDataTable(DataTable table) : base(table) { } }
        public partial class refDelayReasonsDataTable : MtDataTable<DataRow> { public refDelayReasonsDataTable() : base("refDelayReasons") { } internal refDelayReasonsDataTable(DataTable table) : base(table) { } }
        public partial class refDeliveringDataTable : MtDataTable<DataRow> { public refDeliveringDataTable() : base("refDelivering") { } internal refDeliveringDataTable(DataTable table) : base(table) { } }
        public partial class refDexObjectsDataTable : MtDataTable<DataRow> { public refDexObjectsDataTable() : base("refDexObjects") { } internal refDexObjectsDataTable(DataTable table) : base(table) { } }
        public partial class refDiscountListDataTable : MtDataTable<DataRow> { public refDiscountListDataTable() : base("refDiscountList") { } internal refDiscountListDataTable(DataTable table) : base(table) { } }
        public partial class refDiscountsDataTable : MtDataTable<DataRow> { public refDiscountsDataTable() : base("refDiscounts") { } internal refDiscountsDataTable(DataTable table) : base(table) { } }
        public partial class refDistribChannelsDataTable : MtDataTable<DataRow> { public refDistribChannelsDataTable() : base("refDistribChannels") { } internal refDistribChannelsDataTable(DataTable table) : base(table) { } }
        public partial class refDistributorSchedulesDataTable : MtDataTable<DataRow> { public refDistributorSchedulesDataTable() : base("refDistributorSchedules") { } internal refDistributorSchedulesDataTable(DataTable table) : base(table) { } }
        public partial class refDistributorsExtDataTable : MtDataTable<DataRow> { public refDistributorsExtDataTable() : base("refDistributorsExt") { } internal refDistributorsExtDataTable(DataTable table) : base(table) { } }
        public partial class refDocumentStatesDataTable : MtDataTable<DataRow> { public refDocumentStatesDataTable() : base("refDocumentStates") { } internal refDocumentStatesDataTable(DataTable table) : base(table) { } }
        public partial class refFiltersDataTable : MtDataTable<DataRow> { public refFiltersDataTable() : base("refFilters") { } internal refFiltersDataTable(DataTable table) : base(table) { } }
        public partial class refFilterZonesExtDataTable : MtDataTable<DataRow> { public refFilterZonesExtDataTable() : base("refFilterZonesExt") { } internal refFilterZonesExtDataTable(DataTable table) : base(table) { } }
        public partial class refFinCalendarDaysDataTable : MtDataTable<DataRow> { public refFinCalendarDaysDataTable() : base("refFinCalendarDays") { } internal refFinCalendarDaysDataTable(DataTable table) : base(table) { } }
        public partial class refFinCalendarMonthsDataTable : MtDataTable<DataRow> { public refFinCalendarMonthsDataTable() : base("refFinCalendarMonths") { } internal refFinCalendarMonthsDataTable(DataTable table) : base(table) { } }
        public partial class refFinCalendarYearsDataTable : MtDataTable<DataRow> { public refFinCalendarYearsDataTable() : base("refFinCalendarYears") { } internal refFinCalendarYearsDataTable(DataTable table) : base(table) { } }
        public partial class refGoodsCompetitorsDataTable : MtDataTable<DataRow> { public refGoodsCompetitorsDataTable() : base("refGoodsCompetitors") { } internal refGoodsCompetitorsDataTable(DataTable table) : base(table) { } }
        public partial class refGoodsMixDataTable : MtDataTable<DataRow> { public refGoodsMixDataTable() : base("refGoodsMix") { } internal refGoodsMixDataTable(DataTable table) : base(table) { } }
        public partial class refGoodsNewHtmlDataTable : MtDataTable<DataRow> { public refGoodsNewHtmlDataTable() : base("refGoodsNewHtml") { } internal refGoodsNewHtmlDataTable(DataTable table) : base(table) { } }
        public partial class refGoodsNewImageDataTable : MtDataTable<DataRow> { public refGoodsNewImageDataTable() : base("refGoodsNewImage") { } internal refGoodsNewImageDataTable(DataTable table) : base(table) { } }
        public partial class refGPSMapsDataTable : MtDataTable<DataRow> { public refGPSMapsDataTable() : base("refGPSMaps") { } internal refGPSMapsDataTable(DataTable table) : base(table) { } }
        public partial class refMessageDaysDataTable : MtDataTable<DataRow> { public refMessageDaysDataTable() : base("refMessageDays") { } internal refMessageDaysDataTable(DataTable table) : base(table) { } }
        public partial class refMTConfigsRoutesDataTable : MtDataTable<DataRow> { public refMTConfigsRoutesDataTable() : base("refMTConfigsRoutes") { } internal refMTConfigsRoutesDataTable(DataTable table) : base(table) { } }
        public partial class refObjectsDataTable : MtDataTable<DataRow> { public refObjectsDataTable() : base("refObjects") { } internal refObjectsDataTable(DataTable table) : base(table) { } }
        public partial class refObjectTypesRightsDataTable : MtDataTable<DataRow> { public refObjectTypesRightsDataTable() : base("refObjectTypesRights") { } internal refObjectTypesRightsDataTable(DataTable table) : base(table) { } }
        public partial class refOutercodesDataTable : MtDataTable<DataRow> { public refOutercodesDataTable() : base("refOutercodes") { } internal refOutercodesDataTable(DataTable table) : base(table) { } }
        public partial class refPhotoObjectsDataTable : MtDataTable<DataRow> { public refPhotoObjectsDataTable() : base("refPhotoObjects") { } internal refPhotoObjectsDataTable(DataTable table) : base(table) { } }
        public partial class refPlanBuyPointsDataExtDataTable : MtDataTable<DataRow> { public refPlanBuyPointsDataExtDataTable() : base("refPlanBuyPointsDataExt") { } internal refPlanBuyPointsDataExtDataTable(DataTable table) : base(table) { } }
        public partial class refPlanGoodsDataExtDataTable : MtDataTable<DataRow> { public refPlanGoodsDataExtDataTable() : base("refPlanGoodsDataExt") { } internal refPlanGoodsDataExtDataTable(DataTable table) : base(table) { } }
        public partial class refPlanRoutesDataTable : MtDataTable<DataRow> { public refPlanRoutesDataTable() : base("refPlanRoutes") { } internal refPlanRoutesDataTable(DataTable table) : base(table) { } }
        public partial class refPlansDataTable : MtDataTable<DataRow> { public refPlansDataTable() : base("refPlans") { } internal refPlansDataTable(DataTable table) : base(table) { } }
        public partial class refPlanZonesExtDataTable : MtDataTable<DataRow> { public refPlanZonesExtDataTable() : base("refPlanZonesExt") { } internal refPlanZonesExtDataTable(DataTable table) : base(table) { } }
        public partial class refPositionsDistributorsDataTable : MtDataTable<DataRow> { public refPositionsDistributorsDataTable() : base("refPositionsDistributors") { } internal refPositionsDistributorsDataTable(DataTable table) : base(table) { } }
        public partial class refPriceTypesBasesDataTable : MtDataTable<DataRow> { public refPriceTypesBasesDataTable() : base("refPriceTypesBases") { } internal refPriceTypesBasesDataTable(DataTable table) : base(table) { } }
        public partial class refPropertiesHistoryDataTable : MtDataTable<DataRow> { public refPropertiesHistoryDataTable() : base("refPropertiesHistory") { } internal refPropertiesHistoryDataTable(DataTable table) : base(table) { } }
        public partial class refQstAnswersDataTable : MtDataTable<DataRow> { public refQstAnswersDataTable() : base("refQstAnswers") { } internal refQstAnswersDataTable(DataTable table) : base(table) { } }
        public partial class refQstTemplatesDataTable : MtDataTable<DataRow> { public refQstTemplatesDataTable() : base("refQstTemplates") { } internal refQstTemplatesDataTable(DataTable table) : base(table) { } }
        public partial class refQstTemplatesBuypointsDataTable : MtDataTable<DataRow> { public refQstTemplatesBuypointsDataTable() : base("refQstTemplatesBuypoints") { } internal refQstTemplatesBuypointsDataTable(DataTable table) : base(table) { } }
        public partial class refQstTemplatesRoutesDataTable : MtDataTable<DataRow> { public refQstTemplatesRoutesDataTable() : base("refQstTemplatesRoutes") { } internal refQstTemplatesRoutesDataTable(DataTable table) : base(table) { } }
        public partial class refQstTemplatesRowsDataTable : MtDataTable<DataRow> { public refQstTemplatesRowsDataTable() : base("refQstTemplatesRows") { } internal refQstTemplatesRowsDataTable(DataTable table) : base(table) { } }
        public partial class refQstTemplatesRowsDefValuesDataTable : MtDataTable<DataRow> { public refQstTemplatesRowsDefValuesDataTable() : base("refQstTemplatesRowsDefValues") { } internal refQstTemplatesRowsDefValuesDataTable(DataTable table) : base(table) { } }
        public partial class refQstTemplatesTopicsDataTable : MtDataTable<DataRow> { public refQstTemplatesTopicsDataTable() : base("refQstTemplatesTopics") { } internal refQstTemplatesTopicsDataTable(DataTable table) : base(table) { } }
        public partial class refQstTopicsDataTable : MtDataTable<DataRow> { public refQstTopicsDataTable() : base("refQstTopics") { } internal refQstTopicsDataTable(DataTable table) : base(table) { } }
        public partial class refQuestionsAnswersDataTable : MtDataTable<DataRow> { public refQuestionsAnswersDataTable() : base("refQuestionsAnswers") { } internal refQuestionsAnswersDataTable(DataTable table) : base(table) { } }
        public partial class refRecvisitRightsDataTable : MtDataTable<DataRow> { public refRecvisitRightsDataTable() : base("refRecvisitRights") { } internal refRecvisitRightsDataTable(DataTable table) : base(table) { } }
        public partial class refRouteGoodsDataTable : MtDataTable<DataRow> { public refRouteGoodsDataTable() : base("refRouteGoods") { } internal refRouteGoodsDataTable(DataTable table) : base(table) { } }
        public partial class refScheduleObjectDaysDataTable : MtDataTable<DataRow> { public refScheduleObjectDaysDataTable() : base("refScheduleObjectDays") { } internal refScheduleObjectDaysDataTable(DataTable table) : base(table) { } }
        public partial class refScheduleObjectRoutesDataTable : MtDataTable<DataRow> { public refScheduleObjectRoutesDataTable() : base("refScheduleObjectRoutes") { } internal refScheduleObjectRoutesDataTable(DataTable table) : base(table) { } }
        public partial class refScheduleObjectsDataTable : MtDataTable<DataRow> { public refScheduleObjectsDataTable() : base("refScheduleObjects") { } internal refScheduleObjectsDataTable(DataTable table) : base(table) { } }
        public partial class refScheduleObjectZonesDataTable : MtDataTable<DataRow> { public refScheduleObjectZonesDataTable() : base("refScheduleObjectZones") { } internal refScheduleObjectZonesDataTable(DataTable table) : base(table) { } }
        public partial class refSegmentBuyPointsDataTable : MtDataTable<DataRow> { public refSegmentBuyPointsDataTable() : base("refSegmentBuyPoints") { } internal refSegmentBuyPointsDataTable(DataTable table) : base(table) { } }
        public partial class refSegmentsDataTable : MtDataTable<DataRow> { public refSegmentsDataTable() : base("refSegments") { } internal refSegmentsDataTable(DataTable table) : base(table) { } }
        public partial class refSplitFieldsDataTable : MtDataTable<DataRow> { public refSplitFieldsDataTable() : base("refSplitFields") { } internal refSplitFieldsDataTable(DataTable table) : base(table) { } }
        public partial class refTaskOutcomesDataTable : MtDataTable<DataRow> { public refTaskOutcomesDataTable() : base("refTaskOutcomes") { } internal refTaskOutcomesDataTable(DataTable table) : base(table) { } }
        public partial class refTypesOfPlanningDataTable : MtDataTable<DataRow> { public refTypesOfPlanningDataTable() : base("refTypesOfPlanning") { } internal refTypesOfPlanningDataTable(DataTable table) : base(table) { } }
        public partial class refTypesOfPlanningParamDataTable : MtDataTable<DataRow> { public refTypesOfPlanningParamDataTable() : base("refTypesOfPlanningParam") { } internal refTypesOfPlanningParamDataTable(DataTable table) : base(table) { } }
        public partial class refUploadNewItemsDataTable : MtDataTable<DataRow> { public refUploadNewItemsDataTable() : base("refUploadNewItems") { } internal refUploadNewItemsDataTable(DataTable table) : base(table) { } }
        public partial class refWeekScheduleDataTable : MtDataTable<DataRow> { public refWeekScheduleDataTable() : base("refWeekSchedule") { } internal refWeekScheduleDataTable(DataTable table) : base(table) { } }
        public partial class refZonesDataTable : MtDataTable<DataRow> { public refZonesDataTable() : base("refZones") { } internal refZonesDataTable(DataTable table) : base(table) { } }
        public partial class refZonesBuypointsDataTable : MtDataTable<DataRow> { public refZonesBuypointsDataTable() : base("refZonesBuypoints") { } internal refZonesBuypointsDataTable(DataTable table) : base(table) { } }
        public partial class refZonesGoodsDataTable : MtDataTable<DataRow> { public refZonesGoodsDataTable() : base("refZonesGoods") { } internal refZonesGoodsDataTable(DataTable table) : base(table) { } }
        public partial class rgCashRegistersDataTable : MtDataTable<DataRow> { public rgCashRegistersDataTable() : base("rgCashRegisters") { } internal rgCashRegistersDataTable(DataTable table) : base(table) { } }
        public partial class rgLastPrintDocNumDataTable : MtDataTable<DataRow> { public rgLastPrintDocNumDataTable() : base("rgLastPrintDocNum") { } internal rgLastPrintDocNumDataTable(DataTable table) : base(table) { } }
        public partial class obmetroDocsCheckInfoDataTable : MtDataTable<DataRow> { public obmetroDocsCheckInfoDataTable() : base("obmetroDocsCheckInfo") { } internal obmetroDocsCheckInfoDataTable(DataTable table) : base(table) { } }
        public partial class obmetroExchangeStatusDataTable : MtDataTable<DataRow> { public obmetroExchangeStatusDataTable() : base("obmetroExchangeStatus") { } internal obmetroExchangeStatusDataTable(DataTable table) : base(table) { } }
        public partial class rpTempTablesDataTable : MtDataTable<DataRow> { public rpTempTablesDataTable() : base("rpTempTables") { } internal rpTempTablesDataTable(DataTable table) : base(table) { } }
        public partial class sysverDataTable : MtDataTable<DataRow> { public sysverDataTable() : base("sysver") { } internal sysverDataTable(DataTable table) : base(table) { } }
        public partial class TableRulesDataTable : MtDataTable<DataRow> { public TableRulesDataTable() : base("TableRules") { } internal TableRulesDataTable(DataTable table) : base(table) { } }
        public partial class UpdatesDataTable : MtDataTable<DataRow> { public UpdatesDataTable() : base("Updates") { } internal UpdatesDataTable(DataTable table) : base(table) { } }
        public partial class UpdatesVersionsDataTable : MtDataTable<DataRow> { public UpdatesVersionsDataTable() : base("UpdatesVersions") { } internal UpdatesVersionsDataTable(DataTable table) : base(table) { } }
        public partial class XPObjectTypeDataTable : MtDataTable<DataRow> { public XPObjectTypeDataTable() : base("XPObjectType") { } internal XPObjectTypeDataTable(DataTable table) : base(table) { } }
        public partial class XPUISettingsDataTable : MtDataTable<DataRow> { public XPUISettingsDataTable() : base("XPUISettings") { } internal XPUISettingsDataTable(DataTable table) : base(table) { } }
        public partial class xp_ProcedureParamsDataTable : MtDataTable<DataRow> { public xp_ProcedureParamsDataTable() : base("xp_ProcedureParams") { } internal xp_ProcedureParamsDataTable(DataTable table) : base(table) { } }

        public partial class chGetIdDataTable : MtDataTable<chGetIdRow> {
            public chGetIdDataTable() : base("chGetId", "idDistr", typeof(long), "idRoute", typeof(long),
                "LastID", typeof(long), "IsLocal", typeof(bool)) { }
            internal chGetIdDataTable(DataTable table) : base(table) { }
            public chGetIdRow NewchGetIdRow() { return this.NewTypedRow(); }
            public void AddchGetIdRow(chGetIdRow row) { this.Rows.Add(row); }
            public chGetIdRow AddchGetIdRow(long idDistr, long idRoute, long LastID, bool IsLocal) {
                return this.AddTypedRow(idDistr, idRoute, LastID, IsLocal);
            }
        }

        public partial class chGetIdRow : DataRow {
            internal chGetIdRow(DataRowBuilder rb) : base(rb) { }
            public long idDistr { get { return (long)this["idDistr"]; } set { this["idDistr"] = value; } }
            public long idRoute { get { return (long)this["idRoute"]; } set { this["idRoute"] = value; } }
            public long LastID { get { return (long)this["LastID"]; } set { this["LastID"] = value; } }
            public bool IsLocal { get { return (bool)this["IsLocal"]; } set { this["IsLocal"] = value; } }
        }

        public partial class ConstsDataTable : MtDataTable<ConstsRow> {
            public ConstsDataTable() : base("Consts", "id", typeof(long), "CodeKey", typeof(string),
                "Value", typeof(string), "Type", typeof(string), "Description", typeof(string),
                "Details", typeof(string), "MTCode", typeof(int), "idDistr", typeof(long),
                "idGroup", typeof(long), "IsLocal", typeof(bool), "Deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal ConstsDataTable(DataTable table) : base(table) { }
            public ConstsRow NewConstsRow() { return this.NewTypedRow(); }
            public void AddConstsRow(ConstsRow row) { this.Rows.Add(row); }
        }

        public partial class ConstsRow : DataRow {
            internal ConstsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public string CodeKey { get { return (string)this["CodeKey"]; } set { this["CodeKey"] = value; } }
            public string Value { get { return (string)this["Value"]; } set { this["Value"] = value; } }
            public string Type { get { return (string)this["Type"]; } set { this["Type"] = value; } }
            public string Description { get { return (string)this["Description"]; } set { this["Description"] = value; } }
            public string Details { get { return (string)this["Details"]; } set { this["Details"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public long idDistr { get { return (long)this["idDistr"]; } set { this["idDistr"] = value; } }
            public long idGroup { get { return (long)this["idGroup"]; } set { this["idGroup"] = value; } }
            public bool IsLocal { get { return (bool)this["IsLocal"]; } set { this["IsLocal"] = value; } }
            public bool Deleted { get { return (bool)this["Deleted"]; } set { this["Deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class dhGoodsReturnDataTable : MtDataTable<dhGoodsReturnRow> {
            public dhGoodsReturnDataTable() : base("dhGoodsReturn", "id", typeof(long),
                "OpDate", typeof(global::System.DateTime), "idBuyer", typeof(long),
                "idCounteragent", typeof(long)) { }
            internal dhGoodsReturnDataTable(DataTable table) : base(table) { }
            public dhGoodsReturnRow NewdhGoodsReturnRow() { return this.NewTypedRow(); }
            public void AdddhGoodsReturnRow(dhGoodsReturnRow row) { this.Rows.Add(row); }
        }

        public partial class dhGoodsReturnRow : DataRow {
            internal dhGoodsReturnRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public global::System.DateTime OpDate { get { return (global::System.DateTime)this["OpDate"]; } set { this["OpDate"] = value; } }
            public long idBuyer { get { return (long)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public long idCounteragent { get { return (long)this["idCounteragent"]; } set { this["idCounteragent"] = value; } }
        }

        public partial class dhMerchandiseDataTable : MtDataTable<dhMerchandiseRow> {
            public dhMerchandiseDataTable() : base("dhMerchandise", "id", typeof(long)) { }
            internal dhMerchandiseDataTable(DataTable table) : base(table) { }
            public dhMerchandiseRow NewdhMerchandiseRow() { return this.NewTypedRow(); }
            public void AdddhMerchandiseRow(dhMerchandiseRow row) { this.Rows.Add(row); }
        }

        public partial class dhMerchandiseRow : DataRow {
            internal dhMerchandiseRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
        }

        public partial class dhPreOrderDataTable : MtDataTable<dhPreOrderRow> {
            public dhPreOrderDataTable() : base("dhPreOrder", "id", typeof(long),
                "OpDate", typeof(global::System.DateTime), "DeliveryDate", typeof(global::System.DateTime),
                "idBuyer", typeof(long), "idCounteragent", typeof(long), "idPayType", typeof(long),
                "idFirm", typeof(long), "idStore", typeof(long), "Amount", typeof(decimal)) { }
            internal dhPreOrderDataTable(DataTable table) : base(table) { }
            public dhPreOrderRow NewdhPreOrderRow() { return this.NewTypedRow(); }
            public void AdddhPreOrderRow(dhPreOrderRow row) { this.Rows.Add(row); }
        }

        public partial class dhPreOrderRow : DataRow {
            internal dhPreOrderRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public global::System.DateTime OpDate { get { return (global::System.DateTime)this["OpDate"]; } set { this["OpDate"] = value; } }
            public global::System.DateTime DeliveryDate { get { return (global::System.DateTime)this["DeliveryDate"]; } set { this["DeliveryDate"] = value; } }
            public long idBuyer { get { return (long)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public long idCounteragent { get { return (long)this["idCounteragent"]; } set { this["idCounteragent"] = value; } }
            public long idPayType { get { return (long)this["idPayType"]; } set { this["idPayType"] = value; } }
            public long idFirm { get { return (long)this["idFirm"]; } set { this["idFirm"] = value; } }
            public long idStore { get { return (long)this["idStore"]; } set { this["idStore"] = value; } }
            public decimal Amount { get { return (decimal)this["Amount"]; } set { this["Amount"] = value; } }
        }

        public partial class dhReceiptCashOrderDataTable : MtDataTable<dhReceiptCashOrderRow> {
            public dhReceiptCashOrderDataTable() : base("dhReceiptCashOrder", "id", typeof(long),
                "OpDate", typeof(global::System.DateTime), "idBuyer", typeof(long),
                "idCounterAgent", typeof(long)) { }
            internal dhReceiptCashOrderDataTable(DataTable table) : base(table) { }
            public dhReceiptCashOrderRow NewdhReceiptCashOrderRow() { return this.NewTypedRow(); }
            public void AdddhReceiptCashOrderRow(dhReceiptCashOrderRow row) { this.Rows.Add(row); }
        }

        public partial class dhReceiptCashOrderRow : DataRow {
            internal dhReceiptCashOrderRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public global::System.DateTime OpDate { get { return (global::System.DateTime)this["OpDate"]; } set { this["OpDate"] = value; } }
            public long idBuyer { get { return (long)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public long idCounterAgent { get { return (long)this["idCounterAgent"]; } set { this["idCounterAgent"] = value; } }
        }

        public partial class dhSalesDataTable : MtDataTable<dhSalesRow> {
            public dhSalesDataTable() : base("dhSales", "id", typeof(long), "idBuyer", typeof(long),
                "idCounteragent", typeof(long), "idPayType", typeof(long), "idFirm", typeof(long),
                "idAgreement", typeof(long), "isRetail", typeof(bool), "Discount", typeof(decimal),
                "DiscountAmount", typeof(decimal)) { }
            internal dhSalesDataTable(DataTable table) : base(table) { }
            public dhSalesRow NewdhSalesRow() { return this.NewTypedRow(); }
            public void AdddhSalesRow(dhSalesRow row) { this.Rows.Add(row); }
        }

        public partial class dhSalesRow : DataRow {
            internal dhSalesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idBuyer { get { return (long)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public long idCounteragent { get { return (long)this["idCounteragent"]; } set { this["idCounteragent"] = value; } }
            public long idPayType { get { return (long)this["idPayType"]; } set { this["idPayType"] = value; } }
            public long idFirm { get { return (long)this["idFirm"]; } set { this["idFirm"] = value; } }
            public long idAgreement { get { return (long)this["idAgreement"]; } set { this["idAgreement"] = value; } }
            public bool isRetail { get { return (bool)this["isRetail"]; } set { this["isRetail"] = value; } }
            public decimal Discount { get { return (decimal)this["Discount"]; } set { this["Discount"] = value; } }
            public decimal DiscountAmount { get { return (decimal)this["DiscountAmount"]; } set { this["DiscountAmount"] = value; } }
        }

        public partial class DocJournalDataTable : MtDataTable<DocJournalRow> {
            public DocJournalDataTable() : base("DocJournal", "id", typeof(long), "idState", typeof(long),
                "idStatus", typeof(long), "PrintDocNum", typeof(string), "PrnDocNum", typeof(string),
                "PDADocNum", typeof(long), "OpDate", typeof(global::System.DateTime),
                "CrDate", typeof(global::System.DateTime), "DateTimeStamp", typeof(global::System.DateTime),
                "idCreator", typeof(long), "idClient", typeof(long), "idBuyPoint", typeof(long),
                "Amount", typeof(decimal), "idOperation", typeof(long), "idBaseDoc", typeof(long),
                "idFirstVersion", typeof(long), "idPreviousVersion", typeof(long), "idRoute", typeof(long),
                "idPhysicalPerson", typeof(long), "idVisit", typeof(long), "idAction", typeof(long),
                "idPosition", typeof(long), "Comment", typeof(string), "isEditOut", typeof(bool),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal DocJournalDataTable(DataTable table) : base(table) { }
            public DocJournalRow NewDocJournalRow() { return this.NewTypedRow(); }
            public void AddDocJournalRow(DocJournalRow row) { this.Rows.Add(row); }
        }

        public partial class DocJournalRow : DataRow {
            internal DocJournalRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idState { get { return (long)this["idState"]; } set { this["idState"] = value; } }
            public long idStatus { get { return (long)this["idStatus"]; } set { this["idStatus"] = value; } }
            public string PrintDocNum { get { return (string)this["PrintDocNum"]; } set { this["PrintDocNum"] = value; } }
            public string PrnDocNum { get { return (string)this["PrnDocNum"]; } set { this["PrnDocNum"] = value; } }
            public long PDADocNum { get { return (long)this["PDADocNum"]; } set { this["PDADocNum"] = value; } }
            public global::System.DateTime OpDate { get { return (global::System.DateTime)this["OpDate"]; } set { this["OpDate"] = value; } }
            public global::System.DateTime CrDate { get { return (global::System.DateTime)this["CrDate"]; } set { this["CrDate"] = value; } }
            public global::System.DateTime DateTimeStamp { get { return (global::System.DateTime)this["DateTimeStamp"]; } set { this["DateTimeStamp"] = value; } }
            public long idCreator { get { return (long)this["idCreator"]; } set { this["idCreator"] = value; } }
            public long idClient { get { return (long)this["idClient"]; } set { this["idClient"] = value; } }
            public long idBuyPoint { get { return (long)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public decimal Amount { get { return (decimal)this["Amount"]; } set { this["Amount"] = value; } }
            public long idOperation { get { return (long)this["idOperation"]; } set { this["idOperation"] = value; } }
            public long idBaseDoc { get { return (long)this["idBaseDoc"]; } set { this["idBaseDoc"] = value; } }
            public long idFirstVersion { get { return (long)this["idFirstVersion"]; } set { this["idFirstVersion"] = value; } }
            public long idPreviousVersion { get { return (long)this["idPreviousVersion"]; } set { this["idPreviousVersion"] = value; } }
            public long idRoute { get { return (long)this["idRoute"]; } set { this["idRoute"] = value; } }
            public long idPhysicalPerson { get { return (long)this["idPhysicalPerson"]; } set { this["idPhysicalPerson"] = value; } }
            public long idVisit { get { return (long)this["idVisit"]; } set { this["idVisit"] = value; } }
            public long idAction { get { return (long)this["idAction"]; } set { this["idAction"] = value; } }
            public long idPosition { get { return (long)this["idPosition"]; } set { this["idPosition"] = value; } }
            public string Comment { get { return this.IsNull("Comment") ? null : (string)this["Comment"]; } set { this["Comment"] = value; } }
            public bool isEditOut { get { return (bool)this["isEditOut"]; } set { this["isEditOut"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class drGoodsReturnDataTable : MtDataTable<drGoodsReturnRow> {
            public drGoodsReturnDataTable() : base("drGoodsReturn", "id", typeof(long), "idDoc", typeof(long),
                "idGoods", typeof(long), "idUnit", typeof(long), "UnitFactor", typeof(decimal),
                "Quantity", typeof(decimal), "Price", typeof(decimal), "Amount", typeof(decimal)) { }
            internal drGoodsReturnDataTable(DataTable table) : base(table) { }
            public drGoodsReturnRow NewdrGoodsReturnRow() { return this.NewTypedRow(); }
            public void AdddrGoodsReturnRow(drGoodsReturnRow row) { this.Rows.Add(row); }
        }

        public partial class drGoodsReturnRow : DataRow {
            internal drGoodsReturnRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idDoc { get { return (long)this["idDoc"]; } set { this["idDoc"] = value; } }
            public long idGoods { get { return (long)this["idGoods"]; } set { this["idGoods"] = value; } }
            public long idUnit { get { return (long)this["idUnit"]; } set { this["idUnit"] = value; } }
            public decimal UnitFactor { get { return (decimal)this["UnitFactor"]; } set { this["UnitFactor"] = value; } }
            public decimal Quantity { get { return (decimal)this["Quantity"]; } set { this["Quantity"] = value; } }
            public decimal Price { get { return (decimal)this["Price"]; } set { this["Price"] = value; } }
            public decimal Amount { get { return (decimal)this["Amount"]; } set { this["Amount"] = value; } }
        }

        public partial class drMerchandiseDataTable : MtDataTable<drMerchandiseRow> {
            public drMerchandiseDataTable() : base("drMerchandise", "id", typeof(long), "idDoc", typeof(long),
                "idGoods", typeof(long), "idUnit", typeof(long), "UnitFactor", typeof(decimal),
                "Facing", typeof(decimal), "Quantity", typeof(decimal), "Price", typeof(decimal)) { }
            internal drMerchandiseDataTable(DataTable table) : base(table) { }
            public drMerchandiseRow NewdrMerchandiseRow() { return this.NewTypedRow(); }
            public void AdddrMerchandiseRow(drMerchandiseRow row) { this.Rows.Add(row); }
        }

        public partial class drMerchandiseRow : DataRow {
            internal drMerchandiseRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idDoc { get { return (long)this["idDoc"]; } set { this["idDoc"] = value; } }
            public long idGoods { get { return (long)this["idGoods"]; } set { this["idGoods"] = value; } }
            public long idUnit { get { return (long)this["idUnit"]; } set { this["idUnit"] = value; } }
            public decimal UnitFactor { get { return (decimal)this["UnitFactor"]; } set { this["UnitFactor"] = value; } }
            public decimal Facing { get { return (decimal)this["Facing"]; } set { this["Facing"] = value; } }
            public decimal Quantity { get { return (decimal)this["Quantity"]; } set { this["Quantity"] = value; } }
            public decimal Price { get { return (decimal)this["Price"]; } set { this["Price"] = value; } }
        }

        public partial class drPreOrderDataTable : MtDataTable<drPreOrderRow> {
            public drPreOrderDataTable() : base("drPreOrder", "id", typeof(long), "idDoc", typeof(long),
                "idGoods", typeof(long), "idUnit", typeof(long), "idPriceType", typeof(long),
                "UnitFactor", typeof(decimal), "Quantity", typeof(decimal), "Price", typeof(decimal),
                "Amount", typeof(decimal)) { }
            internal drPreOrderDataTable(DataTable table) : base(table) { }
            public drPreOrderRow NewdrPreOrderRow() { return this.NewTypedRow(); }
            public void AdddrPreOrderRow(drPreOrderRow row) { this.Rows.Add(row); }
        }

        public partial class drPreOrderRow : DataRow {
            internal drPreOrderRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idDoc { get { return (long)this["idDoc"]; } set { this["idDoc"] = value; } }
            public long idGoods { get { return (long)this["idGoods"]; } set { this["idGoods"] = value; } }
            public long idUnit { get { return (long)this["idUnit"]; } set { this["idUnit"] = value; } }
            public long idPriceType { get { return (long)this["idPriceType"]; } set { this["idPriceType"] = value; } }
            public decimal UnitFactor { get { return (decimal)this["UnitFactor"]; } set { this["UnitFactor"] = value; } }
            public decimal Quantity { get { return (decimal)this["Quantity"]; } set { this["Quantity"] = value; } }
            public decimal Price { get { return (decimal)this["Price"]; } set { this["Price"] = value; } }
            public decimal Amount { get { return (decimal)this["Amount"]; } set { this["Amount"] = value; } }
        }

        public partial class drReceiptCashOrderDataTable : MtDataTable<drReceiptCashOrderRow> {
            public drReceiptCashOrderDataTable() : base("drReceiptCashOrder", "id", typeof(long),
                "idDoc", typeof(long), "idBuypoint", typeof(long), "idFirm", typeof(long),
                "Amount", typeof(decimal), "RefDocInfo", typeof(string)) { }
            internal drReceiptCashOrderDataTable(DataTable table) : base(table) { }
            public drReceiptCashOrderRow NewdrReceiptCashOrderRow() { return this.NewTypedRow(); }
            public void AdddrReceiptCashOrderRow(drReceiptCashOrderRow row) { this.Rows.Add(row); }
        }

        public partial class drReceiptCashOrderRow : DataRow {
            internal drReceiptCashOrderRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idDoc { get { return (long)this["idDoc"]; } set { this["idDoc"] = value; } }
            public long idBuypoint { get { return (long)this["idBuypoint"]; } set { this["idBuypoint"] = value; } }
            public long idFirm { get { return (long)this["idFirm"]; } set { this["idFirm"] = value; } }
            public decimal Amount { get { return (decimal)this["Amount"]; } set { this["Amount"] = value; } }
            public string RefDocInfo { get { return (string)this["RefDocInfo"]; } set { this["RefDocInfo"] = value; } }
        }

        public partial class drSalesDataTable : MtDataTable<drSalesRow> {
            public drSalesDataTable() : base("drSales", "id", typeof(long), "idDoc", typeof(long),
                "idGoods", typeof(long), "idUnit", typeof(long), "idPriceType", typeof(long),
                "UnitFactor", typeof(decimal), "Quantity", typeof(decimal),
                "RecommendedQuantity", typeof(decimal), "Price", typeof(decimal),
                "PriceFact", typeof(decimal), "DiscountRate", typeof(decimal),
                "DiscountRateFact", typeof(decimal), "VATRate", typeof(decimal), "VATAmount", typeof(decimal),
                "Amount", typeof(decimal)) { }
            internal drSalesDataTable(DataTable table) : base(table) { }
            public drSalesRow NewdrSalesRow() { return this.NewTypedRow(); }
            public void AdddrSalesRow(drSalesRow row) { this.Rows.Add(row); }
        }

        public partial class drSalesRow : DataRow {
            internal drSalesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idDoc { get { return (long)this["idDoc"]; } set { this["idDoc"] = value; } }
            public long idGoods { get { return (long)this["idGoods"]; } set { this["idGoods"] = value; } }
            public long idUnit { get { return (long)this["idUnit"]; } set { this["idUnit"] = value; } }
            public long idPriceType { get { return (long)this["idPriceType"]; } set { this["idPriceType"] = value; } }
            public decimal UnitFactor { get { return (decimal)this["UnitFactor"]; } set { this["UnitFactor"] = value; } }
            public decimal Quantity { get { return (decimal)this["Quantity"]; } set { this["Quantity"] = value; } }
            public decimal RecommendedQuantity { get { return (decimal)this["RecommendedQuantity"]; } set { this["RecommendedQuantity"] = value; } }
            public decimal Price { get { return (decimal)this["Price"]; } set { this["Price"] = value; } }
            public decimal PriceFact { get { return (decimal)this["PriceFact"]; } set { this["PriceFact"] = value; } }
            public decimal DiscountRate { get { return (decimal)this["DiscountRate"]; } set { this["DiscountRate"] = value; } }
            public decimal DiscountRateFact { get { return (decimal)this["DiscountRateFact"]; } set { this["DiscountRateFact"] = value; } }
            public decimal VATRate { get { return (decimal)this["VATRate"]; } set { this["VATRate"] = value; } }
            public decimal VATAmount { get { return (decimal)this["VATAmount"]; } set { this["VATAmount"] = value; } }
            public decimal Amount { get { return (decimal)this["Amount"]; } set { this["Amount"] = value; } }
        }

        public partial class enTimeZonesDataTable : MtDataTable<enTimeZonesRow> {
            public enTimeZonesDataTable() : base("enTimeZones", "id", typeof(long), "Value", typeof(int)) { }
            internal enTimeZonesDataTable(DataTable table) : base(table) { }
            public enTimeZonesRow NewenTimeZonesRow() { return this.NewTypedRow(); }
            public void AddenTimeZonesRow(enTimeZonesRow row) { this.Rows.Add(row); }
        }

        public partial class enTimeZonesRow : DataRow {
            internal enTimeZonesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public int Value { get { return (int)this["Value"]; } set { this["Value"] = value; } }
        }

        public partial class jrnAgentEventsDataTable : MtDataTable<jrnAgentEventsRow> {
            public jrnAgentEventsDataTable() : base("jrnAgentEvents", "id", typeof(long),
                "idEvent", typeof(long), "EventDate", typeof(global::System.DateTime),
                "idBuyPoint", typeof(long), "Comment", typeof(string)) { }
            internal jrnAgentEventsDataTable(DataTable table) : base(table) { }
            public jrnAgentEventsRow NewjrnAgentEventsRow() { return this.NewTypedRow(); }
            public void AddjrnAgentEventsRow(jrnAgentEventsRow row) { this.Rows.Add(row); }
        }

        public partial class jrnAgentEventsRow : DataRow {
            internal jrnAgentEventsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idEvent { get { return (long)this["idEvent"]; } set { this["idEvent"] = value; } }
            public global::System.DateTime EventDate { get { return (global::System.DateTime)this["EventDate"]; } set { this["EventDate"] = value; } }
            public long idBuyPoint { get { return (long)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public string Comment { get { return this.IsNull("Comment") ? null : (string)this["Comment"]; } set { this["Comment"] = value; } }
        }

        public partial class JrnAgentGPSDataTable : MtDataTable<JrnAgentGPSRow> {
            public JrnAgentGPSDataTable() : base("JrnAgentGPS", "id", typeof(long),
                "Date", typeof(global::System.DateTime), "Latitude", typeof(decimal),
                "Longitude", typeof(decimal)) { }
            internal JrnAgentGPSDataTable(DataTable table) : base(table) { }
            public JrnAgentGPSRow NewJrnAgentGPSRow() { return this.NewTypedRow(); }
            public void AddJrnAgentGPSRow(JrnAgentGPSRow row) { this.Rows.Add(row); }
        }

        public partial class JrnAgentGPSRow : DataRow {
            internal JrnAgentGPSRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public global::System.DateTime Date { get { return (global::System.DateTime)this["Date"]; } set { this["Date"] = value; } }
            public decimal Latitude { get { return (decimal)this["Latitude"]; } set { this["Latitude"] = value; } }
            public decimal Longitude { get { return (decimal)this["Longitude"]; } set { this["Longitude"] = value; } }
        }

        public partial class refBuyerCAgentsDataTable : MtDataTable<refBuyerCAgentsRow> {
            public refBuyerCAgentsDataTable() : base("refBuyerCAgents", "id", typeof(long),
                "idBuyer", typeof(long), "idContrAgent", typeof(long), "isDupAdd", typeof(bool),
                "outercode", typeof(string), "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refBuyerCAgentsDataTable(DataTable table) : base(table) { }
            public refBuyerCAgentsRow NewrefBuyerCAgentsRow() { return this.NewTypedRow(); }
            public void AddrefBuyerCAgentsRow(refBuyerCAgentsRow row) { this.Rows.Add(row); }
        }

        public partial class refBuyerCAgentsRow : DataRow {
            internal refBuyerCAgentsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idBuyer { get { return (long)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public long idContrAgent { get { return (long)this["idContrAgent"]; } set { this["idContrAgent"] = value; } }
            public bool isDupAdd { get { return (bool)this["isDupAdd"]; } set { this["isDupAdd"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refBuyersDataTable : MtDataTable<refBuyersRow> {
            public refBuyersDataTable() : base("refBuyers", "id", typeof(long), "idRow", typeof(long),
                "MTCode", typeof(int), "Name", typeof(string), "Address", typeof(string),
                "INN", typeof(string), "idDistributor", typeof(long), "outercode", typeof(string),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refBuyersDataTable(DataTable table) : base(table) { }
            public refBuyersRow NewrefBuyersRow() { return this.NewTypedRow(); }
            public void AddrefBuyersRow(refBuyersRow row) { this.Rows.Add(row); }
        }

        public partial class refBuyersRow : DataRow {
            internal refBuyersRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Address { get { return (string)this["Address"]; } set { this["Address"] = value; } }
            public string INN { get { return (string)this["INN"]; } set { this["INN"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refBuyPointsDataTable : MtDataTable<refBuyPointsRow> {
            public refBuyPointsDataTable() : base("refBuyPoints", "id", typeof(long), "idRow", typeof(long),
                "MTCode", typeof(int), "idBuyer", typeof(long), "Name", typeof(string),
                "Address", typeof(string), "idType", typeof(long), "idDistributor", typeof(long),
                "outercode", typeof(string), "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refBuyPointsDataTable(DataTable table) : base(table) { }
            public refBuyPointsRow NewrefBuyPointsRow() { return this.NewTypedRow(); }
            public void AddrefBuyPointsRow(refBuyPointsRow row) { this.Rows.Add(row); }
        }

        public partial class refBuyPointsRow : DataRow {
            internal refBuyPointsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public long idBuyer { get { return (long)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Address { get { return (string)this["Address"]; } set { this["Address"] = value; } }
            public long idType { get { return (long)this["idType"]; } set { this["idType"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refBuypointTypesDataTable : MtDataTable<refBuypointTypesRow> {
            public refBuypointTypesDataTable() : base("refBuypointTypes", "id", typeof(long),
                "idRow", typeof(long), "MTCode", typeof(int), "Code", typeof(string), "Name", typeof(string),
                "idDistributor", typeof(long), "outercode", typeof(string), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refBuypointTypesDataTable(DataTable table) : base(table) { }
            public refBuypointTypesRow NewrefBuypointTypesRow() { return this.NewTypedRow(); }
            public void AddrefBuypointTypesRow(refBuypointTypesRow row) { this.Rows.Add(row); }
        }

        public partial class refBuypointTypesRow : DataRow {
            internal refBuypointTypesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string Code { get { return (string)this["Code"]; } set { this["Code"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refClassifierNamesDataTable : MtDataTable<refClassifierNamesRow> {
            public refClassifierNamesDataTable() : base("refClassifierNames", "id", typeof(long),
                "idRow", typeof(long), "MTCode", typeof(int), "CodeKey", typeof(string),
                "Value", typeof(string), "Type", typeof(string), "Description", typeof(string),
                "verstamp", typeof(long)) { }
            internal refClassifierNamesDataTable(DataTable table) : base(table) { }
            public refClassifierNamesRow NewrefClassifierNamesRow() { return this.NewTypedRow(); }
            public void AddrefClassifierNamesRow(refClassifierNamesRow row) { this.Rows.Add(row); }
        }

        public partial class refClassifierNamesRow : DataRow {
            internal refClassifierNamesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string CodeKey { get { return (string)this["CodeKey"]; } set { this["CodeKey"] = value; } }
            public string Value { get { return (string)this["Value"]; } set { this["Value"] = value; } }
            public string Type { get { return (string)this["Type"]; } set { this["Type"] = value; } }
            public string Description { get { return (string)this["Description"]; } set { this["Description"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refClassifiersDataTable : MtDataTable<refClassifiersRow> {
            public refClassifiersDataTable() : base("refClassifiers", "id", typeof(long),
                "idRow", typeof(long), "MTCode", typeof(int), "Name", typeof(string), "idType", typeof(long),
                "idDistributor", typeof(long), "outercode", typeof(string), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refClassifiersDataTable(DataTable table) : base(table) { }
            public refClassifiersRow NewrefClassifiersRow() { return this.NewTypedRow(); }
            public void AddrefClassifiersRow(refClassifiersRow row) { this.Rows.Add(row); }
        }

        public partial class refClassifiersRow : DataRow {
            internal refClassifiersRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public long idType { get { return (long)this["idType"]; } set { this["idType"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refCounteragentsExDataTable : MtDataTable<refCounteragentsExRow> {
            public refCounteragentsExDataTable() : base("refCounteragentsEx", "id", typeof(long),
                "idRow", typeof(long), "MTCode", typeof(int), "Name", typeof(string), "INN", typeof(string),
                "Address", typeof(string), "idDistributor", typeof(long), "outercode", typeof(string),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refCounteragentsExDataTable(DataTable table) : base(table) { }
            public refCounteragentsExRow NewrefCounteragentsExRow() { return this.NewTypedRow(); }
            public void AddrefCounteragentsExRow(refCounteragentsExRow row) { this.Rows.Add(row); }
        }

        public partial class refCounteragentsExRow : DataRow {
            internal refCounteragentsExRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string INN { get { return (string)this["INN"]; } set { this["INN"] = value; } }
            public string Address { get { return (string)this["Address"]; } set { this["Address"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refCountriesDataTable : MtDataTable<refCountriesRow> {
            public refCountriesDataTable() : base("refCountries", "id", typeof(long), "idRow", typeof(long),
                "MTCode", typeof(int), "Name", typeof(string), "outercode", typeof(string),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refCountriesDataTable(DataTable table) : base(table) { }
            public refCountriesRow NewrefCountriesRow() { return this.NewTypedRow(); }
            public void AddrefCountriesRow(refCountriesRow row) { this.Rows.Add(row); }
        }

        public partial class refCountriesRow : DataRow {
            internal refCountriesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refCurrenciesDataTable : MtDataTable<refCurrenciesRow> {
            public refCurrenciesDataTable() : base("refCurrencies", "id", typeof(long),
                "Name", typeof(string), "Code", typeof(int), "ShortName", typeof(string),
                "Rate", typeof(decimal), "deleted", typeof(bool), "outercode", typeof(string),
                "Sign", typeof(string), "MTCode", typeof(int), "idDistributor", typeof(long),
                "verstamp", typeof(long), "idRow", typeof(long)) { }
            internal refCurrenciesDataTable(DataTable table) : base(table) { }
            public refCurrenciesRow NewrefCurrenciesRow() { return this.NewTypedRow(); }
            public void AddrefCurrenciesRow(refCurrenciesRow row) { this.Rows.Add(row); }
            public refCurrenciesRow AddrefCurrenciesRow(long id, string Name, int Code, string ShortName,
                decimal Rate, bool deleted, string outercode, string Sign, int MTCode, long idDistributor,
                long verstamp, long idRow) {
                return this.AddTypedRow(id, Name, Code, ShortName, Rate, deleted, outercode, Sign, MTCode, idDistributor, verstamp, idRow);
            }
        }

        public partial class refCurrenciesRow : DataRow {
            internal refCurrenciesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public int Code { get { return (int)this["Code"]; } set { this["Code"] = value; } }
            public string ShortName { get { return (string)this["ShortName"]; } set { this["ShortName"] = value; } }
            public decimal Rate { get { return (decimal)this["Rate"]; } set { this["Rate"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public string Sign { get { return (string)this["Sign"]; } set { this["Sign"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
        }

        public partial class refEmployeesPositionsDataTable : MtDataTable<refEmployeesPositionsRow> {
            public refEmployeesPositionsDataTable() : base("refEmployeesPositions", "id", typeof(long),
                "idEmployee", typeof(long), "idPosition", typeof(long), "outercode", typeof(string),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refEmployeesPositionsDataTable(DataTable table) : base(table) { }
            public refEmployeesPositionsRow NewrefEmployeesPositionsRow() { return this.NewTypedRow(); }
            public void AddrefEmployeesPositionsRow(refEmployeesPositionsRow row) { this.Rows.Add(row); }
        }

        public partial class refEmployeesPositionsRow : DataRow {
            internal refEmployeesPositionsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idEmployee { get { return (long)this["idEmployee"]; } set { this["idEmployee"] = value; } }
            public long idPosition { get { return (long)this["idPosition"]; } set { this["idPosition"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refEmployeesRolesDataTable : MtDataTable<refEmployeesRolesRow> {
            public refEmployeesRolesDataTable() : base("refEmployeesRoles", "id", typeof(long),
                "idEmployee", typeof(long), "idRole", typeof(long), "Name", typeof(string),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refEmployeesRolesDataTable(DataTable table) : base(table) { }
            public refEmployeesRolesRow NewrefEmployeesRolesRow() { return this.NewTypedRow(); }
            public void AddrefEmployeesRolesRow(refEmployeesRolesRow row) { this.Rows.Add(row); }
            public refEmployeesRolesRow AddrefEmployeesRolesRow(long id, long idEmployee, long idRole,
                string Name, bool deleted, long verstamp) {
                return this.AddTypedRow(id, idEmployee, idRole, Name, deleted, verstamp);
            }
        }

        public partial class refEmployeesRolesRow : DataRow {
            internal refEmployeesRolesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idEmployee { get { return (long)this["idEmployee"]; } set { this["idEmployee"] = value; } }
            public long idRole { get { return (long)this["idRole"]; } set { this["idRole"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refGoodsDataTable : MtDataTable<refGoodsRow> {
            public refGoodsDataTable() : base("refGoods", "id", typeof(long), "idRow", typeof(long),
                "MTCode", typeof(int), "Name", typeof(string), "Code", typeof(string),
                "idGroup", typeof(long), "idCountry", typeof(long), "idVATRate", typeof(long),
                "idBaseUnit", typeof(long), "idDistributor", typeof(long), "outercode", typeof(string),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refGoodsDataTable(DataTable table) : base(table) { }
            public refGoodsRow NewrefGoodsRow() { return this.NewTypedRow(); }
            public void AddrefGoodsRow(refGoodsRow row) { this.Rows.Add(row); }
        }

        public partial class refGoodsRow : DataRow {
            internal refGoodsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Code { get { return (string)this["Code"]; } set { this["Code"] = value; } }
            public long idGroup { get { return (long)this["idGroup"]; } set { this["idGroup"] = value; } }
            public long idCountry { get { return (long)this["idCountry"]; } set { this["idCountry"] = value; } }
            public long idVATRate { get { return (long)this["idVATRate"]; } set { this["idVATRate"] = value; } }
            public long idBaseUnit { get { return (long)this["idBaseUnit"]; } set { this["idBaseUnit"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refGoodsGroupsDataTable : MtDataTable<refGoodsGroupsRow> {
            public refGoodsGroupsDataTable() : base("refGoodsGroups", "id", typeof(long),
                "idRow", typeof(long), "MTCode", typeof(int), "idParent", typeof(long),
                "Name", typeof(string), "idDistributor", typeof(long), "outercode", typeof(string),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refGoodsGroupsDataTable(DataTable table) : base(table) { }
            public refGoodsGroupsRow NewrefGoodsGroupsRow() { return this.NewTypedRow(); }
            public void AddrefGoodsGroupsRow(refGoodsGroupsRow row) { this.Rows.Add(row); }
        }

        public partial class refGoodsGroupsRow : DataRow {
            internal refGoodsGroupsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public long idParent { get { return (long)this["idParent"]; } set { this["idParent"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refGoodsUnitsDataTable : MtDataTable<refGoodsUnitsRow> {
            public refGoodsUnitsDataTable() : base("refGoodsUnits", "id", typeof(long),
                "idGoods", typeof(long), "idUnit", typeof(long), "Factor", typeof(decimal),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refGoodsUnitsDataTable(DataTable table) : base(table) { }
            public refGoodsUnitsRow NewrefGoodsUnitsRow() { return this.NewTypedRow(); }
            public void AddrefGoodsUnitsRow(refGoodsUnitsRow row) { this.Rows.Add(row); }
        }

        public partial class refGoodsUnitsRow : DataRow {
            internal refGoodsUnitsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idGoods { get { return (long)this["idGoods"]; } set { this["idGoods"] = value; } }
            public long idUnit { get { return (long)this["idUnit"]; } set { this["idUnit"] = value; } }
            public decimal Factor { get { return (decimal)this["Factor"]; } set { this["Factor"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refMessageAgentsDataTable : MtDataTable<refMessageAgentsRow> {
            public refMessageAgentsDataTable() : base("refMessageAgents", "ID", typeof(long),
                "idMessage", typeof(long), "idPosition", typeof(long), "idRoute", typeof(long),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refMessageAgentsDataTable(DataTable table) : base(table) { }
            public refMessageAgentsRow NewrefMessageAgentsRow() { return this.NewTypedRow(); }
            public void AddrefMessageAgentsRow(refMessageAgentsRow row) { this.Rows.Add(row); }
        }

        public partial class refMessageAgentsRow : DataRow {
            internal refMessageAgentsRow(DataRowBuilder rb) : base(rb) { }
            public long ID { get { return (long)this["ID"]; } set { this["ID"] = value; } }
            public long idMessage { get { return (long)this["idMessage"]; } set { this["idMessage"] = value; } }
            public long idPosition { get { return (long)this["idPosition"]; } set { this["idPosition"] = value; } }
            public long idRoute { get { return (long)this["idRoute"]; } set { this["idRoute"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refMessageBuyPointsDataTable : MtDataTable<refMessageBuyPointsRow> {
            public refMessageBuyPointsDataTable() : base("refMessageBuyPoints", "ID", typeof(long),
                "idMessage", typeof(long), "idBuyPoint", typeof(long), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refMessageBuyPointsDataTable(DataTable table) : base(table) { }
            public refMessageBuyPointsRow NewrefMessageBuyPointsRow() { return this.NewTypedRow(); }
            public void AddrefMessageBuyPointsRow(refMessageBuyPointsRow row) { this.Rows.Add(row); }
        }

        public partial class refMessageBuyPointsRow : DataRow {
            internal refMessageBuyPointsRow(DataRowBuilder rb) : base(rb) { }
            public long ID { get { return (long)this["ID"]; } set { this["ID"] = value; } }
            public long idMessage { get { return (long)this["idMessage"]; } set { this["idMessage"] = value; } }
            public long idBuyPoint { get { return (long)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refMessagesDataTable : MtDataTable<refMessagesRow> {
            public refMessagesDataTable() : base("refMessages", "id", typeof(long), "Text", typeof(string),
                "idScheduleType", typeof(long), "idPosition", typeof(long), "idDistributor", typeof(long),
                "UseForAllBuypoints", typeof(bool), "UseForAllRoutes", typeof(bool), "isUrgent", typeof(bool),
                "Date", typeof(global::System.DateTime), "DateTimeStamp", typeof(global::System.DateTime),
                "Deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refMessagesDataTable(DataTable table) : base(table) { }
            public refMessagesRow NewrefMessagesRow() { return this.NewTypedRow(); }
            public void AddrefMessagesRow(refMessagesRow row) { this.Rows.Add(row); }
        }

        public partial class refMessagesRow : DataRow {
            internal refMessagesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public string Text { get { return (string)this["Text"]; } set { this["Text"] = value; } }
            public long idScheduleType { get { return (long)this["idScheduleType"]; } set { this["idScheduleType"] = value; } }
            public long idPosition { get { return (long)this["idPosition"]; } set { this["idPosition"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public bool UseForAllBuypoints { get { return (bool)this["UseForAllBuypoints"]; } set { this["UseForAllBuypoints"] = value; } }
            public bool UseForAllRoutes { get { return (bool)this["UseForAllRoutes"]; } set { this["UseForAllRoutes"] = value; } }
            public bool isUrgent { get { return (bool)this["isUrgent"]; } set { this["isUrgent"] = value; } }
            public global::System.DateTime Date { get { return (global::System.DateTime)this["Date"]; } set { this["Date"] = value; } }
            public global::System.DateTime DateTimeStamp { get { return (global::System.DateTime)this["DateTimeStamp"]; } set { this["DateTimeStamp"] = value; } }
            public bool Deleted { get { return (bool)this["Deleted"]; } set { this["Deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refOwnJuridicalPersonsDataTable : MtDataTable<refOwnJuridicalPersonsRow> {
            public refOwnJuridicalPersonsDataTable() : base("refOwnJuridicalPersons", "id", typeof(long),
                "Name", typeof(string), "UrName", typeof(string), "Code", typeof(string),
                "INN", typeof(string), "INNNumber", typeof(string), "OKPO", typeof(string),
                "EGRPOY", typeof(string), "MFO", typeof(string), "Bank", typeof(string),
                "BankAcount", typeof(string), "Street", typeof(string), "City", typeof(string),
                "CityIndex", typeof(string), "Region", typeof(string), "RegionIndex", typeof(string),
                "PostIndex", typeof(string), "TelNumber", typeof(string), "ContactPerson", typeof(string),
                "idManager", typeof(long), "idAccountant", typeof(long), "idCashier", typeof(long),
                "idAddress", typeof(long), "idNDSStatus", typeof(long), "idDistributor", typeof(long),
                "idvOJPView", typeof(long), "outercode", typeof(string), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refOwnJuridicalPersonsDataTable(DataTable table) : base(table) { }
            public refOwnJuridicalPersonsRow NewrefOwnJuridicalPersonsRow() { return this.NewTypedRow(); }
            public void AddrefOwnJuridicalPersonsRow(refOwnJuridicalPersonsRow row) { this.Rows.Add(row); }
        }

        public partial class refOwnJuridicalPersonsRow : DataRow {
            internal refOwnJuridicalPersonsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string UrName { get { return (string)this["UrName"]; } set { this["UrName"] = value; } }
            public string Code { get { return (string)this["Code"]; } set { this["Code"] = value; } }
            public string INN { get { return (string)this["INN"]; } set { this["INN"] = value; } }
            public string INNNumber { get { return (string)this["INNNumber"]; } set { this["INNNumber"] = value; } }
            public string OKPO { get { return (string)this["OKPO"]; } set { this["OKPO"] = value; } }
            public string EGRPOY { get { return (string)this["EGRPOY"]; } set { this["EGRPOY"] = value; } }
            public string MFO { get { return (string)this["MFO"]; } set { this["MFO"] = value; } }
            public string Bank { get { return (string)this["Bank"]; } set { this["Bank"] = value; } }
            public string BankAcount { get { return (string)this["BankAcount"]; } set { this["BankAcount"] = value; } }
            public string Street { get { return (string)this["Street"]; } set { this["Street"] = value; } }
            public string City { get { return (string)this["City"]; } set { this["City"] = value; } }
            public string CityIndex { get { return (string)this["CityIndex"]; } set { this["CityIndex"] = value; } }
            public string Region { get { return (string)this["Region"]; } set { this["Region"] = value; } }
            public string RegionIndex { get { return (string)this["RegionIndex"]; } set { this["RegionIndex"] = value; } }
            public string PostIndex { get { return (string)this["PostIndex"]; } set { this["PostIndex"] = value; } }
            public string TelNumber { get { return (string)this["TelNumber"]; } set { this["TelNumber"] = value; } }
            public string ContactPerson { get { return (string)this["ContactPerson"]; } set { this["ContactPerson"] = value; } }
            public long idManager { get { return (long)this["idManager"]; } set { this["idManager"] = value; } }
            public long idAccountant { get { return (long)this["idAccountant"]; } set { this["idAccountant"] = value; } }
            public long idCashier { get { return (long)this["idCashier"]; } set { this["idCashier"] = value; } }
            public long idAddress { get { return (long)this["idAddress"]; } set { this["idAddress"] = value; } }
            public long idNDSStatus { get { return (long)this["idNDSStatus"]; } set { this["idNDSStatus"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public long idvOJPView { get { return (long)this["idvOJPView"]; } set { this["idvOJPView"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refPayTypesDataTable : MtDataTable<refPayTypesRow> {
            public refPayTypesDataTable() : base("refPayTypes", "id", typeof(long), "idRow", typeof(long),
                "MTCode", typeof(int), "Name", typeof(string), "idPayKind", typeof(long),
                "idDistributor", typeof(long), "outercode", typeof(string), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refPayTypesDataTable(DataTable table) : base(table) { }
            public refPayTypesRow NewrefPayTypesRow() { return this.NewTypedRow(); }
            public void AddrefPayTypesRow(refPayTypesRow row) { this.Rows.Add(row); }
        }

        public partial class refPayTypesRow : DataRow {
            internal refPayTypesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public long idPayKind { get { return (long)this["idPayKind"]; } set { this["idPayKind"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refPhysicalPersonsDataTable : MtDataTable<refPhysicalPersonsRow> {
            public refPhysicalPersonsDataTable() : base("refPhysicalPersons", "id", typeof(long),
                "idRow", typeof(long), "MTCode", typeof(long), "idvEmplView", typeof(long),
                "Name", typeof(string), "FirstName", typeof(string), "MiddleName", typeof(string),
                "LastName", typeof(string), "Code", typeof(string), "CodeDistr", typeof(string),
                "Age", typeof(int), "Comment", typeof(string),
                "DateAcceptance", typeof(global::System.DateTime),
                "DateDismissal", typeof(global::System.DateTime), "FactAddress", typeof(string),
                "JurAddress", typeof(string), "idAddressLive", typeof(long),
                "idAddressRegister", typeof(long), "idDistributor", typeof(long), "INN", typeof(string),
                "IsMOL", typeof(bool), "Limit", typeof(decimal), "Password", typeof(string),
                "PersonDocument", typeof(string), "Phone", typeof(string), "Post", typeof(string),
                "PostIndex1", typeof(string), "PostIndex2", typeof(string), "Rights", typeof(long),
                "SID", typeof(byte[]), "webLogin", typeof(string), "webPassword", typeof(string),
                "WindowsLogin", typeof(string), "outercode", typeof(string), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refPhysicalPersonsDataTable(DataTable table) : base(table) { }
            public refPhysicalPersonsRow NewrefPhysicalPersonsRow() { return this.NewTypedRow(); }
            public void AddrefPhysicalPersonsRow(refPhysicalPersonsRow row) { this.Rows.Add(row); }
        }

        public partial class refPhysicalPersonsRow : DataRow {
            internal refPhysicalPersonsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public long MTCode { get { return (long)this["MTCode"]; } set { this["MTCode"] = value; } }
            public long idvEmplView { get { return (long)this["idvEmplView"]; } set { this["idvEmplView"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string FirstName { get { return (string)this["FirstName"]; } set { this["FirstName"] = value; } }
            public string MiddleName { get { return (string)this["MiddleName"]; } set { this["MiddleName"] = value; } }
            public string LastName { get { return (string)this["LastName"]; } set { this["LastName"] = value; } }
            public string Code { get { return (string)this["Code"]; } set { this["Code"] = value; } }
            public string CodeDistr { get { return (string)this["CodeDistr"]; } set { this["CodeDistr"] = value; } }
            public int Age { get { return (int)this["Age"]; } set { this["Age"] = value; } }
            public string Comment { get { return (string)this["Comment"]; } set { this["Comment"] = value; } }
            public global::System.DateTime DateAcceptance { get { return (global::System.DateTime)this["DateAcceptance"]; } set { this["DateAcceptance"] = value; } }
            public global::System.DateTime DateDismissal { get { return (global::System.DateTime)this["DateDismissal"]; } set { this["DateDismissal"] = value; } }
            public string FactAddress { get { return (string)this["FactAddress"]; } set { this["FactAddress"] = value; } }
            public string JurAddress { get { return (string)this["JurAddress"]; } set { this["JurAddress"] = value; } }
            public long idAddressLive { get { return (long)this["idAddressLive"]; } set { this["idAddressLive"] = value; } }
            public long idAddressRegister { get { return (long)this["idAddressRegister"]; } set { this["idAddressRegister"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string INN { get { return (string)this["INN"]; } set { this["INN"] = value; } }
            public bool IsMOL { get { return (bool)this["IsMOL"]; } set { this["IsMOL"] = value; } }
            public decimal Limit { get { return (decimal)this["Limit"]; } set { this["Limit"] = value; } }
            public string Password { get { return (string)this["Password"]; } set { this["Password"] = value; } }
            public string PersonDocument { get { return (string)this["PersonDocument"]; } set { this["PersonDocument"] = value; } }
            public string Phone { get { return (string)this["Phone"]; } set { this["Phone"] = value; } }
            public string Post { get { return (string)this["Post"]; } set { this["Post"] = value; } }
            public string PostIndex1 { get { return (string)this["PostIndex1"]; } set { this["PostIndex1"] = value; } }
            public string PostIndex2 { get { return (string)this["PostIndex2"]; } set { this["PostIndex2"] = value; } }
            public long Rights { get { return (long)this["Rights"]; } set { this["Rights"] = value; } }
            public byte[] SID { get { return (byte[])this["SID"]; } set { this["SID"] = value; } }
            public string webLogin { get { return (string)this["webLogin"]; } set { this["webLogin"] = value; } }
            public string webPassword { get { return (string)this["webPassword"]; } set { this["webPassword"] = value; } }
            public string WindowsLogin { get { return (string)this["WindowsLogin"]; } set { this["WindowsLogin"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refPositionsDataTable : MtDataTable<refPositionsRow> {
            public refPositionsDataTable() : base("refPositions", "id", typeof(long),
                "idParent", typeof(long), "idChief", typeof(long), "Name", typeof(string),
                "Password", typeof(string), "idClassifier1", typeof(long), "idClassifier2", typeof(long),
                "idClassifier3", typeof(long), "idClassifier4", typeof(long), "idClassifier5", typeof(long),
                "idClassifier6", typeof(long), "idClassifier7", typeof(long), "idClassifier8", typeof(long),
                "idClassifier9", typeof(long), "idClassifier10", typeof(long), "idDistributor", typeof(long),
                "idMTVersion", typeof(long), "outercode", typeof(string), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refPositionsDataTable(DataTable table) : base(table) { }
            public refPositionsRow NewrefPositionsRow() { return this.NewTypedRow(); }
            public void AddrefPositionsRow(refPositionsRow row) { this.Rows.Add(row); }
        }

        public partial class refPositionsRow : DataRow {
            internal refPositionsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idParent { get { return (long)this["idParent"]; } set { this["idParent"] = value; } }
            public long idChief { get { return (long)this["idChief"]; } set { this["idChief"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Password { get { return (string)this["Password"]; } set { this["Password"] = value; } }
            public long idClassifier1 { get { return (long)this["idClassifier1"]; } set { this["idClassifier1"] = value; } }
            public long idClassifier2 { get { return (long)this["idClassifier2"]; } set { this["idClassifier2"] = value; } }
            public long idClassifier3 { get { return (long)this["idClassifier3"]; } set { this["idClassifier3"] = value; } }
            public long idClassifier4 { get { return (long)this["idClassifier4"]; } set { this["idClassifier4"] = value; } }
            public long idClassifier5 { get { return (long)this["idClassifier5"]; } set { this["idClassifier5"] = value; } }
            public long idClassifier6 { get { return (long)this["idClassifier6"]; } set { this["idClassifier6"] = value; } }
            public long idClassifier7 { get { return (long)this["idClassifier7"]; } set { this["idClassifier7"] = value; } }
            public long idClassifier8 { get { return (long)this["idClassifier8"]; } set { this["idClassifier8"] = value; } }
            public long idClassifier9 { get { return (long)this["idClassifier9"]; } set { this["idClassifier9"] = value; } }
            public long idClassifier10 { get { return (long)this["idClassifier10"]; } set { this["idClassifier10"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public long idMTVersion { get { return (long)this["idMTVersion"]; } set { this["idMTVersion"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refPriceListDataTable : MtDataTable<refPriceListRow> {
            public refPriceListDataTable() : base("refPriceList", "id", typeof(long), "idRow", typeof(long),
                "MTCode", typeof(int), "idGoods", typeof(long), "idUnit", typeof(long),
                "idPriceType", typeof(long), "idPayType", typeof(long), "Price", typeof(decimal),
                "idDistributor", typeof(long), "outercode", typeof(string), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refPriceListDataTable(DataTable table) : base(table) { }
            public refPriceListRow NewrefPriceListRow() { return this.NewTypedRow(); }
            public void AddrefPriceListRow(refPriceListRow row) { this.Rows.Add(row); }
        }

        public partial class refPriceListRow : DataRow {
            internal refPriceListRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public long idGoods { get { return (long)this["idGoods"]; } set { this["idGoods"] = value; } }
            public long idUnit { get { return (long)this["idUnit"]; } set { this["idUnit"] = value; } }
            public long idPriceType { get { return (long)this["idPriceType"]; } set { this["idPriceType"] = value; } }
            public long idPayType { get { return (long)this["idPayType"]; } set { this["idPayType"] = value; } }
            public decimal Price { get { return (decimal)this["Price"]; } set { this["Price"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refPriceTypesDataTable : MtDataTable<refPriceTypesRow> {
            public refPriceTypesDataTable() : base("refPriceTypes", "id", typeof(long), "idRow", typeof(long),
                "MTCode", typeof(int), "Name", typeof(string), "idBasePriceType", typeof(long),
                "Extra", typeof(decimal), "idCurrency", typeof(long), "idDistributor", typeof(long),
                "outercode", typeof(string), "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refPriceTypesDataTable(DataTable table) : base(table) { }
            public refPriceTypesRow NewrefPriceTypesRow() { return this.NewTypedRow(); }
            public void AddrefPriceTypesRow(refPriceTypesRow row) { this.Rows.Add(row); }
        }

        public partial class refPriceTypesRow : DataRow {
            internal refPriceTypesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public long idBasePriceType { get { return (long)this["idBasePriceType"]; } set { this["idBasePriceType"] = value; } }
            public decimal Extra { get { return (decimal)this["Extra"]; } set { this["Extra"] = value; } }
            public long idCurrency { get { return (long)this["idCurrency"]; } set { this["idCurrency"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refPriceTypesClientsDataTable : MtDataTable<refPriceTypesClientsRow> {
            public refPriceTypesClientsDataTable() : base("refPriceTypesClients", "id", typeof(long),
                "idPriceType", typeof(long), "idGoods", typeof(long), "idClassifier", typeof(long),
                "idItem", typeof(long), "ObjectType", typeof(int), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refPriceTypesClientsDataTable(DataTable table) : base(table) { }
            public refPriceTypesClientsRow NewrefPriceTypesClientsRow() { return this.NewTypedRow(); }
            public void AddrefPriceTypesClientsRow(refPriceTypesClientsRow row) { this.Rows.Add(row); }
        }

        public partial class refPriceTypesClientsRow : DataRow {
            internal refPriceTypesClientsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idPriceType { get { return (long)this["idPriceType"]; } set { this["idPriceType"] = value; } }
            public long idGoods { get { return (long)this["idGoods"]; } set { this["idGoods"] = value; } }
            public long idClassifier { get { return (long)this["idClassifier"]; } set { this["idClassifier"] = value; } }
            public long idItem { get { return (long)this["idItem"]; } set { this["idItem"] = value; } }
            public int ObjectType { get { return (int)this["ObjectType"]; } set { this["ObjectType"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refRoleRightsDataTable : MtDataTable<refRoleRightsRow> {
            public refRoleRightsDataTable() : base("refRoleRights", "id", typeof(long),
                "idRole", typeof(long), "idObject", typeof(long), "idRight", typeof(long),
                "idType", typeof(long), "Value", typeof(string), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refRoleRightsDataTable(DataTable table) : base(table) { }
            public refRoleRightsRow NewrefRoleRightsRow() { return this.NewTypedRow(); }
            public void AddrefRoleRightsRow(refRoleRightsRow row) { this.Rows.Add(row); }
        }

        public partial class refRoleRightsRow : DataRow {
            internal refRoleRightsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRole { get { return (long)this["idRole"]; } set { this["idRole"] = value; } }
            public long idObject { get { return (long)this["idObject"]; } set { this["idObject"] = value; } }
            public long idRight { get { return (long)this["idRight"]; } set { this["idRight"] = value; } }
            public long idType { get { return (long)this["idType"]; } set { this["idType"] = value; } }
            public string Value { get { return (string)this["Value"]; } set { this["Value"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refRolesDataTable : MtDataTable<refRolesRow> {
            public refRolesDataTable() : base("refRoles", "id", typeof(long), "Name", typeof(string),
                "deleted", typeof(bool), "otherDescriptions", typeof(string), "verstamp", typeof(long),
                "idDistributor", typeof(long), "IsFirmDependent", typeof(int)) { }
            internal refRolesDataTable(DataTable table) : base(table) { }
            public refRolesRow NewrefRolesRow() { return this.NewTypedRow(); }
            public void AddrefRolesRow(refRolesRow row) { this.Rows.Add(row); }
            public refRolesRow AddrefRolesRow(long id, string Name, bool deleted, string otherDescriptions,
                long verstamp, long idDistributor, int IsFirmDependent) {
                return this.AddTypedRow(id, Name, deleted, otherDescriptions, verstamp, idDistributor, IsFirmDependent);
            }
        }

        public partial class refRolesRow : DataRow {
            internal refRolesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public string otherDescriptions { get { return (string)this["otherDescriptions"]; } set { this["otherDescriptions"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public int IsFirmDependent { get { return (int)this["IsFirmDependent"]; } set { this["IsFirmDependent"] = value; } }
        }

        public partial class refRoutesDataTable : MtDataTable<refRoutesRow> {
            public refRoutesDataTable() : base("refRoutes", "id", typeof(long), "RouteID", typeof(long),
                "Code", typeof(string), "Name", typeof(string), "idPosition", typeof(long),
                "idStore", typeof(long), "idLandStore", typeof(long), "idGPSMapDefault", typeof(long),
                "IsOffice", typeof(bool), "idDistributor", typeof(long), "outercode", typeof(string),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refRoutesDataTable(DataTable table) : base(table) { }
            public refRoutesRow NewrefRoutesRow() { return this.NewTypedRow(); }
            public void AddrefRoutesRow(refRoutesRow row) { this.Rows.Add(row); }
        }

        public partial class refRoutesRow : DataRow {
            internal refRoutesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long RouteID { get { return (long)this["RouteID"]; } set { this["RouteID"] = value; } }
            public string Code { get { return (string)this["Code"]; } set { this["Code"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public long idPosition { get { return (long)this["idPosition"]; } set { this["idPosition"] = value; } }
            public long idStore { get { return (long)this["idStore"]; } set { this["idStore"] = value; } }
            public long idLandStore { get { return (long)this["idLandStore"]; } set { this["idLandStore"] = value; } }
            public long idGPSMapDefault { get { return (long)this["idGPSMapDefault"]; } set { this["idGPSMapDefault"] = value; } }
            public bool IsOffice { get { return (bool)this["IsOffice"]; } set { this["IsOffice"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refRouteTerritoryDataTable : MtDataTable<refRouteTerritoryRow> {
            public refRouteTerritoryDataTable() : base("refRouteTerritory", "id", typeof(long),
                "idRoute", typeof(long), "idBuyPoint", typeof(long), "idSegment", typeof(long),
                "RangeFrom", typeof(global::System.DateTime), "RangeTo", typeof(global::System.DateTime),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refRouteTerritoryDataTable(DataTable table) : base(table) { }
            public refRouteTerritoryRow NewrefRouteTerritoryRow() { return this.NewTypedRow(); }
            public void AddrefRouteTerritoryRow(refRouteTerritoryRow row) { this.Rows.Add(row); }
        }

        public partial class refRouteTerritoryRow : DataRow {
            internal refRouteTerritoryRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRoute { get { return (long)this["idRoute"]; } set { this["idRoute"] = value; } }
            public long idBuyPoint { get { return (long)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public long idSegment { get { return (long)this["idSegment"]; } set { this["idSegment"] = value; } }
            public global::System.DateTime RangeFrom { get { return (global::System.DateTime)this["RangeFrom"]; } set { this["RangeFrom"] = value; } }
            public global::System.DateTime RangeTo { get { return (global::System.DateTime)this["RangeTo"]; } set { this["RangeTo"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refRouteVisitsDataTable : MtDataTable<refRouteVisitsRow> {
            public refRouteVisitsDataTable() : base("refRouteVisits", "id", typeof(long),
                "idRoute", typeof(long), "idBuyPoint", typeof(long), "Visit", typeof(int),
                "VisitOrder", typeof(int), "VisitDate", typeof(global::System.DateTime),
                "VisitPlanned", typeof(global::System.DateTime), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refRouteVisitsDataTable(DataTable table) : base(table) { }
            public refRouteVisitsRow NewrefRouteVisitsRow() { return this.NewTypedRow(); }
            public void AddrefRouteVisitsRow(refRouteVisitsRow row) { this.Rows.Add(row); }
        }

        public partial class refRouteVisitsRow : DataRow {
            internal refRouteVisitsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRoute { get { return (long)this["idRoute"]; } set { this["idRoute"] = value; } }
            public long idBuyPoint { get { return (long)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int Visit { get { return (int)this["Visit"]; } set { this["Visit"] = value; } }
            public int VisitOrder { get { return (int)this["VisitOrder"]; } set { this["VisitOrder"] = value; } }
            public global::System.DateTime VisitDate { get { return (global::System.DateTime)this["VisitDate"]; } set { this["VisitDate"] = value; } }
            public global::System.DateTime VisitPlanned { get { return (global::System.DateTime)this["VisitPlanned"]; } set { this["VisitPlanned"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refStoresDataTable : MtDataTable<refStoresRow> {
            public refStoresDataTable() : base("refStores", "id", typeof(long), "idRow", typeof(long),
                "MTCode", typeof(int), "Code", typeof(string), "CodeDistr", typeof(string),
                "Name", typeof(string), "idStoreType", typeof(long), "idStorekeeper", typeof(long),
                "idDistributor", typeof(long), "outercode", typeof(string), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refStoresDataTable(DataTable table) : base(table) { }
            public refStoresRow NewrefStoresRow() { return this.NewTypedRow(); }
            public void AddrefStoresRow(refStoresRow row) { this.Rows.Add(row); }
        }

        public partial class refStoresRow : DataRow {
            internal refStoresRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string Code { get { return (string)this["Code"]; } set { this["Code"] = value; } }
            public string CodeDistr { get { return (string)this["CodeDistr"]; } set { this["CodeDistr"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public long idStoreType { get { return (long)this["idStoreType"]; } set { this["idStoreType"] = value; } }
            public long idStorekeeper { get { return (long)this["idStorekeeper"]; } set { this["idStorekeeper"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refTaskTypesDataTable : MtDataTable<refTaskTypesRow> {
            public refTaskTypesDataTable() : base("refTaskTypes", "id", typeof(long),
                "UseOdometr", typeof(bool)) {
                this.PrimaryKey = new DataColumn[] { this.Columns["id"] };
            }
            internal refTaskTypesDataTable(DataTable table) : base(table) { }
            public refTaskTypesRow NewrefTaskTypesRow() { return this.NewTypedRow(); }
            public void AddrefTaskTypesRow(refTaskTypesRow row) { this.Rows.Add(row); }
            public refTaskTypesRow FindByid(long id) { return (refTaskTypesRow)this.Rows.Find(id); }
        }

        public partial class refTaskTypesRow : DataRow {
            internal refTaskTypesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public bool UseOdometr { get { return (bool)this["UseOdometr"]; } set { this["UseOdometr"] = value; } }
        }

        public partial class refUnitsDataTable : MtDataTable<refUnitsRow> {
            public refUnitsDataTable() : base("refUnits", "id", typeof(long), "idRow", typeof(long),
                "MTCode", typeof(int), "Name", typeof(string), "Weight", typeof(double),
                "idDistributor", typeof(long), "outercode", typeof(string), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refUnitsDataTable(DataTable table) : base(table) { }
            public refUnitsRow NewrefUnitsRow() { return this.NewTypedRow(); }
            public void AddrefUnitsRow(refUnitsRow row) { this.Rows.Add(row); }
        }

        public partial class refUnitsRow : DataRow {
            internal refUnitsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public double Weight { get { return (double)this["Weight"]; } set { this["Weight"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refVATRatesDataTable : MtDataTable<refVATRatesRow> {
            public refVATRatesDataTable() : base("refVATRates", "id", typeof(long), "Name", typeof(string),
                "Rate", typeof(decimal), "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refVATRatesDataTable(DataTable table) : base(table) { }
            public refVATRatesRow NewrefVATRatesRow() { return this.NewTypedRow(); }
            public void AddrefVATRatesRow(refVATRatesRow row) { this.Rows.Add(row); }
        }

        public partial class refVATRatesRow : DataRow {
            internal refVATRatesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public decimal Rate { get { return (decimal)this["Rate"]; } set { this["Rate"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class rgBuyersDataTable : MtDataTable<rgBuyersRow> {
            public rgBuyersDataTable() : base("rgBuyers", "id", typeof(long),
                "Period", typeof(global::System.DateTime), "Amount", typeof(decimal), "idBuyer", typeof(long),
                "idBuyPoint", typeof(long), "idRoute", typeof(long), "idCounteragent", typeof(long),
                "idFirm", typeof(long), "idRefDoc", typeof(long), "RefDocInfo", typeof(string),
                "idCurrency", typeof(long), "idAgreement", typeof(long), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal rgBuyersDataTable(DataTable table) : base(table) { }
            public rgBuyersRow NewrgBuyersRow() { return this.NewTypedRow(); }
            public void AddrgBuyersRow(rgBuyersRow row) { this.Rows.Add(row); }
        }

        public partial class rgBuyersRow : DataRow {
            internal rgBuyersRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public global::System.DateTime Period { get { return (global::System.DateTime)this["Period"]; } set { this["Period"] = value; } }
            public decimal Amount { get { return (decimal)this["Amount"]; } set { this["Amount"] = value; } }
            public long idBuyer { get { return (long)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public long idBuyPoint { get { return (long)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public long idRoute { get { return (long)this["idRoute"]; } set { this["idRoute"] = value; } }
            public long idCounteragent { get { return (long)this["idCounteragent"]; } set { this["idCounteragent"] = value; } }
            public long idFirm { get { return (long)this["idFirm"]; } set { this["idFirm"] = value; } }
            public long idRefDoc { get { return (long)this["idRefDoc"]; } set { this["idRefDoc"] = value; } }
            public string RefDocInfo { get { return (string)this["RefDocInfo"]; } set { this["RefDocInfo"] = value; } }
            public long idCurrency { get { return (long)this["idCurrency"]; } set { this["idCurrency"] = value; } }
            public long idAgreement { get { return (long)this["idAgreement"]; } set { this["idAgreement"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class rgRestsDataTable : MtDataTable<rgRestsRow> {
            public rgRestsDataTable() : base("rgRests", "id", typeof(long),
                "Period", typeof(global::System.DateTime), "idGoods", typeof(long), "idStore", typeof(long),
                "idFirm", typeof(long), "idDistributor", typeof(long), "Quantity", typeof(decimal),
                "PSReserved", typeof(bool), "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal rgRestsDataTable(DataTable table) : base(table) { }
            public rgRestsRow NewrgRestsRow() { return this.NewTypedRow(); }
            public void AddrgRestsRow(rgRestsRow row) { this.Rows.Add(row); }
        }

        public partial class rgRestsRow : DataRow {
            internal rgRestsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public global::System.DateTime Period { get { return (global::System.DateTime)this["Period"]; } set { this["Period"] = value; } }
            public long idGoods { get { return (long)this["idGoods"]; } set { this["idGoods"] = value; } }
            public long idStore { get { return (long)this["idStore"]; } set { this["idStore"] = value; } }
            public long idFirm { get { return (long)this["idFirm"]; } set { this["idFirm"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public decimal Quantity { get { return (decimal)this["Quantity"]; } set { this["Quantity"] = value; } }
            public bool PSReserved { get { return (bool)this["PSReserved"]; } set { this["PSReserved"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class SettingsDataTable : MtDataTable<SettingsRow> {
            public SettingsDataTable() : base("Settings", "id", typeof(long), "CodeKey", typeof(string),
                "Value", typeof(string)) { }
            internal SettingsDataTable(DataTable table) : base(table) { }
            public SettingsRow NewSettingsRow() { return this.NewTypedRow(); }
            public void AddSettingsRow(SettingsRow row) { this.Rows.Add(row); }
        }

        public partial class SettingsRow : DataRow {
            internal SettingsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public string CodeKey { get { return (string)this["CodeKey"]; } set { this["CodeKey"] = value; } }
            public string Value { get { return (string)this["Value"]; } set { this["Value"] = value; } }
        }

        public partial class refDistributorsDataTable : MtDataTable<refDistributorsRow> {
            public refDistributorsDataTable() : base("refDistributors", "id", typeof(long),
                "idRow", typeof(long), "idvDistrView", typeof(long), "idParent", typeof(long),
                "Code", typeof(string), "Name", typeof(string), "Address", typeof(string),
                "TelNumber", typeof(string), "NodeID", typeof(short), "ObjectType", typeof(int),
                "isActive", typeof(bool), "IsRoot", typeof(bool), "IsReplicatable", typeof(bool),
                "outercode", typeof(string), "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refDistributorsDataTable(DataTable table) : base(table) { }
            public refDistributorsRow NewrefDistributorsRow() { return this.NewTypedRow(); }
            public void AddrefDistributorsRow(refDistributorsRow row) { this.Rows.Add(row); }
        }

        public partial class refDistributorsRow : DataRow {
            internal refDistributorsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public long idvDistrView { get { return (long)this["idvDistrView"]; } set { this["idvDistrView"] = value; } }
            public long idParent { get { return (long)this["idParent"]; } set { this["idParent"] = value; } }
            public string Code { get { return (string)this["Code"]; } set { this["Code"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Address { get { return (string)this["Address"]; } set { this["Address"] = value; } }
            public string TelNumber { get { return (string)this["TelNumber"]; } set { this["TelNumber"] = value; } }
            public short NodeID { get { return (short)this["NodeID"]; } set { this["NodeID"] = value; } }
            public int ObjectType { get { return (int)this["ObjectType"]; } set { this["ObjectType"] = value; } }
            public bool isActive { get { return (bool)this["isActive"]; } set { this["isActive"] = value; } }
            public bool IsRoot { get { return (bool)this["IsRoot"]; } set { this["IsRoot"] = value; } }
            public bool IsReplicatable { get { return (bool)this["IsReplicatable"]; } set { this["IsReplicatable"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refFirmsDataTable : MtDataTable<refFirmsRow> {
            public refFirmsDataTable() : base("refFirms", "id", typeof(long), "idRow", typeof(long),
                "MTCode", typeof(int), "Name", typeof(string), "BankAccount", typeof(string),
                "idOwnJuridicalPerson", typeof(long), "idDistributor", typeof(long),
                "outercode", typeof(string), "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refFirmsDataTable(DataTable table) : base(table) { }
            public refFirmsRow NewrefFirmsRow() { return this.NewTypedRow(); }
            public void AddrefFirmsRow(refFirmsRow row) { this.Rows.Add(row); }
        }

        public partial class refFirmsRow : DataRow {
            internal refFirmsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public int MTCode { get { return (int)this["MTCode"]; } set { this["MTCode"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string BankAccount { get { return (string)this["BankAccount"]; } set { this["BankAccount"] = value; } }
            public long idOwnJuridicalPerson { get { return (long)this["idOwnJuridicalPerson"]; } set { this["idOwnJuridicalPerson"] = value; } }
            public long idDistributor { get { return (long)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string outercode { get { return (string)this["outercode"]; } set { this["outercode"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refCATreatiesDataTable : MtDataTable<refCATreatiesRow> {
            public refCATreatiesDataTable() : base("refCATreaties", "id", typeof(long), "idRow", typeof(long),
                "idCounterAgent", typeof(long), "Name", typeof(string),
                "StartDate", typeof(global::System.DateTime), "EndDate", typeof(global::System.DateTime),
                "TurnoverLimit", typeof(decimal), "TurnoverLimitBalance", typeof(decimal),
                "Debt", typeof(decimal), "DebtBalance", typeof(decimal), "DebtPeriod", typeof(int),
                "DebtPeriodRest", typeof(int), "CanExceedLimit", typeof(bool),
                "MaxOrderAmount", typeof(decimal), "MinOrderAmount", typeof(decimal),
                "MaxDiscountRate", typeof(decimal), "MinDiscountRate", typeof(decimal),
                "idPriceType", typeof(long), "idFirm", typeof(long), "deleted", typeof(bool),
                "verstamp", typeof(long)) { }
            internal refCATreatiesDataTable(DataTable table) : base(table) { }
            public refCATreatiesRow NewrefCATreatiesRow() { return this.NewTypedRow(); }
            public void AddrefCATreatiesRow(refCATreatiesRow row) { this.Rows.Add(row); }
        }

        public partial class refCATreatiesRow : DataRow {
            internal refCATreatiesRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idRow { get { return (long)this["idRow"]; } set { this["idRow"] = value; } }
            public long idCounterAgent { get { return (long)this["idCounterAgent"]; } set { this["idCounterAgent"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public global::System.DateTime StartDate { get { return (global::System.DateTime)this["StartDate"]; } set { this["StartDate"] = value; } }
            public global::System.DateTime EndDate { get { return (global::System.DateTime)this["EndDate"]; } set { this["EndDate"] = value; } }
            public decimal TurnoverLimit { get { return (decimal)this["TurnoverLimit"]; } set { this["TurnoverLimit"] = value; } }
            public decimal TurnoverLimitBalance { get { return (decimal)this["TurnoverLimitBalance"]; } set { this["TurnoverLimitBalance"] = value; } }
            public decimal Debt { get { return (decimal)this["Debt"]; } set { this["Debt"] = value; } }
            public decimal DebtBalance { get { return (decimal)this["DebtBalance"]; } set { this["DebtBalance"] = value; } }
            public int DebtPeriod { get { return (int)this["DebtPeriod"]; } set { this["DebtPeriod"] = value; } }
            public int DebtPeriodRest { get { return (int)this["DebtPeriodRest"]; } set { this["DebtPeriodRest"] = value; } }
            public bool CanExceedLimit { get { return (bool)this["CanExceedLimit"]; } set { this["CanExceedLimit"] = value; } }
            public decimal MaxOrderAmount { get { return (decimal)this["MaxOrderAmount"]; } set { this["MaxOrderAmount"] = value; } }
            public decimal MinOrderAmount { get { return (decimal)this["MinOrderAmount"]; } set { this["MinOrderAmount"] = value; } }
            public decimal MaxDiscountRate { get { return (decimal)this["MaxDiscountRate"]; } set { this["MaxDiscountRate"] = value; } }
            public decimal MinDiscountRate { get { return (decimal)this["MinDiscountRate"]; } set { this["MinDiscountRate"] = value; } }
            public long idPriceType { get { return (long)this["idPriceType"]; } set { this["idPriceType"] = value; } }
            public long idFirm { get { return (long)this["idFirm"]; } set { this["idFirm"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public partial class refBuypointAgreementsDataTable : MtDataTable<refBuypointAgreementsRow> {
            public refBuypointAgreementsDataTable() : base("refBuypointAgreements", "id", typeof(long),
                "idBuypoint", typeof(long), "idAgreement", typeof(long), "isBase", typeof(bool),
                "deleted", typeof(bool), "verstamp", typeof(long)) { }
            internal refBuypointAgreementsDataTable(DataTable table) : base(table) { }
            public refBuypointAgreementsRow NewrefBuypointAgreementsRow() { return this.NewTypedRow(); }
            public void AddrefBuypointAgreementsRow(refBuypointAgreementsRow row) { this.Rows.Add(row); }
        }

        public partial class refBuypointAgreementsRow : DataRow {
            internal refBuypointAgreementsRow(DataRowBuilder rb) : base(rb) { }
            public long id { get { return (long)this["id"]; } set { this["id"] = value; } }
            public long idBuypoint { get { return (long)this["idBuypoint"]; } set { this["idBuypoint"] = value; } }
            public long idAgreement { get { return (long)this["idAgreement"]; } set { this["idAgreement"] = value; } }
            public bool isBase { get { return (bool)this["isBase"]; } set { this["isBase"] = value; } }
            public bool deleted { get { return (bool)this["deleted"]; } set { this["deleted"] = value; } }
            public long verstamp { get { return (long)this["verstamp"]; } set { this["verstamp"] = value; } }
        }

        public EnumsDataTable Enums { get { return this.tableEnums; } }

        public partial class EnumsDataTable {
            private DataColumn columnid;
            private DataColumn columnCodeKey;
            private DataColumn columnValue;
            private DataColumn columnMTCode;
            private DataColumn columnDescription;
            private DataColumn columnverstamp;
            private EnumsRowChangeEventHandler EnumsRowChangingEvent;
            private EnumsRowChangeEventHandler EnumsRowChangedEvent;
            private EnumsRowChangeEventHandler EnumsRowDeletingEvent;
            private EnumsRowChangeEventHandler EnumsRowDeletedEvent;

            internal void InitVars() {
                this.columnid = this.Columns["id"];
                this.columnCodeKey = this.Columns["CodeKey"];
                this.columnValue = this.Columns["Value"];
                this.columnMTCode = this.Columns["MTCode"];
                this.columnDescription = this.Columns["Description"];
                this.columnverstamp = this.Columns["verstamp"];
            }

            private void InitClass() {
                this.columnid = this.Columns.Add("id", typeof(long));
                this.columnCodeKey = this.Columns.Add("CodeKey", typeof(string));
                this.columnValue = this.Columns.Add("Value", typeof(string));
                this.columnMTCode = this.Columns.Add("MTCode", typeof(int));
                this.columnDescription = this.Columns.Add("Description", typeof(string));
                this.columnverstamp = this.Columns.Add("verstamp", typeof(short));
                this.PrimaryKey = new DataColumn[] { this.columnCodeKey };
            }

            protected override global::System.Type GetRowType() {
                return typeof(EnumsRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new EnumsRow(builder);
            }
        }

        public partial class EnumsRow : DataRow {
            private EnumsDataTable tableEnums;

            internal EnumsRow(DataRowBuilder rb) : base(rb) {
                this.tableEnums = (EnumsDataTable)this.Table;
            }

            public long id {
                get {
                    return (long)this[this.tableEnums.idColumn];
                }
            }

            public string CodeKey {
                get {
                    return (string)this[this.tableEnums.CodeKeyColumn];
                }
            }

            public int MTCode {
                get {
                    return (int)this[this.tableEnums.MTCodeColumn];
                }
            }
        }

        public delegate void EnumsRowChangeEventHandler(object sender, EnumsRowChangeEvent e);

        public class EnumsRowChangeEvent : global::System.EventArgs {
        }
    }
}
