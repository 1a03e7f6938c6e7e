namespace OBMETRO.LegacyMtMappingPlugin {
    public partial class Mt3 : global::System.Data.DataSet {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void ReadXmlSerializable(global::System.Xml.XmlReader reader) {
            if ((this.DetermineSchemaSerializationMode(reader) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {
                this.Reset();
                global::System.Data.DataSet ds = new global::System.Data.DataSet();
                ds.ReadXml(reader);
                if ((ds.Tables["alPositionVision"] != null)) {
                    base.Tables.Add(new alPositionVisionDataTable(ds.Tables["alPositionVision"]));
                }
                if ((ds.Tables["AsynchStornoQueueCount"] != null)) {
                    base.Tables.Add(new AsynchStornoQueueCountDataTable(ds.Tables["AsynchStornoQueueCount"]));
                }
                if ((ds.Tables["chGetId"] != null)) {
                    base.Tables.Add(new chGetIdDataTable(ds.Tables["chGetId"]));
                }
                if ((ds.Tables["Consts"] != null)) {
                    base.Tables.Add(new ConstsDataTable(ds.Tables["Consts"]));
                }
                if ((ds.Tables["dhAdvertEquipment"] != null)) {
                    base.Tables.Add(new dhAdvertEquipmentDataTable(ds.Tables["dhAdvertEquipment"]));
                }
                if ((ds.Tables["dhBankReceipt"] != null)) {
                    base.Tables.Add(new dhBankReceiptDataTable(ds.Tables["dhBankReceipt"]));
                }
                if ((ds.Tables["dhExpenseCashOrder"] != null)) {
                    base.Tables.Add(new dhExpenseCashOrderDataTable(ds.Tables["dhExpenseCashOrder"]));
                }
                if ((ds.Tables["dhGoodsReceipt"] != null)) {
                    base.Tables.Add(new dhGoodsReceiptDataTable(ds.Tables["dhGoodsReceipt"]));
                }
                if ((ds.Tables["dhGoodsRequest"] != null)) {
                    base.Tables.Add(new dhGoodsRequestDataTable(ds.Tables["dhGoodsRequest"]));
                }
                if ((ds.Tables["dhGoodsReturn"] != null)) {
                    base.Tables.Add(new dhGoodsReturnDataTable(ds.Tables["dhGoodsReturn"]));
                }
                if ((ds.Tables["dhMerchandise"] != null)) {
                    base.Tables.Add(new dhMerchandiseDataTable(ds.Tables["dhMerchandise"]));
                }
                if ((ds.Tables["dhMoneyRequest"] != null)) {
                    base.Tables.Add(new dhMoneyRequestDataTable(ds.Tables["dhMoneyRequest"]));
                }
                if ((ds.Tables["dhMovement"] != null)) {
                    base.Tables.Add(new dhMovementDataTable(ds.Tables["dhMovement"]));
                }
                if ((ds.Tables["dhPackageRests"] != null)) {
                    base.Tables.Add(new dhPackageRestsDataTable(ds.Tables["dhPackageRests"]));
                }
                if ((ds.Tables["dhPackageSales"] != null)) {
                    base.Tables.Add(new dhPackageSalesDataTable(ds.Tables["dhPackageSales"]));
                }
                if ((ds.Tables["dhPhotoReport"] != null)) {
                    base.Tables.Add(new dhPhotoReportDataTable(ds.Tables["dhPhotoReport"]));
                }
                if ((ds.Tables["dhPreOrder"] != null)) {
                    base.Tables.Add(new dhPreOrderDataTable(ds.Tables["dhPreOrder"]));
                }
                if ((ds.Tables["dhReceiptCashOrder"] != null)) {
                    base.Tables.Add(new dhReceiptCashOrderDataTable(ds.Tables["dhReceiptCashOrder"]));
                }
                if ((ds.Tables["dhRECO"] != null)) {
                    base.Tables.Add(new dhRECODataTable(ds.Tables["dhRECO"]));
                }
                if ((ds.Tables["dhSales"] != null)) {
                    base.Tables.Add(new dhSalesDataTable(ds.Tables["dhSales"]));
                }
                if ((ds.Tables["dhSurvey"] != null)) {
                    base.Tables.Add(new dhSurveyDataTable(ds.Tables["dhSurvey"]));
                }
                if ((ds.Tables["dhWorkingDayOfAgent"] != null)) {
                    base.Tables.Add(new dhWorkingDayOfAgentDataTable(ds.Tables["dhWorkingDayOfAgent"]));
                }
                if ((ds.Tables["DocJournal"] != null)) {
                    base.Tables.Add(new DocJournalDataTable(ds.Tables["DocJournal"]));
                }
                if ((ds.Tables["drAdvertEquipment"] != null)) {
                    base.Tables.Add(new drAdvertEquipmentDataTable(ds.Tables["drAdvertEquipment"]));
                }
                if ((ds.Tables["drGoodsReceipt"] != null)) {
                    base.Tables.Add(new drGoodsReceiptDataTable(ds.Tables["drGoodsReceipt"]));
                }
                if ((ds.Tables["drGoodsRequest"] != null)) {
                    base.Tables.Add(new drGoodsRequestDataTable(ds.Tables["drGoodsRequest"]));
                }
                if ((ds.Tables["drGoodsReturn"] != null)) {
                    base.Tables.Add(new drGoodsReturnDataTable(ds.Tables["drGoodsReturn"]));
                }
                if ((ds.Tables["drMerchandise"] != null)) {
                    base.Tables.Add(new drMerchandiseDataTable(ds.Tables["drMerchandise"]));
                }
                if ((ds.Tables["drMovement"] != null)) {
                    base.Tables.Add(new drMovementDataTable(ds.Tables["drMovement"]));
                }
                if ((ds.Tables["drPackageRests"] != null)) {
                    base.Tables.Add(new drPackageRestsDataTable(ds.Tables["drPackageRests"]));
                }
                if ((ds.Tables["drPackageSales"] != null)) {
                    base.Tables.Add(new drPackageSalesDataTable(ds.Tables["drPackageSales"]));
                }
                if ((ds.Tables["drPhotoReport"] != null)) {
                    base.Tables.Add(new drPhotoReportDataTable(ds.Tables["drPhotoReport"]));
                }
                if ((ds.Tables["drPreOrder"] != null)) {
                    base.Tables.Add(new drPreOrderDataTable(ds.Tables["drPreOrder"]));
                }
                if ((ds.Tables["drReceiptCashOrder"] != null)) {
                    base.Tables.Add(new drReceiptCashOrderDataTable(ds.Tables["drReceiptCashOrder"]));
                }
                if ((ds.Tables["drSales"] != null)) {
                    base.Tables.Add(new drSalesDataTable(ds.Tables["drSales"]));
                }
                if ((ds.Tables["drSurvey"] != null)) {
                    base.Tables.Add(new drSurveyDataTable(ds.Tables["drSurvey"]));
                }
                if ((ds.Tables["drSurveyValues"] != null)) {
                    base.Tables.Add(new drSurveyValuesDataTable(ds.Tables["drSurveyValues"]));
                }
                if ((ds.Tables["drWorkingDayOfAgent"] != null)) {
                    base.Tables.Add(new drWorkingDayOfAgentDataTable(ds.Tables["drWorkingDayOfAgent"]));
                }
                if ((ds.Tables["enAACEvents"] != null)) {
                    base.Tables.Add(new enAACEventsDataTable(ds.Tables["enAACEvents"]));
                }
                if ((ds.Tables["enAddAttrsTypes"] != null)) {
                    base.Tables.Add(new enAddAttrsTypesDataTable(ds.Tables["enAddAttrsTypes"]));
                }
                if ((ds.Tables["enBuyersHistory"] != null)) {
                    base.Tables.Add(new enBuyersHistoryDataTable(ds.Tables["enBuyersHistory"]));
                }
                if ((ds.Tables["enCntrAgentTypes"] != null)) {
                    base.Tables.Add(new enCntrAgentTypesDataTable(ds.Tables["enCntrAgentTypes"]));
                }
                if ((ds.Tables["enComputeType"] != null)) {
                    base.Tables.Add(new enComputeTypeDataTable(ds.Tables["enComputeType"]));
                }
                if ((ds.Tables["enDiscountType"] != null)) {
                    base.Tables.Add(new enDiscountTypeDataTable(ds.Tables["enDiscountType"]));
                }
                if ((ds.Tables["enDocStatus"] != null)) {
                    base.Tables.Add(new enDocStatusDataTable(ds.Tables["enDocStatus"]));
                }
                if ((ds.Tables["enERights"] != null)) {
                    base.Tables.Add(new enERightsDataTable(ds.Tables["enERights"]));
                }
                if ((ds.Tables["enExchangeCommands"] != null)) {
                    base.Tables.Add(new enExchangeCommandsDataTable(ds.Tables["enExchangeCommands"]));
                }
                if ((ds.Tables["enFacing"] != null)) {
                    base.Tables.Add(new enFacingDataTable(ds.Tables["enFacing"]));
                }
                if ((ds.Tables["enFiltersTypes"] != null)) {
                    base.Tables.Add(new enFiltersTypesDataTable(ds.Tables["enFiltersTypes"]));
                }
                if ((ds.Tables["enImportDocState"] != null)) {
                    base.Tables.Add(new enImportDocStateDataTable(ds.Tables["enImportDocState"]));
                }
                if ((ds.Tables["enMerchParticipation"] != null)) {
                    base.Tables.Add(new enMerchParticipationDataTable(ds.Tables["enMerchParticipation"]));
                }
                if ((ds.Tables["enNDSStatus"] != null)) {
                    base.Tables.Add(new enNDSStatusDataTable(ds.Tables["enNDSStatus"]));
                }
                if ((ds.Tables["enOperationTypes"] != null)) {
                    base.Tables.Add(new enOperationTypesDataTable(ds.Tables["enOperationTypes"]));
                }
                if ((ds.Tables["enPayStatus"] != null)) {
                    base.Tables.Add(new enPayStatusDataTable(ds.Tables["enPayStatus"]));
                }
                if ((ds.Tables["enPrintDocType"] != null)) {
                    base.Tables.Add(new enPrintDocTypeDataTable(ds.Tables["enPrintDocType"]));
                }
                if ((ds.Tables["enRestsShowType"] != null)) {
                    base.Tables.Add(new enRestsShowTypeDataTable(ds.Tables["enRestsShowType"]));
                }
                if ((ds.Tables["enRights"] != null)) {
                    base.Tables.Add(new enRightsDataTable(ds.Tables["enRights"]));
                }
                if ((ds.Tables["enStoreTypes"] != null)) {
                    base.Tables.Add(new enStoreTypesDataTable(ds.Tables["enStoreTypes"]));
                }
                if ((ds.Tables["enTableFields"] != null)) {
                    base.Tables.Add(new enTableFieldsDataTable(ds.Tables["enTableFields"]));
                }
                if ((ds.Tables["enTables"] != null)) {
                    base.Tables.Add(new enTablesDataTable(ds.Tables["enTables"]));
                }
                if ((ds.Tables["enTablesUp"] != null)) {
                    base.Tables.Add(new enTablesUpDataTable(ds.Tables["enTablesUp"]));
                }
                if ((ds.Tables["enTblFieldsUp"] != null)) {
                    base.Tables.Add(new enTblFieldsUpDataTable(ds.Tables["enTblFieldsUp"]));
                }
                if ((ds.Tables["enTimeZones"] != null)) {
                    base.Tables.Add(new enTimeZonesDataTable(ds.Tables["enTimeZones"]));
                }
                if ((ds.Tables["Enums"] != null)) {
                    base.Tables.Add(new EnumsDataTable(ds.Tables["Enums"]));
                }
                if ((ds.Tables["FilterParams"] != null)) {
                    base.Tables.Add(new FilterParamsDataTable(ds.Tables["FilterParams"]));
                }
                if ((ds.Tables["jrnAgentEvents"] != null)) {
                    base.Tables.Add(new jrnAgentEventsDataTable(ds.Tables["jrnAgentEvents"]));
                }
                if ((ds.Tables["JrnAgentGPS"] != null)) {
                    base.Tables.Add(new JrnAgentGPSDataTable(ds.Tables["JrnAgentGPS"]));
                }
                if ((ds.Tables["JrnAgentGPSDetails"] != null)) {
                    base.Tables.Add(new JrnAgentGPSDetailsDataTable(ds.Tables["JrnAgentGPSDetails"]));
                }
                if ((ds.Tables["jrnVisits"] != null)) {
                    base.Tables.Add(new jrnVisitsDataTable(ds.Tables["jrnVisits"]));
                }
                if ((ds.Tables["nmDocNumbers"] != null)) {
                    base.Tables.Add(new nmDocNumbersDataTable(ds.Tables["nmDocNumbers"]));
                }
                if ((ds.Tables["nmDocNumerators"] != null)) {
                    base.Tables.Add(new nmDocNumeratorsDataTable(ds.Tables["nmDocNumerators"]));
                }
                if ((ds.Tables["refAAC"] != null)) {
                    base.Tables.Add(new refAACDataTable(ds.Tables["refAAC"]));
                }
                if ((ds.Tables["refAACDocs"] != null)) {
                    base.Tables.Add(new refAACDocsDataTable(ds.Tables["refAACDocs"]));
                }
                if ((ds.Tables["refAACRoutes"] != null)) {
                    base.Tables.Add(new refAACRoutesDataTable(ds.Tables["refAACRoutes"]));
                }
                if ((ds.Tables["refAACZones"] != null)) {
                    base.Tables.Add(new refAACZonesDataTable(ds.Tables["refAACZones"]));
                }
                if ((ds.Tables["refAddressAltNames"] != null)) {
                    base.Tables.Add(new refAddressAltNamesDataTable(ds.Tables["refAddressAltNames"]));
                }
                if ((ds.Tables["refAddressClassifier"] != null)) {
                    base.Tables.Add(new refAddressClassifierDataTable(ds.Tables["refAddressClassifier"]));
                }
                if ((ds.Tables["refAddressLevels"] != null)) {
                    base.Tables.Add(new refAddressLevelsDataTable(ds.Tables["refAddressLevels"]));
                }
                if ((ds.Tables["refAddressTypes"] != null)) {
                    base.Tables.Add(new refAddressTypesDataTable(ds.Tables["refAddressTypes"]));
                }
                if ((ds.Tables["refAgentTasks"] != null)) {
                    base.Tables.Add(new refAgentTasksDataTable(ds.Tables["refAgentTasks"]));
                }
                if ((ds.Tables["refAgreements"] != null)) {
                    base.Tables.Add(new refAgreementsDataTable(ds.Tables["refAgreements"]));
                }
                if ((ds.Tables["refAttributes"] != null)) {
                    base.Tables.Add(new refAttributesDataTable(ds.Tables["refAttributes"]));
                }
                if ((ds.Tables["refAttributesValues"] != null)) {
                    base.Tables.Add(new refAttributesValuesDataTable(ds.Tables["refAttributesValues"]));
                }
                if ((ds.Tables["refBuyerCAgents"] != null)) {
                    base.Tables.Add(new refBuyerCAgentsDataTable(ds.Tables["refBuyerCAgents"]));
                }
                if ((ds.Tables["refBuyers"] != null)) {
                    base.Tables.Add(new refBuyersDataTable(ds.Tables["refBuyers"]));
                }
                if ((ds.Tables["refBuyerTypes"] != null)) {
                    base.Tables.Add(new refBuyerTypesDataTable(ds.Tables["refBuyerTypes"]));
                }
                if ((ds.Tables["refBuypointPositions"] != null)) {
                    base.Tables.Add(new refBuypointPositionsDataTable(ds.Tables["refBuypointPositions"]));
                }
                if ((ds.Tables["refBuyPoints"] != null)) {
                    base.Tables.Add(new refBuyPointsDataTable(ds.Tables["refBuyPoints"]));
                }
                if ((ds.Tables["refBuypointTypes"] != null)) {
                    base.Tables.Add(new refBuypointTypesDataTable(ds.Tables["refBuypointTypes"]));
                }
                if ((ds.Tables["refCashRegisters"] != null)) {
                    base.Tables.Add(new refCashRegistersDataTable(ds.Tables["refCashRegisters"]));
                }
                if ((ds.Tables["refClassifierNames"] != null)) {
                    base.Tables.Add(new refClassifierNamesDataTable(ds.Tables["refClassifierNames"]));
                }
                if ((ds.Tables["refClassifiers"] != null)) {
                    base.Tables.Add(new refClassifiersDataTable(ds.Tables["refClassifiers"]));
                }
                if ((ds.Tables["refCodeGenerationTypes"] != null)) {
                    base.Tables.Add(new refCodeGenerationTypesDataTable(ds.Tables["refCodeGenerationTypes"]));
                }
                if ((ds.Tables["refConfigMT"] != null)) {
                    base.Tables.Add(new refConfigMTDataTable(ds.Tables["refConfigMT"]));
                }
                if ((ds.Tables["refConfigMTConnect"] != null)) {
                    base.Tables.Add(new refConfigMTConnectDataTable(ds.Tables["refConfigMTConnect"]));
                }
                if ((ds.Tables["refConfigMTFiles"] != null)) {
                    base.Tables.Add(new refConfigMTFilesDataTable(ds.Tables["refConfigMTFiles"]));
                }
                if ((ds.Tables["refConfigRpConnect"] != null)) {
                    base.Tables.Add(new refConfigRpConnectDataTable(ds.Tables["refConfigRpConnect"]));
                }
                if ((ds.Tables["refConfigUpload"] != null)) {
                    base.Tables.Add(new refConfigUploadDataTable(ds.Tables["refConfigUpload"]));
                }
                if ((ds.Tables["refCounteragentsEx"] != null)) {
                    base.Tables.Add(new refCounteragentsExDataTable(ds.Tables["refCounteragentsEx"]));
                }
                if ((ds.Tables["refCountries"] != null)) {
                    base.Tables.Add(new refCountriesDataTable(ds.Tables["refCountries"]));
                }
                if ((ds.Tables["refCurrencies"] != null)) {
                    base.Tables.Add(new refCurrenciesDataTable(ds.Tables["refCurrencies"]));
                }
                if ((ds.Tables["refDaySchedule"] != null)) {
                    base.Tables.Add(new refDayScheduleDataTable(ds.Tables["refDaySchedule"]));
                }
                if ((ds.Tables["refDC"] != null)) {
                    base.Tables.Add(new refDCDataTable(ds.Tables["refDC"]));
                }
                if ((ds.Tables["refDCBuypoints"] != null)) {
                    base.Tables.Add(new refDCBuypointsDataTable(ds.Tables["refDCBuypoints"]));
                }
                if ((ds.Tables["refDCDistributions"] != null)) {
                    base.Tables.Add(new refDCDistributionsDataTable(ds.Tables["refDCDistributions"]));
                }
                if ((ds.Tables["refDelayReasons"] != null)) {
                    base.Tables.Add(new refDelayReasonsDataTable(ds.Tables["refDelayReasons"]));
                }
                if ((ds.Tables["refDelivering"] != null)) {
                    base.Tables.Add(new refDeliveringDataTable(ds.Tables["refDelivering"]));
                }
                if ((ds.Tables["refDexObjects"] != null)) {
                    base.Tables.Add(new refDexObjectsDataTable(ds.Tables["refDexObjects"]));
                }
                if ((ds.Tables["refDiscountList"] != null)) {
                    base.Tables.Add(new refDiscountListDataTable(ds.Tables["refDiscountList"]));
                }
                if ((ds.Tables["refDiscounts"] != null)) {
                    base.Tables.Add(new refDiscountsDataTable(ds.Tables["refDiscounts"]));
                }
                if ((ds.Tables["refDistribChannels"] != null)) {
                    base.Tables.Add(new refDistribChannelsDataTable(ds.Tables["refDistribChannels"]));
                }
                if ((ds.Tables["refDistributorSchedules"] != null)) {
                    base.Tables.Add(new refDistributorSchedulesDataTable(ds.Tables["refDistributorSchedules"]));
                }
                if ((ds.Tables["refDistributorsExt"] != null)) {
                    base.Tables.Add(new refDistributorsExtDataTable(ds.Tables["refDistributorsExt"]));
                }
                if ((ds.Tables["refDocumentStates"] != null)) {
                    base.Tables.Add(new refDocumentStatesDataTable(ds.Tables["refDocumentStates"]));
                }
                if ((ds.Tables["refEmployeesPositions"] != null)) {
                    base.Tables.Add(new refEmployeesPositionsDataTable(ds.Tables["refEmployeesPositions"]));
                }
                if ((ds.Tables["refEmployeesRoles"] != null)) {
                    base.Tables.Add(new refEmployeesRolesDataTable(ds.Tables["refEmployeesRoles"]));
                }
                if ((ds.Tables["refFilters"] != null)) {
                    base.Tables.Add(new refFiltersDataTable(ds.Tables["refFilters"]));
                }
                if ((ds.Tables["refFilterZonesExt"] != null)) {
                    base.Tables.Add(new refFilterZonesExtDataTable(ds.Tables["refFilterZonesExt"]));
                }
                if ((ds.Tables["refFinCalendarDays"] != null)) {
                    base.Tables.Add(new refFinCalendarDaysDataTable(ds.Tables["refFinCalendarDays"]));
                }
                if ((ds.Tables["refFinCalendarMonths"] != null)) {
                    base.Tables.Add(new refFinCalendarMonthsDataTable(ds.Tables["refFinCalendarMonths"]));
                }
                if ((ds.Tables["refFinCalendarYears"] != null)) {
                    base.Tables.Add(new refFinCalendarYearsDataTable(ds.Tables["refFinCalendarYears"]));
                }
                if ((ds.Tables["refGoods"] != null)) {
                    base.Tables.Add(new refGoodsDataTable(ds.Tables["refGoods"]));
                }
                if ((ds.Tables["refGoodsCompetitors"] != null)) {
                    base.Tables.Add(new refGoodsCompetitorsDataTable(ds.Tables["refGoodsCompetitors"]));
                }
                if ((ds.Tables["refGoodsGroups"] != null)) {
                    base.Tables.Add(new refGoodsGroupsDataTable(ds.Tables["refGoodsGroups"]));
                }
                if ((ds.Tables["refGoodsMix"] != null)) {
                    base.Tables.Add(new refGoodsMixDataTable(ds.Tables["refGoodsMix"]));
                }
                if ((ds.Tables["refGoodsNewHtml"] != null)) {
                    base.Tables.Add(new refGoodsNewHtmlDataTable(ds.Tables["refGoodsNewHtml"]));
                }
                if ((ds.Tables["refGoodsNewImage"] != null)) {
                    base.Tables.Add(new refGoodsNewImageDataTable(ds.Tables["refGoodsNewImage"]));
                }
                if ((ds.Tables["refGoodsUnits"] != null)) {
                    base.Tables.Add(new refGoodsUnitsDataTable(ds.Tables["refGoodsUnits"]));
                }
                if ((ds.Tables["refGPSMaps"] != null)) {
                    base.Tables.Add(new refGPSMapsDataTable(ds.Tables["refGPSMaps"]));
                }
                if ((ds.Tables["refMessageAgents"] != null)) {
                    base.Tables.Add(new refMessageAgentsDataTable(ds.Tables["refMessageAgents"]));
                }
                if ((ds.Tables["refMessageBuyPoints"] != null)) {
                    base.Tables.Add(new refMessageBuyPointsDataTable(ds.Tables["refMessageBuyPoints"]));
                }
                if ((ds.Tables["refMessageDays"] != null)) {
                    base.Tables.Add(new refMessageDaysDataTable(ds.Tables["refMessageDays"]));
                }
                if ((ds.Tables["refMessages"] != null)) {
                    base.Tables.Add(new refMessagesDataTable(ds.Tables["refMessages"]));
                }
                if ((ds.Tables["refMTConfigsRoutes"] != null)) {
                    base.Tables.Add(new refMTConfigsRoutesDataTable(ds.Tables["refMTConfigsRoutes"]));
                }
                if ((ds.Tables["refObjects"] != null)) {
                    base.Tables.Add(new refObjectsDataTable(ds.Tables["refObjects"]));
                }
                if ((ds.Tables["refObjectTypesRights"] != null)) {
                    base.Tables.Add(new refObjectTypesRightsDataTable(ds.Tables["refObjectTypesRights"]));
                }
                if ((ds.Tables["refOutercodes"] != null)) {
                    base.Tables.Add(new refOutercodesDataTable(ds.Tables["refOutercodes"]));
                }
                if ((ds.Tables["refOwnJuridicalPersons"] != null)) {
                    base.Tables.Add(new refOwnJuridicalPersonsDataTable(ds.Tables["refOwnJuridicalPersons"]));
                }
                if ((ds.Tables["refPayTypes"] != null)) {
                    base.Tables.Add(new refPayTypesDataTable(ds.Tables["refPayTypes"]));
                }
                if ((ds.Tables["refPhotoObjects"] != null)) {
                    base.Tables.Add(new refPhotoObjectsDataTable(ds.Tables["refPhotoObjects"]));
                }
                if ((ds.Tables["refPhysicalPersons"] != null)) {
                    base.Tables.Add(new refPhysicalPersonsDataTable(ds.Tables["refPhysicalPersons"]));
                }
                if ((ds.Tables["refPlanBuyPointsDataExt"] != null)) {
                    base.Tables.Add(new refPlanBuyPointsDataExtDataTable(ds.Tables["refPlanBuyPointsDataExt"]));
                }
                if ((ds.Tables["refPlanGoodsDataExt"] != null)) {
                    base.Tables.Add(new refPlanGoodsDataExtDataTable(ds.Tables["refPlanGoodsDataExt"]));
                }
                if ((ds.Tables["refPlanRoutes"] != null)) {
                    base.Tables.Add(new refPlanRoutesDataTable(ds.Tables["refPlanRoutes"]));
                }
                if ((ds.Tables["refPlans"] != null)) {
                    base.Tables.Add(new refPlansDataTable(ds.Tables["refPlans"]));
                }
                if ((ds.Tables["refPlanZonesExt"] != null)) {
                    base.Tables.Add(new refPlanZonesExtDataTable(ds.Tables["refPlanZonesExt"]));
                }
                if ((ds.Tables["refPositions"] != null)) {
                    base.Tables.Add(new refPositionsDataTable(ds.Tables["refPositions"]));
                }
                if ((ds.Tables["refPositionsDistributors"] != null)) {
                    base.Tables.Add(new refPositionsDistributorsDataTable(ds.Tables["refPositionsDistributors"]));
                }
                if ((ds.Tables["refPriceList"] != null)) {
                    base.Tables.Add(new refPriceListDataTable(ds.Tables["refPriceList"]));
                }
                if ((ds.Tables["refPriceTypes"] != null)) {
                    base.Tables.Add(new refPriceTypesDataTable(ds.Tables["refPriceTypes"]));
                }
                if ((ds.Tables["refPriceTypesBases"] != null)) {
                    base.Tables.Add(new refPriceTypesBasesDataTable(ds.Tables["refPriceTypesBases"]));
                }
                if ((ds.Tables["refPriceTypesClients"] != null)) {
                    base.Tables.Add(new refPriceTypesClientsDataTable(ds.Tables["refPriceTypesClients"]));
                }
                if ((ds.Tables["refPropertiesHistory"] != null)) {
                    base.Tables.Add(new refPropertiesHistoryDataTable(ds.Tables["refPropertiesHistory"]));
                }
                if ((ds.Tables["refQstAnswers"] != null)) {
                    base.Tables.Add(new refQstAnswersDataTable(ds.Tables["refQstAnswers"]));
                }
                if ((ds.Tables["refQstTemplates"] != null)) {
                    base.Tables.Add(new refQstTemplatesDataTable(ds.Tables["refQstTemplates"]));
                }
                if ((ds.Tables["refQstTemplatesBuypoints"] != null)) {
                    base.Tables.Add(new refQstTemplatesBuypointsDataTable(ds.Tables["refQstTemplatesBuypoints"]));
                }
                if ((ds.Tables["refQstTemplatesRoutes"] != null)) {
                    base.Tables.Add(new refQstTemplatesRoutesDataTable(ds.Tables["refQstTemplatesRoutes"]));
                }
                if ((ds.Tables["refQstTemplatesRows"] != null)) {
                    base.Tables.Add(new refQstTemplatesRowsDataTable(ds.Tables["refQstTemplatesRows"]));
                }
                if ((ds.Tables["refQstTemplatesRowsDefValues"] != null)) {
                    base.Tables.Add(new refQstTemplatesRowsDefValuesDataTable(ds.Tables["refQstTemplatesRowsDefValues"]));
                }
                if ((ds.Tables["refQstTemplatesTopics"] != null)) {
                    base.Tables.Add(new refQstTemplatesTopicsDataTable(ds.Tables["refQstTemplatesTopics"]));
                }
                if ((ds.Tables["refQstTopics"] != null)) {
                    base.Tables.Add(new refQstTopicsDataTable(ds.Tables["refQstTopics"]));
                }
                if ((ds.Tables["refQuestionsAnswers"] != null)) {
                    base.Tables.Add(new refQuestionsAnswersDataTable(ds.Tables["refQuestionsAnswers"]));
                }
                if ((ds.Tables["refRecvisitRights"] != null)) {
                    base.Tables.Add(new refRecvisitRightsDataTable(ds.Tables["refRecvisitRights"]));
                }
                if ((ds.Tables["refRoleRights"] != null)) {
                    base.Tables.Add(new refRoleRightsDataTable(ds.Tables["refRoleRights"]));
                }
                if ((ds.Tables["refRoles"] != null)) {
                    base.Tables.Add(new refRolesDataTable(ds.Tables["refRoles"]));
                }
                if ((ds.Tables["refRouteGoods"] != null)) {
                    base.Tables.Add(new refRouteGoodsDataTable(ds.Tables["refRouteGoods"]));
                }
                if ((ds.Tables["refRoutes"] != null)) {
                    base.Tables.Add(new refRoutesDataTable(ds.Tables["refRoutes"]));
                }
                if ((ds.Tables["refRouteTerritory"] != null)) {
                    base.Tables.Add(new refRouteTerritoryDataTable(ds.Tables["refRouteTerritory"]));
                }
                if ((ds.Tables["refRouteVisits"] != null)) {
                    base.Tables.Add(new refRouteVisitsDataTable(ds.Tables["refRouteVisits"]));
                }
                if ((ds.Tables["refScheduleObjectDays"] != null)) {
                    base.Tables.Add(new refScheduleObjectDaysDataTable(ds.Tables["refScheduleObjectDays"]));
                }
                if ((ds.Tables["refScheduleObjectRoutes"] != null)) {
                    base.Tables.Add(new refScheduleObjectRoutesDataTable(ds.Tables["refScheduleObjectRoutes"]));
                }
                if ((ds.Tables["refScheduleObjects"] != null)) {
                    base.Tables.Add(new refScheduleObjectsDataTable(ds.Tables["refScheduleObjects"]));
                }
                if ((ds.Tables["refScheduleObjectZones"] != null)) {
                    base.Tables.Add(new refScheduleObjectZonesDataTable(ds.Tables["refScheduleObjectZones"]));
                }
                if ((ds.Tables["refSegmentBuyPoints"] != null)) {
                    base.Tables.Add(new refSegmentBuyPointsDataTable(ds.Tables["refSegmentBuyPoints"]));
                }
                if ((ds.Tables["refSegments"] != null)) {
                    base.Tables.Add(new refSegmentsDataTable(ds.Tables["refSegments"]));
                }
                if ((ds.Tables["refSplitFields"] != null)) {
                    base.Tables.Add(new refSplitFieldsDataTable(ds.Tables["refSplitFields"]));
                }
                if ((ds.Tables["refStores"] != null)) {
                    base.Tables.Add(new refStoresDataTable(ds.Tables["refStores"]));
                }
                if ((ds.Tables["refTaskOutcomes"] != null)) {
                    base.Tables.Add(new refTaskOutcomesDataTable(ds.Tables["refTaskOutcomes"]));
                }
                if ((ds.Tables["refTaskTypes"] != null)) {
                    base.Tables.Add(new refTaskTypesDataTable(ds.Tables["refTaskTypes"]));
                }
                if ((ds.Tables["refTypesOfPlanning"] != null)) {
                    base.Tables.Add(new refTypesOfPlanningDataTable(ds.Tables["refTypesOfPlanning"]));
                }
                if ((ds.Tables["refTypesOfPlanningParam"] != null)) {
                    base.Tables.Add(new refTypesOfPlanningParamDataTable(ds.Tables["refTypesOfPlanningParam"]));
                }
                if ((ds.Tables["refUnits"] != null)) {
                    base.Tables.Add(new refUnitsDataTable(ds.Tables["refUnits"]));
                }
                if ((ds.Tables["refUploadNewItems"] != null)) {
                    base.Tables.Add(new refUploadNewItemsDataTable(ds.Tables["refUploadNewItems"]));
                }
                if ((ds.Tables["refVATRates"] != null)) {
                    base.Tables.Add(new refVATRatesDataTable(ds.Tables["refVATRates"]));
                }
                if ((ds.Tables["refWeekSchedule"] != null)) {
                    base.Tables.Add(new refWeekScheduleDataTable(ds.Tables["refWeekSchedule"]));
                }
                if ((ds.Tables["refZones"] != null)) {
                    base.Tables.Add(new refZonesDataTable(ds.Tables["refZones"]));
                }
                if ((ds.Tables["refZonesBuypoints"] != null)) {
                    base.Tables.Add(new refZonesBuypointsDataTable(ds.Tables["refZonesBuypoints"]));
                }
                if ((ds.Tables["refZonesGoods"] != null)) {
                    base.Tables.Add(new refZonesGoodsDataTable(ds.Tables["refZonesGoods"]));
                }
                if ((ds.Tables["rgBuyers"] != null)) {
                    base.Tables.Add(new rgBuyersDataTable(ds.Tables["rgBuyers"]));
                }
                if ((ds.Tables["rgCashRegisters"] != null)) {
                    base.Tables.Add(new rgCashRegistersDataTable(ds.Tables["rgCashRegisters"]));
                }
                if ((ds.Tables["rgLastPrintDocNum"] != null)) {
                    base.Tables.Add(new rgLastPrintDocNumDataTable(ds.Tables["rgLastPrintDocNum"]));
                }
                if ((ds.Tables["rgRests"] != null)) {
                    base.Tables.Add(new rgRestsDataTable(ds.Tables["rgRests"]));
                }
                if ((ds.Tables["obmetroDocsCheckInfo"] != null)) {
                    base.Tables.Add(new obmetroDocsCheckInfoDataTable(ds.Tables["obmetroDocsCheckInfo"]));
                }
                if ((ds.Tables["obmetroExchangeStatus"] != null)) {
                    base.Tables.Add(new obmetroExchangeStatusDataTable(ds.Tables["obmetroExchangeStatus"]));
                }
                if ((ds.Tables["rpTempTables"] != null)) {
                    base.Tables.Add(new rpTempTablesDataTable(ds.Tables["rpTempTables"]));
                }
                if ((ds.Tables["Settings"] != null)) {
                    base.Tables.Add(new SettingsDataTable(ds.Tables["Settings"]));
                }
                if ((ds.Tables["sysver"] != null)) {
                    base.Tables.Add(new sysverDataTable(ds.Tables["sysver"]));
                }
                if ((ds.Tables["TableRules"] != null)) {
                    base.Tables.Add(new TableRulesDataTable(ds.Tables["TableRules"]));
                }
                if ((ds.Tables["Updates"] != null)) {
                    base.Tables.Add(new UpdatesDataTable(ds.Tables["Updates"]));
                }
                if ((ds.Tables["UpdatesVersions"] != null)) {
                    base.Tables.Add(new UpdatesVersionsDataTable(ds.Tables["UpdatesVersions"]));
                }
                if ((ds.Tables["XPObjectType"] != null)) {
                    base.Tables.Add(new XPObjectTypeDataTable(ds.Tables["XPObjectType"]));
                }
                if ((ds.Tables["XPUISettings"] != null)) {
                    base.Tables.Add(new XPUISettingsDataTable(ds.Tables["XPUISettings"]));
                }
                if ((ds.Tables["refDistributors"] != null)) {
                    base.Tables.Add(new refDistributorsDataTable(ds.Tables["refDistributors"]));
                }
                if ((ds.Tables["refFirms"] != null)) {
                    base.Tables.Add(new refFirmsDataTable(ds.Tables["refFirms"]));
                }
                if ((ds.Tables["xp_ProcedureParams"] != null)) {
                    base.Tables.Add(new xp_ProcedureParamsDataTable(ds.Tables["xp_ProcedureParams"]));
                }
                if ((ds.Tables["refCATreaties"] != null)) {
                    base.Tables.Add(new refCATreatiesDataTable(ds.Tables["refCATreaties"]));
                }
                if ((ds.Tables["refBuypointAgreements"] != null)) {
                    base.Tables.Add(new refBuypointAgreementsDataTable(ds.Tables["refBuypointAgreements"]));
                }
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
                this.InitVars();
            }
            else {
                this.ReadXml(reader);
                this.InitVars();
            }
        }
    }
}
