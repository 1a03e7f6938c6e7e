namespace OBMETRO.LegacyMtMappingPlugin {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("Mt3")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class Mt3 : global::System.Data.DataSet {
        
        private alPositionVisionDataTable tablealPositionVision;
        
        private AsynchStornoQueueCountDataTable tableAsynchStornoQueueCount;
        
        private chGetIdDataTable tablechGetId;
        
        private ConstsDataTable tableConsts;
        
        private dhAdvertEquipmentDataTable tabledhAdvertEquipment;
        
        private dhBankReceiptDataTable tabledhBankReceipt;
        
        private dhExpenseCashOrderDataTable tabledhExpenseCashOrder;
        
        private dhGoodsReceiptDataTable tabledhGoodsReceipt;
        
        private dhGoodsRequestDataTable tabledhGoodsRequest;
        
        private dhGoodsReturnDataTable tabledhGoodsReturn;
        
        private dhMerchandiseDataTable tabledhMerchandise;
        
        private dhMoneyRequestDataTable tabledhMoneyRequest;
        
        private dhMovementDataTable tabledhMovement;
        
        private dhPackageRestsDataTable tabledhPackageRests;
        
        private dhPackageSalesDataTable tabledhPackageSales;
        
        private dhPhotoReportDataTable tabledhPhotoReport;
        
        private dhPreOrderDataTable tabledhPreOrder;
        
        private dhReceiptCashOrderDataTable tabledhReceiptCashOrder;
        
        private dhRECODataTable tabledhRECO;
        
        private dhSalesDataTable tabledhSales;
        
        private dhSurveyDataTable tabledhSurvey;
        
        private dhWorkingDayOfAgentDataTable tabledhWorkingDayOfAgent;
        
        private DocJournalDataTable tableDocJournal;
        
        private drAdvertEquipmentDataTable tabledrAdvertEquipment;
        
        private drGoodsReceiptDataTable tabledrGoodsReceipt;
        
        private drGoodsRequestDataTable tabledrGoodsRequest;
        
        private drGoodsReturnDataTable tabledrGoodsReturn;
        
        private drMerchandiseDataTable tabledrMerchandise;
        
        private drMovementDataTable tabledrMovement;
        
        private drPackageRestsDataTable tabledrPackageRests;
        
        private drPackageSalesDataTable tabledrPackageSales;
        
        private drPhotoReportDataTable tabledrPhotoReport;
        
        private drPreOrderDataTable tabledrPreOrder;
        
        private drReceiptCashOrderDataTable tabledrReceiptCashOrder;
        
        private drSalesDataTable tabledrSales;
        
        private drSurveyDataTable tabledrSurvey;
        
        private drSurveyValuesDataTable tabledrSurveyValues;
        
        private drWorkingDayOfAgentDataTable tabledrWorkingDayOfAgent;
        
        private enAACEventsDataTable tableenAACEvents;
        
        private enAddAttrsTypesDataTable tableenAddAttrsTypes;
        
        private enBuyersHistoryDataTable tableenBuyersHistory;
        
        private enCntrAgentTypesDataTable tableenCntrAgentTypes;
        
        private enComputeTypeDataTable tableenComputeType;
        
        private enDiscountTypeDataTable tableenDiscountType;
        
        private enDocStatusDataTable tableenDocStatus;
        
        private enERightsDataTable tableenERights;
        
        private enExchangeCommandsDataTable tableenExchangeCommands;
        
        private enFacingDataTable tableenFacing;
        
        private enFiltersTypesDataTable tableenFiltersTypes;
        
        private enImportDocStateDataTable tableenImportDocState;
        
        private enMerchParticipationDataTable tableenMerchParticipation;
        
        private enNDSStatusDataTable tableenNDSStatus;
        
        private enOperationTypesDataTable tableenOperationTypes;
        
        private enPayStatusDataTable tableenPayStatus;
        
        private enPrintDocTypeDataTable tableenPrintDocType;
        
        private enRestsShowTypeDataTable tableenRestsShowType;
        
        private enRightsDataTable tableenRights;
        
        private enStoreTypesDataTable tableenStoreTypes;
        
        private enTableFieldsDataTable tableenTableFields;
        
        private enTablesDataTable tableenTables;
        
        private enTablesUpDataTable tableenTablesUp;
        
        private enTblFieldsUpDataTable tableenTblFieldsUp;
        
        private enTimeZonesDataTable tableenTimeZones;
        
        private EnumsDataTable tableEnums;
        
        private FilterParamsDataTable tableFilterParams;
        
        private jrnAgentEventsDataTable tablejrnAgentEvents;
        
        private JrnAgentGPSDataTable tableJrnAgentGPS;
        
        private JrnAgentGPSDetailsDataTable tableJrnAgentGPSDetails;
        
        private jrnVisitsDataTable tablejrnVisits;
        
        private nmDocNumbersDataTable tablenmDocNumbers;
        
        private nmDocNumeratorsDataTable tablenmDocNumerators;
        
        private refAACDataTable tablerefAAC;
        
        private refAACDocsDataTable tablerefAACDocs;
        
        private refAACRoutesDataTable tablerefAACRoutes;
        
        private refAACZonesDataTable tablerefAACZones;
        
        private refAddressAltNamesDataTable tablerefAddressAltNames;
        
        private refAddressClassifierDataTable tablerefAddressClassifier;
        
        private refAddressLevelsDataTable tablerefAddressLevels;
        
        private refAddressTypesDataTable tablerefAddressTypes;
        
        private refAgentTasksDataTable tablerefAgentTasks;
        
        private refAgreementsDataTable tablerefAgreements;
        
        private refAttributesDataTable tablerefAttributes;
        
        private refAttributesValuesDataTable tablerefAttributesValues;
        
        private refBuyerCAgentsDataTable tablerefBuyerCAgents;
        
        private refBuyersDataTable tablerefBuyers;
        
        private refBuyerTypesDataTable tablerefBuyerTypes;
        
        private refBuypointPositionsDataTable tablerefBuypointPositions;
        
        private refBuyPointsDataTable tablerefBuyPoints;
        
        private refBuypointTypesDataTable tablerefBuypointTypes;
        
        private refCashRegistersDataTable tablerefCashRegisters;
        
        private refClassifierNamesDataTable tablerefClassifierNames;
        
        private refClassifiersDataTable tablerefClassifiers;
        
        private refCodeGenerationTypesDataTable tablerefCodeGenerationTypes;
        
        private refConfigMTDataTable tablerefConfigMT;
        
        private refConfigMTConnectDataTable tablerefConfigMTConnect;
        
        private refConfigMTFilesDataTable tablerefConfigMTFiles;
        
        private refConfigRpConnectDataTable tablerefConfigRpConnect;
        
        private refConfigUploadDataTable tablerefConfigUpload;
        
        private refCounteragentsExDataTable tablerefCounteragentsEx;
        
        private refCountriesDataTable tablerefCountries;
        
        private refCurrenciesDataTable tablerefCurrencies;
        
        private refDayScheduleDataTable tablerefDaySchedule;
        
        private refDCDataTable tablerefDC;
        
        private refDCBuypointsDataTable tablerefDCBuypoints;
        
        private refDCDistributionsDataTable tablerefDCDistributions;
        
        private refDelayReasonsDataTable tablerefDelayReasons;
        
        private refDeliveringDataTable tablerefDelivering;
        
        private refDexObjectsDataTable tablerefDexObjects;
        
        private refDiscountListDataTable tablerefDiscountList;
        
        private refDiscountsDataTable tablerefDiscounts;
        
        private refDistribChannelsDataTable tablerefDistribChannels;
        
        private refDistributorSchedulesDataTable tablerefDistributorSchedules;
        
        private refDistributorsExtDataTable tablerefDistributorsExt;
        
        private refDocumentStatesDataTable tablerefDocumentStates;
        
        private refEmployeesPositionsDataTable tablerefEmployeesPositions;
        
        private refEmployeesRolesDataTable tablerefEmployeesRoles;
        
        private refFiltersDataTable tablerefFilters;
        
        private refFilterZonesExtDataTable tablerefFilterZonesExt;
        
        private refFinCalendarDaysDataTable tablerefFinCalendarDays;
        
        private refFinCalendarMonthsDataTable tablerefFinCalendarMonths;
        
        private refFinCalendarYearsDataTable tablerefFinCalendarYears;
        
        private refGoodsDataTable tablerefGoods;
        
        private refGoodsCompetitorsDataTable tablerefGoodsCompetitors;
        
        private refGoodsGroupsDataTable tablerefGoodsGroups;
        
        private refGoodsMixDataTable tablerefGoodsMix;
        
        private refGoodsNewHtmlDataTable tablerefGoodsNewHtml;
        
        private refGoodsNewImageDataTable tablerefGoodsNewImage;
        
        private refGoodsUnitsDataTable tablerefGoodsUnits;
        
        private refGPSMapsDataTable tablerefGPSMaps;
        
        private refMessageAgentsDataTable tablerefMessageAgents;
        
        private refMessageBuyPointsDataTable tablerefMessageBuyPoints;
        
        private refMessageDaysDataTable tablerefMessageDays;
        
        private refMessagesDataTable tablerefMessages;
        
        private refMTConfigsRoutesDataTable tablerefMTConfigsRoutes;
        
        private refObjectsDataTable tablerefObjects;
        
        private refObjectTypesRightsDataTable tablerefObjectTypesRights;
        
        private refOutercodesDataTable tablerefOutercodes;
        
        private refOwnJuridicalPersonsDataTable tablerefOwnJuridicalPersons;
        
        private refPayTypesDataTable tablerefPayTypes;
        
        private refPhotoObjectsDataTable tablerefPhotoObjects;
        
        private refPhysicalPersonsDataTable tablerefPhysicalPersons;
        
        private refPlanBuyPointsDataExtDataTable tablerefPlanBuyPointsDataExt;
        
        private refPlanGoodsDataExtDataTable tablerefPlanGoodsDataExt;
        
        private refPlanRoutesDataTable tablerefPlanRoutes;
        
        private refPlansDataTable tablerefPlans;
        
        private refPlanZonesExtDataTable tablerefPlanZonesExt;
        
        private refPositionsDataTable tablerefPositions;
        
        private refPositionsDistributorsDataTable tablerefPositionsDistributors;
        
        private refPriceListDataTable tablerefPriceList;
        
        private refPriceTypesDataTable tablerefPriceTypes;
        
        private refPriceTypesBasesDataTable tablerefPriceTypesBases;
        
        private refPriceTypesClientsDataTable tablerefPriceTypesClients;
        
        private refPropertiesHistoryDataTable tablerefPropertiesHistory;
        
        private refQstAnswersDataTable tablerefQstAnswers;
        
        private refQstTemplatesDataTable tablerefQstTemplates;
        
        private refQstTemplatesBuypointsDataTable tablerefQstTemplatesBuypoints;
        
        private refQstTemplatesRoutesDataTable tablerefQstTemplatesRoutes;
        
        private refQstTemplatesRowsDataTable tablerefQstTemplatesRows;
        
        private refQstTemplatesRowsDefValuesDataTable tablerefQstTemplatesRowsDefValues;
        
        private refQstTemplatesTopicsDataTable tablerefQstTemplatesTopics;
        
        private refQstTopicsDataTable tablerefQstTopics;
        
        private refQuestionsAnswersDataTable tablerefQuestionsAnswers;
        
        private refRecvisitRightsDataTable tablerefRecvisitRights;
        
        private refRoleRightsDataTable tablerefRoleRights;
        
        private refRolesDataTable tablerefRoles;
        
        private refRouteGoodsDataTable tablerefRouteGoods;
        
        private refRoutesDataTable tablerefRoutes;
        
        private refRouteTerritoryDataTable tablerefRouteTerritory;
        
        private refRouteVisitsDataTable tablerefRouteVisits;
        
        private refScheduleObjectDaysDataTable tablerefScheduleObjectDays;
        
        private refScheduleObjectRoutesDataTable tablerefScheduleObjectRoutes;
        
        private refScheduleObjectsDataTable tablerefScheduleObjects;
        
        private refScheduleObjectZonesDataTable tablerefScheduleObjectZones;
        
        private refSegmentBuyPointsDataTable tablerefSegmentBuyPoints;
        
        private refSegmentsDataTable tablerefSegments;
        
        private refSplitFieldsDataTable tablerefSplitFields;
        
        private refStoresDataTable tablerefStores;
        
        private refTaskOutcomesDataTable tablerefTaskOutcomes;
        
        private refTaskTypesDataTable tablerefTaskTypes;
        
        private refTypesOfPlanningDataTable tablerefTypesOfPlanning;
        
        private refTypesOfPlanningParamDataTable tablerefTypesOfPlanningParam;
        
        private refUnitsDataTable tablerefUnits;
        
        private refUploadNewItemsDataTable tablerefUploadNewItems;
        
        private refVATRatesDataTable tablerefVATRates;
        
        private refWeekScheduleDataTable tablerefWeekSchedule;
        
        private refZonesDataTable tablerefZones;
        
        private refZonesBuypointsDataTable tablerefZonesBuypoints;
        
        private refZonesGoodsDataTable tablerefZonesGoods;
        
        private rgBuyersDataTable tablergBuyers;
        
        private rgCashRegistersDataTable tablergCashRegisters;
        
        private rgLastPrintDocNumDataTable tablergLastPrintDocNum;
        
        private rgRestsDataTable tablergRests;
        
        private obmetroDocsCheckInfoDataTable tablerplDocsCheckInfo;
        
        private obmetroExchangeStatusDataTable tablerplExchangeStatus;
        
        private rpTempTablesDataTable tablerpTempTables;
        
        private SettingsDataTable tableSettings;
        
        private sysverDataTable tablesysver;
        
        private TableRulesDataTable tableTableRules;
        
        private UpdatesDataTable tableUpdates;
        
        private UpdatesVersionsDataTable tableUpdatesVersions;
        
        private XPObjectTypeDataTable tableXPObjectType;
        
        private XPUISettingsDataTable tableXPUISettings;
        
        private refDistributorsDataTable tablerefDistributors;
        
        private refFirmsDataTable tablerefFirms;
        
        private xp_ProcedureParamsDataTable tablexp_ProcedureParams;
        
        private refCATreatiesDataTable tablerefCATreaties;
        
        private refBuypointAgreementsDataTable tablerefBuypointAgreements;
        
        private global::System.Data.SchemaSerializationMode _schemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;

        public override global::System.Data.SchemaSerializationMode SchemaSerializationMode {
            get {
                return this._schemaSerializationMode;
            }
            set {
                this._schemaSerializationMode = value;
            }
        }

        public new global::System.Data.DataTableCollection Tables {
            get {
                return base.Tables;
            }
        }
        
        public new global::System.Data.DataRelationCollection Relations {
            get {
                return base.Relations;
            }
        }

        /// <summary>
        ///Initializes a new instance of Mt3 class.
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        public Mt3() {
            this.BeginInit();
            this.InitClass();
            System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler1 = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
            base.Tables.CollectionChanged += schemaChangedHandler1;
            base.Relations.CollectionChanged += schemaChangedHandler1;
            this.EndInit();
        }
    }
}
