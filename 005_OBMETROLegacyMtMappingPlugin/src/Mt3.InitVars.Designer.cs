namespace OBMETRO.LegacyMtMappingPlugin {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class Mt3 : global::System.Data.DataSet {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        internal void InitVars(bool initTable) {
            this.tablealPositionVision = ((alPositionVisionDataTable)(base.Tables["alPositionVision"]));
            if ((initTable == true)) {
                if ((this.tablealPositionVision != null)) {
                    this.tablealPositionVision.InitVars();
                }
            }
            this.tableAsynchStornoQueueCount = ((AsynchStornoQueueCountDataTable)(base.Tables["AsynchStornoQueueCount"]));
            if ((initTable == true)) {
                if ((this.tableAsynchStornoQueueCount != null)) {
                    this.tableAsynchStornoQueueCount.InitVars();
                }
            }
            this.tablechGetId = ((chGetIdDataTable)(base.Tables["chGetId"]));
            if ((initTable == true)) {
                if ((this.tablechGetId != null)) {
                    this.tablechGetId.InitVars();
                }
            }
            this.tableConsts = ((ConstsDataTable)(base.Tables["Consts"]));
            if ((initTable == true)) {
                if ((this.tableConsts != null)) {
                    this.tableConsts.InitVars();
                }
            }
            this.tabledhAdvertEquipment = ((dhAdvertEquipmentDataTable)(base.Tables["dhAdvertEquipment"]));
            if ((initTable == true)) {
                if ((this.tabledhAdvertEquipment != null)) {
                    this.tabledhAdvertEquipment.InitVars();
                }
            }
            this.tabledhBankReceipt = ((dhBankReceiptDataTable)(base.Tables["dhBankReceipt"]));
            if ((initTable == true)) {
                if ((this.tabledhBankReceipt != null)) {
                    this.tabledhBankReceipt.InitVars();
                }
            }
            this.tabledhExpenseCashOrder = ((dhExpenseCashOrderDataTable)(base.Tables["dhExpenseCashOrder"]));
            if ((initTable == true)) {
                if ((this.tabledhExpenseCashOrder != null)) {
                    this.tabledhExpenseCashOrder.InitVars();
                }
            }
            this.tabledhGoodsReceipt = ((dhGoodsReceiptDataTable)(base.Tables["dhGoodsReceipt"]));
            if ((initTable == true)) {
                if ((this.tabledhGoodsReceipt != null)) {
                    this.tabledhGoodsReceipt.InitVars();
                }
            }
            this.tabledhGoodsRequest = ((dhGoodsRequestDataTable)(base.Tables["dhGoodsRequest"]));
            if ((initTable == true)) {
                if ((this.tabledhGoodsRequest != null)) {
                    this.tabledhGoodsRequest.InitVars();
                }
            }
            this.tabledhGoodsReturn = ((dhGoodsReturnDataTable)(base.Tables["dhGoodsReturn"]));
            if ((initTable == true)) {
                if ((this.tabledhGoodsReturn != null)) {
                    this.tabledhGoodsReturn.InitVars();
                }
            }
            this.tabledhMerchandise = ((dhMerchandiseDataTable)(base.Tables["dhMerchandise"]));
            if ((initTable == true)) {
                if ((this.tabledhMerchandise != null)) {
                    this.tabledhMerchandise.InitVars();
                }
            }
            this.tabledhMoneyRequest = ((dhMoneyRequestDataTable)(base.Tables["dhMoneyRequest"]));
            if ((initTable == true)) {
                if ((this.tabledhMoneyRequest != null)) {
                    this.tabledhMoneyRequest.InitVars();
                }
            }
            this.tabledhMovement = ((dhMovementDataTable)(base.Tables["dhMovement"]));
            if ((initTable == true)) {
                if ((this.tabledhMovement != null)) {
                    this.tabledhMovement.InitVars();
                }
            }
            this.tabledhPackageRests = ((dhPackageRestsDataTable)(base.Tables["dhPackageRests"]));
            if ((initTable == true)) {
                if ((this.tabledhPackageRests != null)) {
                    this.tabledhPackageRests.InitVars();
                }
            }
            this.tabledhPackageSales = ((dhPackageSalesDataTable)(base.Tables["dhPackageSales"]));
            if ((initTable == true)) {
                if ((this.tabledhPackageSales != null)) {
                    this.tabledhPackageSales.InitVars();
                }
            }
            this.tabledhPhotoReport = ((dhPhotoReportDataTable)(base.Tables["dhPhotoReport"]));
            if ((initTable == true)) {
                if ((this.tabledhPhotoReport != null)) {
                    this.tabledhPhotoReport.InitVars();
                }
            }
            this.tabledhPreOrder = ((dhPreOrderDataTable)(base.Tables["dhPreOrder"]));
            if ((initTable == true)) {
                if ((this.tabledhPreOrder != null)) {
                    this.tabledhPreOrder.InitVars();
                }
            }
            this.tabledhReceiptCashOrder = ((dhReceiptCashOrderDataTable)(base.Tables["dhReceiptCashOrder"]));
            if ((initTable == true)) {
                if ((this.tabledhReceiptCashOrder != null)) {
                    this.tabledhReceiptCashOrder.InitVars();
                }
            }
            this.tabledhRECO = ((dhRECODataTable)(base.Tables["dhRECO"]));
            if ((initTable == true)) {
                if ((this.tabledhRECO != null)) {
                    this.tabledhRECO.InitVars();
                }
            }
            this.tabledhSales = ((dhSalesDataTable)(base.Tables["dhSales"]));
            if ((initTable == true)) {
                if ((this.tabledhSales != null)) {
                    this.tabledhSales.InitVars();
                }
            }
            this.tabledhSurvey = ((dhSurveyDataTable)(base.Tables["dhSurvey"]));
            if ((initTable == true)) {
                if ((this.tabledhSurvey != null)) {
                    this.tabledhSurvey.InitVars();
                }
            }
            this.tabledhWorkingDayOfAgent = ((dhWorkingDayOfAgentDataTable)(base.Tables["dhWorkingDayOfAgent"]));
            if ((initTable == true)) {
                if ((this.tabledhWorkingDayOfAgent != null)) {
                    this.tabledhWorkingDayOfAgent.InitVars();
                }
            }
            this.tableDocJournal = ((DocJournalDataTable)(base.Tables["DocJournal"]));
            if ((initTable == true)) {
                if ((this.tableDocJournal != null)) {
                    this.tableDocJournal.InitVars();
                }
            }
            this.tabledrAdvertEquipment = ((drAdvertEquipmentDataTable)(base.Tables["drAdvertEquipment"]));
            if ((initTable == true)) {
                if ((this.tabledrAdvertEquipment != null)) {
                    this.tabledrAdvertEquipment.InitVars();
                }
            }
            this.tabledrGoodsReceipt = ((drGoodsReceiptDataTable)(base.Tables["drGoodsReceipt"]));
            if ((initTable == true)) {
                if ((this.tabledrGoodsReceipt != null)) {
                    this.tabledrGoodsReceipt.InitVars();
                }
            }
            this.tabledrGoodsRequest = ((drGoodsRequestDataTable)(base.Tables["drGoodsRequest"]));
            if ((initTable == true)) {
                if ((this.tabledrGoodsRequest != null)) {
                    this.tabledrGoodsRequest.InitVars();
                }
            }
            this.tabledrGoodsReturn = ((drGoodsReturnDataTable)(base.Tables["drGoodsReturn"]));
            if ((initTable == true)) {
                if ((this.tabledrGoodsReturn != null)) {
                    this.tabledrGoodsReturn.InitVars();
                }
            }
            this.tabledrMerchandise = ((drMerchandiseDataTable)(base.Tables["drMerchandise"]));
            if ((initTable == true)) {
                if ((this.tabledrMerchandise != null)) {
                    this.tabledrMerchandise.InitVars();
                }
            }
            this.tabledrMovement = ((drMovementDataTable)(base.Tables["drMovement"]));
            if ((initTable == true)) {
                if ((this.tabledrMovement != null)) {
                    this.tabledrMovement.InitVars();
                }
            }
            this.tabledrPackageRests = ((drPackageRestsDataTable)(base.Tables["drPackageRests"]));
            if ((initTable == true)) {
                if ((this.tabledrPackageRests != null)) {
                    this.tabledrPackageRests.InitVars();
                }
            }
            this.tabledrPackageSales = ((drPackageSalesDataTable)(base.Tables["drPackageSales"]));
            if ((initTable == true)) {
                if ((this.tabledrPackageSales != null)) {
                    this.tabledrPackageSales.InitVars();
                }
            }
            this.tabledrPhotoReport = ((drPhotoReportDataTable)(base.Tables["drPhotoReport"]));
            if ((initTable == true)) {
                if ((this.tabledrPhotoReport != null)) {
                    this.tabledrPhotoReport.InitVars();
                }
            }
            this.tabledrPreOrder = ((drPreOrderDataTable)(base.Tables["drPreOrder"]));
            if ((initTable == true)) {
                if ((this.tabledrPreOrder != null)) {
                    this.tabledrPreOrder.InitVars();
                }
            }
            this.tabledrReceiptCashOrder = ((drReceiptCashOrderDataTable)(base.Tables["drReceiptCashOrder"]));
            if ((initTable == true)) {
                if ((this.tabledrReceiptCashOrder != null)) {
                    this.tabledrReceiptCashOrder.InitVars();
                }
            }
            this.tabledrSales = ((drSalesDataTable)(base.Tables["drSales"]));
            if ((initTable == true)) {
                if ((this.tabledrSales != null)) {
                    this.tabledrSales.InitVars();
                }
            }
            this.tabledrSurvey = ((drSurveyDataTable)(base.Tables["drSurvey"]));
            if ((initTable == true)) {
                if ((this.tabledrSurvey != null)) {
                    this.tabledrSurvey.InitVars();
                }
            }
            this.tabledrSurveyValues = ((drSurveyValuesDataTable)(base.Tables["drSurveyValues"]));
            if ((initTable == true)) {
                if ((this.tabledrSurveyValues != null)) {
                    this.tabledrSurveyValues.InitVars();
                }
            }
            this.tabledrWorkingDayOfAgent = ((drWorkingDayOfAgentDataTable)(base.Tables["drWorkingDayOfAgent"]));
            if ((initTable == true)) {
                if ((this.tabledrWorkingDayOfAgent != null)) {
                    this.tabledrWorkingDayOfAgent.InitVars();
                }
            }
            this.tableenAACEvents = ((enAACEventsDataTable)(base.Tables["enAACEvents"]));
            if ((initTable == true)) {
                if ((this.tableenAACEvents != null)) {
                    this.tableenAACEvents.InitVars();
                }
            }
            this.tableenAddAttrsTypes = ((enAddAttrsTypesDataTable)(base.Tables["enAddAttrsTypes"]));
            if ((initTable == true)) {
                if ((this.tableenAddAttrsTypes != null)) {
                    this.tableenAddAttrsTypes.InitVars();
                }
            }
            this.tableenBuyersHistory = ((enBuyersHistoryDataTable)(base.Tables["enBuyersHistory"]));
            if ((initTable == true)) {
                if ((this.tableenBuyersHistory != null)) {
                    this.tableenBuyersHistory.InitVars();
                }
            }
            this.tableenCntrAgentTypes = ((enCntrAgentTypesDataTable)(base.Tables["enCntrAgentTypes"]));
            if ((initTable == true)) {
                if ((this.tableenCntrAgentTypes != null)) {
                    this.tableenCntrAgentTypes.InitVars();
                }
            }
            this.tableenComputeType = ((enComputeTypeDataTable)(base.Tables["enComputeType"]));
            if ((initTable == true)) {
                if ((this.tableenComputeType != null)) {
                    this.tableenComputeType.InitVars();
                }
            }
            this.tableenDiscountType = ((enDiscountTypeDataTable)(base.Tables["enDiscountType"]));
            if ((initTable == true)) {
                if ((this.tableenDiscountType != null)) {
                    this.tableenDiscountType.InitVars();
                }
            }
            this.tableenDocStatus = ((enDocStatusDataTable)(base.Tables["enDocStatus"]));
            if ((initTable == true)) {
                if ((this.tableenDocStatus != null)) {
                    this.tableenDocStatus.InitVars();
                }
            }
            this.tableenERights = ((enERightsDataTable)(base.Tables["enERights"]));
            if ((initTable == true)) {
                if ((this.tableenERights != null)) {
                    this.tableenERights.InitVars();
                }
            }
            this.tableenExchangeCommands = ((enExchangeCommandsDataTable)(base.Tables["enExchangeCommands"]));
            if ((initTable == true)) {
                if ((this.tableenExchangeCommands != null)) {
                    this.tableenExchangeCommands.InitVars();
                }
            }
            this.tableenFacing = ((enFacingDataTable)(base.Tables["enFacing"]));
            if ((initTable == true)) {
                if ((this.tableenFacing != null)) {
                    this.tableenFacing.InitVars();
                }
            }
            this.tableenFiltersTypes = ((enFiltersTypesDataTable)(base.Tables["enFiltersTypes"]));
            if ((initTable == true)) {
                if ((this.tableenFiltersTypes != null)) {
                    this.tableenFiltersTypes.InitVars();
                }
            }
            this.tableenImportDocState = ((enImportDocStateDataTable)(base.Tables["enImportDocState"]));
            if ((initTable == true)) {
                if ((this.tableenImportDocState != null)) {
                    this.tableenImportDocState.InitVars();
                }
            }
            this.tableenMerchParticipation = ((enMerchParticipationDataTable)(base.Tables["enMerchParticipation"]));
            if ((initTable == true)) {
                if ((this.tableenMerchParticipation != null)) {
                    this.tableenMerchParticipation.InitVars();
                }
            }
            this.tableenNDSStatus = ((enNDSStatusDataTable)(base.Tables["enNDSStatus"]));
            if ((initTable == true)) {
                if ((this.tableenNDSStatus != null)) {
                    this.tableenNDSStatus.InitVars();
                }
            }
            this.tableenOperationTypes = ((enOperationTypesDataTable)(base.Tables["enOperationTypes"]));
            if ((initTable == true)) {
                if ((this.tableenOperationTypes != null)) {
                    this.tableenOperationTypes.InitVars();
                }
            }
            this.tableenPayStatus = ((enPayStatusDataTable)(base.Tables["enPayStatus"]));
            if ((initTable == true)) {
                if ((this.tableenPayStatus != null)) {
                    this.tableenPayStatus.InitVars();
                }
            }
            this.tableenPrintDocType = ((enPrintDocTypeDataTable)(base.Tables["enPrintDocType"]));
            if ((initTable == true)) {
                if ((this.tableenPrintDocType != null)) {
                    this.tableenPrintDocType.InitVars();
                }
            }
            this.tableenRestsShowType = ((enRestsShowTypeDataTable)(base.Tables["enRestsShowType"]));
            if ((initTable == true)) {
                if ((this.tableenRestsShowType != null)) {
                    this.tableenRestsShowType.InitVars();
                }
            }
            this.tableenRights = ((enRightsDataTable)(base.Tables["enRights"]));
            if ((initTable == true)) {
                if ((this.tableenRights != null)) {
                    this.tableenRights.InitVars();
                }
            }
            this.tableenStoreTypes = ((enStoreTypesDataTable)(base.Tables["enStoreTypes"]));
            if ((initTable == true)) {
                if ((this.tableenStoreTypes != null)) {
                    this.tableenStoreTypes.InitVars();
                }
            }
            this.tableenTableFields = ((enTableFieldsDataTable)(base.Tables["enTableFields"]));
            if ((initTable == true)) {
                if ((this.tableenTableFields != null)) {
                    this.tableenTableFields.InitVars();
                }
            }
            this.tableenTables = ((enTablesDataTable)(base.Tables["enTables"]));
            if ((initTable == true)) {
                if ((this.tableenTables != null)) {
                    this.tableenTables.InitVars();
                }
            }
            this.tableenTablesUp = ((enTablesUpDataTable)(base.Tables["enTablesUp"]));
            if ((initTable == true)) {
                if ((this.tableenTablesUp != null)) {
                    this.tableenTablesUp.InitVars();
                }
            }
            this.tableenTblFieldsUp = ((enTblFieldsUpDataTable)(base.Tables["enTblFieldsUp"]));
            if ((initTable == true)) {
                if ((this.tableenTblFieldsUp != null)) {
                    this.tableenTblFieldsUp.InitVars();
                }
            }
            this.tableenTimeZones = ((enTimeZonesDataTable)(base.Tables["enTimeZones"]));
            if ((initTable == true)) {
                if ((this.tableenTimeZones != null)) {
                    this.tableenTimeZones.InitVars();
                }
            }
            this.tableEnums = ((EnumsDataTable)(base.Tables["Enums"]));
            if ((initTable == true)) {
                if ((this.tableEnums != null)) {
                    this.tableEnums.InitVars();
                }
            }
            this.tableFilterParams = ((FilterParamsDataTable)(base.Tables["FilterParams"]));
            if ((initTable == true)) {
                if ((this.tableFilterParams != null)) {
                    this.tableFilterParams.InitVars();
                }
            }
            this.tablejrnAgentEvents = ((jrnAgentEventsDataTable)(base.Tables["jrnAgentEvents"]));
            if ((initTable == true)) {
                if ((this.tablejrnAgentEvents != null)) {
                    this.tablejrnAgentEvents.InitVars();
                }
            }
            this.tableJrnAgentGPS = ((JrnAgentGPSDataTable)(base.Tables["JrnAgentGPS"]));
            if ((initTable == true)) {
                if ((this.tableJrnAgentGPS != null)) {
                    this.tableJrnAgentGPS.InitVars();
                }
            }
            this.tableJrnAgentGPSDetails = ((JrnAgentGPSDetailsDataTable)(base.Tables["JrnAgentGPSDetails"]));
            if ((initTable == true)) {
                if ((this.tableJrnAgentGPSDetails != null)) {
                    this.tableJrnAgentGPSDetails.InitVars();
                }
            }
            this.tablejrnVisits = ((jrnVisitsDataTable)(base.Tables["jrnVisits"]));
            if ((initTable == true)) {
                if ((this.tablejrnVisits != null)) {
                    this.tablejrnVisits.InitVars();
                }
            }
            this.tablenmDocNumbers = ((nmDocNumbersDataTable)(base.Tables["nmDocNumbers"]));
            if ((initTable == true)) {
                if ((this.tablenmDocNumbers != null)) {
                    this.tablenmDocNumbers.InitVars();
                }
            }
            this.tablenmDocNumerators = ((nmDocNumeratorsDataTable)(base.Tables["nmDocNumerators"]));
            if ((initTable == true)) {
                if ((this.tablenmDocNumerators != null)) {
                    this.tablenmDocNumerators.InitVars();
                }
            }
            this.tablerefAAC = ((refAACDataTable)(base.Tables["refAAC"]));
            if ((initTable == true)) {
                if ((this.tablerefAAC != null)) {
                    this.tablerefAAC.InitVars();
                }
            }
            this.tablerefAACDocs = ((refAACDocsDataTable)(base.Tables["refAACDocs"]));
            if ((initTable == true)) {
                if ((this.tablerefAACDocs != null)) {
                    this.tablerefAACDocs.InitVars();
                }
            }
            this.tablerefAACRoutes = ((refAACRoutesDataTable)(base.Tables["refAACRoutes"]));
            if ((initTable == true)) {
                if ((this.tablerefAACRoutes != null)) {
                    this.tablerefAACRoutes.InitVars();
                }
            }
            this.tablerefAACZones = ((refAACZonesDataTable)(base.Tables["refAACZones"]));
            if ((initTable == true)) {
                if ((this.tablerefAACZones != null)) {
                    this.tablerefAACZones.InitVars();
                }
            }
            this.tablerefAddressAltNames = ((refAddressAltNamesDataTable)(base.Tables["refAddressAltNames"]));
            if ((initTable == true)) {
                if ((this.tablerefAddressAltNames != null)) {
                    this.tablerefAddressAltNames.InitVars();
                }
            }
            this.tablerefAddressClassifier = ((refAddressClassifierDataTable)(base.Tables["refAddressClassifier"]));
            if ((initTable == true)) {
                if ((this.tablerefAddressClassifier != null)) {
                    this.tablerefAddressClassifier.InitVars();
                }
            }
            this.tablerefAddressLevels = ((refAddressLevelsDataTable)(base.Tables["refAddressLevels"]));
            if ((initTable == true)) {
                if ((this.tablerefAddressLevels != null)) {
                    this.tablerefAddressLevels.InitVars();
                }
            }
            this.tablerefAddressTypes = ((refAddressTypesDataTable)(base.Tables["refAddressTypes"]));
            if ((initTable == true)) {
                if ((this.tablerefAddressTypes != null)) {
                    this.tablerefAddressTypes.InitVars();
                }
            }
            this.tablerefAgentTasks = ((refAgentTasksDataTable)(base.Tables["refAgentTasks"]));
            if ((initTable == true)) {
                if ((this.tablerefAgentTasks != null)) {
                    this.tablerefAgentTasks.InitVars();
                }
            }
            this.tablerefAgreements = ((refAgreementsDataTable)(base.Tables["refAgreements"]));
            if ((initTable == true)) {
                if ((this.tablerefAgreements != null)) {
                    this.tablerefAgreements.InitVars();
                }
            }
            this.tablerefAttributes = ((refAttributesDataTable)(base.Tables["refAttributes"]));
            if ((initTable == true)) {
                if ((this.tablerefAttributes != null)) {
                    this.tablerefAttributes.InitVars();
                }
            }
            this.tablerefAttributesValues = ((refAttributesValuesDataTable)(base.Tables["refAttributesValues"]));
            if ((initTable == true)) {
                if ((this.tablerefAttributesValues != null)) {
                    this.tablerefAttributesValues.InitVars();
                }
            }
            this.tablerefBuyerCAgents = ((refBuyerCAgentsDataTable)(base.Tables["refBuyerCAgents"]));
            if ((initTable == true)) {
                if ((this.tablerefBuyerCAgents != null)) {
                    this.tablerefBuyerCAgents.InitVars();
                }
            }
            this.tablerefBuyers = ((refBuyersDataTable)(base.Tables["refBuyers"]));
            if ((initTable == true)) {
                if ((this.tablerefBuyers != null)) {
                    this.tablerefBuyers.InitVars();
                }
            }
            this.tablerefBuyerTypes = ((refBuyerTypesDataTable)(base.Tables["refBuyerTypes"]));
            if ((initTable == true)) {
                if ((this.tablerefBuyerTypes != null)) {
                    this.tablerefBuyerTypes.InitVars();
                }
            }
            this.tablerefBuypointPositions = ((refBuypointPositionsDataTable)(base.Tables["refBuypointPositions"]));
            if ((initTable == true)) {
                if ((this.tablerefBuypointPositions != null)) {
                    this.tablerefBuypointPositions.InitVars();
                }
            }
            this.tablerefBuyPoints = ((refBuyPointsDataTable)(base.Tables["refBuyPoints"]));
            if ((initTable == true)) {
                if ((this.tablerefBuyPoints != null)) {
                    this.tablerefBuyPoints.InitVars();
                }
            }
            this.tablerefBuypointTypes = ((refBuypointTypesDataTable)(base.Tables["refBuypointTypes"]));
            if ((initTable == true)) {
                if ((this.tablerefBuypointTypes != null)) {
                    this.tablerefBuypointTypes.InitVars();
                }
            }
            this.tablerefCashRegisters = ((refCashRegistersDataTable)(base.Tables["refCashRegisters"]));
            if ((initTable == true)) {
                if ((this.tablerefCashRegisters != null)) {
                    this.tablerefCashRegisters.InitVars();
                }
            }
            this.tablerefClassifierNames = ((refClassifierNamesDataTable)(base.Tables["refClassifierNames"]));
            if ((initTable == true)) {
                if ((this.tablerefClassifierNames != null)) {
                    this.tablerefClassifierNames.InitVars();
                }
            }
            this.tablerefClassifiers = ((refClassifiersDataTable)(base.Tables["refClassifiers"]));
            if ((initTable == true)) {
                if ((this.tablerefClassifiers != null)) {
                    this.tablerefClassifiers.InitVars();
                }
            }
            this.tablerefCodeGenerationTypes = ((refCodeGenerationTypesDataTable)(base.Tables["refCodeGenerationTypes"]));
            if ((initTable == true)) {
                if ((this.tablerefCodeGenerationTypes != null)) {
                    this.tablerefCodeGenerationTypes.InitVars();
                }
            }
            this.tablerefConfigMT = ((refConfigMTDataTable)(base.Tables["refConfigMT"]));
            if ((initTable == true)) {
                if ((this.tablerefConfigMT != null)) {
                    this.tablerefConfigMT.InitVars();
                }
            }
            this.tablerefConfigMTConnect = ((refConfigMTConnectDataTable)(base.Tables["refConfigMTConnect"]));
            if ((initTable == true)) {
                if ((this.tablerefConfigMTConnect != null)) {
                    this.tablerefConfigMTConnect.InitVars();
                }
            }
            this.tablerefConfigMTFiles = ((refConfigMTFilesDataTable)(base.Tables["refConfigMTFiles"]));
            if ((initTable == true)) {
                if ((this.tablerefConfigMTFiles != null)) {
                    this.tablerefConfigMTFiles.InitVars();
                }
            }
            this.tablerefConfigRpConnect = ((refConfigRpConnectDataTable)(base.Tables["refConfigRpConnect"]));
            if ((initTable == true)) {
                if ((this.tablerefConfigRpConnect != null)) {
                    this.tablerefConfigRpConnect.InitVars();
                }
            }
            this.tablerefConfigUpload = ((refConfigUploadDataTable)(base.Tables["refConfigUpload"]));
            if ((initTable == true)) {
                if ((this.tablerefConfigUpload != null)) {
                    this.tablerefConfigUpload.InitVars();
                }
            }
            this.tablerefCounteragentsEx = ((refCounteragentsExDataTable)(base.Tables["refCounteragentsEx"]));
            if ((initTable == true)) {
                if ((this.tablerefCounteragentsEx != null)) {
                    this.tablerefCounteragentsEx.InitVars();
                }
            }
            this.tablerefCountries = ((refCountriesDataTable)(base.Tables["refCountries"]));
            if ((initTable == true)) {
                if ((this.tablerefCountries != null)) {
                    this.tablerefCountries.InitVars();
                }
            }
            this.tablerefCurrencies = ((refCurrenciesDataTable)(base.Tables["refCurrencies"]));
            if ((initTable == true)) {
                if ((this.tablerefCurrencies != null)) {
                    this.tablerefCurrencies.InitVars();
                }
            }
            this.tablerefDaySchedule = ((refDayScheduleDataTable)(base.Tables["refDaySchedule"]));
            if ((initTable == true)) {
                if ((this.tablerefDaySchedule != null)) {
                    this.tablerefDaySchedule.InitVars();
                }
            }
            this.tablerefDC = ((refDCDataTable)(base.Tables["refDC"]));
            if ((initTable == true)) {
                if ((this.tablerefDC != null)) {
                    this.tablerefDC.InitVars();
                }
            }
            this.tablerefDCBuypoints = ((refDCBuypointsDataTable)(base.Tables["refDCBuypoints"]));
            if ((initTable == true)) {
                if ((this.tablerefDCBuypoints != null)) {
                    this.tablerefDCBuypoints.InitVars();
                }
            }
            this.tablerefDCDistributions = ((refDCDistributionsDataTable)(base.Tables["refDCDistributions"]));
            if ((initTable == true)) {
                if ((this.tablerefDCDistributions != null)) {
                    this.tablerefDCDistributions.InitVars();
                }
            }
            this.tablerefDelayReasons = ((refDelayReasonsDataTable)(base.Tables["refDelayReasons"]));
            if ((initTable == true)) {
                if ((this.tablerefDelayReasons != null)) {
                    this.tablerefDelayReasons.InitVars();
                }
            }
            this.tablerefDelivering = ((refDeliveringDataTable)(base.Tables["refDelivering"]));
            if ((initTable == true)) {
                if ((this.tablerefDelivering != null)) {
                    this.tablerefDelivering.InitVars();
                }
            }
            this.tablerefDexObjects = ((refDexObjectsDataTable)(base.Tables["refDexObjects"]));
            if ((initTable == true)) {
                if ((this.tablerefDexObjects != null)) {
                    this.tablerefDexObjects.InitVars();
                }
            }
            this.tablerefDiscountList = ((refDiscountListDataTable)(base.Tables["refDiscountList"]));
            if ((initTable == true)) {
                if ((this.tablerefDiscountList != null)) {
                    this.tablerefDiscountList.InitVars();
                }
            }
            this.tablerefDiscounts = ((refDiscountsDataTable)(base.Tables["refDiscounts"]));
            if ((initTable == true)) {
                if ((this.tablerefDiscounts != null)) {
                    this.tablerefDiscounts.InitVars();
                }
            }
            this.tablerefDistribChannels = ((refDistribChannelsDataTable)(base.Tables["refDistribChannels"]));
            if ((initTable == true)) {
                if ((this.tablerefDistribChannels != null)) {
                    this.tablerefDistribChannels.InitVars();
                }
            }
            this.tablerefDistributorSchedules = ((refDistributorSchedulesDataTable)(base.Tables["refDistributorSchedules"]));
            if ((initTable == true)) {
                if ((this.tablerefDistributorSchedules != null)) {
                    this.tablerefDistributorSchedules.InitVars();
                }
            }
            this.tablerefDistributorsExt = ((refDistributorsExtDataTable)(base.Tables["refDistributorsExt"]));
            if ((initTable == true)) {
                if ((this.tablerefDistributorsExt != null)) {
                    this.tablerefDistributorsExt.InitVars();
                }
            }
            this.tablerefDocumentStates = ((refDocumentStatesDataTable)(base.Tables["refDocumentStates"]));
            if ((initTable == true)) {
                if ((this.tablerefDocumentStates != null)) {
                    this.tablerefDocumentStates.InitVars();
                }
            }
            this.tablerefEmployeesPositions = ((refEmployeesPositionsDataTable)(base.Tables["refEmployeesPositions"]));
            if ((initTable == true)) {
                if ((this.tablerefEmployeesPositions != null)) {
                    this.tablerefEmployeesPositions.InitVars();
                }
            }
            this.tablerefEmployeesRoles = ((refEmployeesRolesDataTable)(base.Tables["refEmployeesRoles"]));
            if ((initTable == true)) {
                if ((this.tablerefEmployeesRoles != null)) {
                    this.tablerefEmployeesRoles.InitVars();
                }
            }
            this.tablerefFilters = ((refFiltersDataTable)(base.Tables["refFilters"]));
            if ((initTable == true)) {
                if ((this.tablerefFilters != null)) {
                    this.tablerefFilters.InitVars();
                }
            }
            this.tablerefFilterZonesExt = ((refFilterZonesExtDataTable)(base.Tables["refFilterZonesExt"]));
            if ((initTable == true)) {
                if ((this.tablerefFilterZonesExt != null)) {
                    this.tablerefFilterZonesExt.InitVars();
                }
            }
            this.tablerefFinCalendarDays = ((refFinCalendarDaysDataTable)(base.Tables["refFinCalendarDays"]));
            if ((initTable == true)) {
                if ((this.tablerefFinCalendarDays != null)) {
                    this.tablerefFinCalendarDays.InitVars();
                }
            }
            this.tablerefFinCalendarMonths = ((refFinCalendarMonthsDataTable)(base.Tables["refFinCalendarMonths"]));
            if ((initTable == true)) {
                if ((this.tablerefFinCalendarMonths != null)) {
                    this.tablerefFinCalendarMonths.InitVars();
                }
            }
            this.tablerefFinCalendarYears = ((refFinCalendarYearsDataTable)(base.Tables["refFinCalendarYears"]));
            if ((initTable == true)) {
                if ((this.tablerefFinCalendarYears != null)) {
                    this.tablerefFinCalendarYears.InitVars();
                }
            }
            this.tablerefGoods = ((refGoodsDataTable)(base.Tables["refGoods"]));
            if ((initTable == true)) {
                if ((this.tablerefGoods != null)) {
                    this.tablerefGoods.InitVars();
                }
            }
            this.tablerefGoodsCompetitors = ((refGoodsCompetitorsDataTable)(base.Tables["refGoodsCompetitors"]));
            if ((initTable == true)) {
                if ((this.tablerefGoodsCompetitors != null)) {
                    this.tablerefGoodsCompetitors.InitVars();
                }
            }
            this.tablerefGoodsGroups = ((refGoodsGroupsDataTable)(base.Tables["refGoodsGroups"]));
            if ((initTable == true)) {
                if ((this.tablerefGoodsGroups != null)) {
                    this.tablerefGoodsGroups.InitVars();
                }
            }
            this.tablerefGoodsMix = ((refGoodsMixDataTable)(base.Tables["refGoodsMix"]));
            if ((initTable == true)) {
                if ((this.tablerefGoodsMix != null)) {
                    this.tablerefGoodsMix.InitVars();
                }
            }
            this.tablerefGoodsNewHtml = ((refGoodsNewHtmlDataTable)(base.Tables["refGoodsNewHtml"]));
            if ((initTable == true)) {
                if ((this.tablerefGoodsNewHtml != null)) {
                    this.tablerefGoodsNewHtml.InitVars();
                }
            }
            this.tablerefGoodsNewImage = ((refGoodsNewImageDataTable)(base.Tables["refGoodsNewImage"]));
            if ((initTable == true)) {
                if ((this.tablerefGoodsNewImage != null)) {
                    this.tablerefGoodsNewImage.InitVars();
                }
            }
            this.tablerefGoodsUnits = ((refGoodsUnitsDataTable)(base.Tables["refGoodsUnits"]));
            if ((initTable == true)) {
                if ((this.tablerefGoodsUnits != null)) {
                    this.tablerefGoodsUnits.InitVars();
                }
            }
            this.tablerefGPSMaps = ((refGPSMapsDataTable)(base.Tables["refGPSMaps"]));
            if ((initTable == true)) {
                if ((this.tablerefGPSMaps != null)) {
                    this.tablerefGPSMaps.InitVars();
                }
            }
            this.tablerefMessageAgents = ((refMessageAgentsDataTable)(base.Tables["refMessageAgents"]));
            if ((initTable == true)) {
                if ((this.tablerefMessageAgents != null)) {
                    this.tablerefMessageAgents.InitVars();
                }
            }
            this.tablerefMessageBuyPoints = ((refMessageBuyPointsDataTable)(base.Tables["refMessageBuyPoints"]));
            if ((initTable == true)) {
                if ((this.tablerefMessageBuyPoints != null)) {
                    this.tablerefMessageBuyPoints.InitVars();
                }
            }
            this.tablerefMessageDays = ((refMessageDaysDataTable)(base.Tables["refMessageDays"]));
            if ((initTable == true)) {
                if ((this.tablerefMessageDays != null)) {
                    this.tablerefMessageDays.InitVars();
                }
            }
            this.tablerefMessages = ((refMessagesDataTable)(base.Tables["refMessages"]));
            if ((initTable == true)) {
                if ((this.tablerefMessages != null)) {
                    this.tablerefMessages.InitVars();
                }
            }
            this.tablerefMTConfigsRoutes = ((refMTConfigsRoutesDataTable)(base.Tables["refMTConfigsRoutes"]));
            if ((initTable == true)) {
                if ((this.tablerefMTConfigsRoutes != null)) {
                    this.tablerefMTConfigsRoutes.InitVars();
                }
            }
            this.tablerefObjects = ((refObjectsDataTable)(base.Tables["refObjects"]));
            if ((initTable == true)) {
                if ((this.tablerefObjects != null)) {
                    this.tablerefObjects.InitVars();
                }
            }
            this.tablerefObjectTypesRights = ((refObjectTypesRightsDataTable)(base.Tables["refObjectTypesRights"]));
            if ((initTable == true)) {
                if ((this.tablerefObjectTypesRights != null)) {
                    this.tablerefObjectTypesRights.InitVars();
                }
            }
            this.tablerefOutercodes = ((refOutercodesDataTable)(base.Tables["refOutercodes"]));
            if ((initTable == true)) {
                if ((this.tablerefOutercodes != null)) {
                    this.tablerefOutercodes.InitVars();
                }
            }
            this.tablerefOwnJuridicalPersons = ((refOwnJuridicalPersonsDataTable)(base.Tables["refOwnJuridicalPersons"]));
            if ((initTable == true)) {
                if ((this.tablerefOwnJuridicalPersons != null)) {
                    this.tablerefOwnJuridicalPersons.InitVars();
                }
            }
            this.tablerefPayTypes = ((refPayTypesDataTable)(base.Tables["refPayTypes"]));
            if ((initTable == true)) {
                if ((this.tablerefPayTypes != null)) {
                    this.tablerefPayTypes.InitVars();
                }
            }
            this.tablerefPhotoObjects = ((refPhotoObjectsDataTable)(base.Tables["refPhotoObjects"]));
            if ((initTable == true)) {
                if ((this.tablerefPhotoObjects != null)) {
                    this.tablerefPhotoObjects.InitVars();
                }
            }
            this.tablerefPhysicalPersons = ((refPhysicalPersonsDataTable)(base.Tables["refPhysicalPersons"]));
            if ((initTable == true)) {
                if ((this.tablerefPhysicalPersons != null)) {
                    this.tablerefPhysicalPersons.InitVars();
                }
            }
            this.tablerefPlanBuyPointsDataExt = ((refPlanBuyPointsDataExtDataTable)(base.Tables["refPlanBuyPointsDataExt"]));
            if ((initTable == true)) {
                if ((this.tablerefPlanBuyPointsDataExt != null)) {
                    this.tablerefPlanBuyPointsDataExt.InitVars();
                }
            }
            this.tablerefPlanGoodsDataExt = ((refPlanGoodsDataExtDataTable)(base.Tables["refPlanGoodsDataExt"]));
            if ((initTable == true)) {
                if ((this.tablerefPlanGoodsDataExt != null)) {
                    this.tablerefPlanGoodsDataExt.InitVars();
                }
            }
            this.tablerefPlanRoutes = ((refPlanRoutesDataTable)(base.Tables["refPlanRoutes"]));
            if ((initTable == true)) {
                if ((this.tablerefPlanRoutes != null)) {
                    this.tablerefPlanRoutes.InitVars();
                }
            }
            this.tablerefPlans = ((refPlansDataTable)(base.Tables["refPlans"]));
            if ((initTable == true)) {
                if ((this.tablerefPlans != null)) {
                    this.tablerefPlans.InitVars();
                }
            }
            this.tablerefPlanZonesExt = ((refPlanZonesExtDataTable)(base.Tables["refPlanZonesExt"]));
            if ((initTable == true)) {
                if ((this.tablerefPlanZonesExt != null)) {
                    this.tablerefPlanZonesExt.InitVars();
                }
            }
            this.tablerefPositions = ((refPositionsDataTable)(base.Tables["refPositions"]));
            if ((initTable == true)) {
                if ((this.tablerefPositions != null)) {
                    this.tablerefPositions.InitVars();
                }
            }
            this.tablerefPositionsDistributors = ((refPositionsDistributorsDataTable)(base.Tables["refPositionsDistributors"]));
            if ((initTable == true)) {
                if ((this.tablerefPositionsDistributors != null)) {
                    this.tablerefPositionsDistributors.InitVars();
                }
            }
            this.tablerefPriceList = ((refPriceListDataTable)(base.Tables["refPriceList"]));
            if ((initTable == true)) {
                if ((this.tablerefPriceList != null)) {
                    this.tablerefPriceList.InitVars();
                }
            }
            this.tablerefPriceTypes = ((refPriceTypesDataTable)(base.Tables["refPriceTypes"]));
            if ((initTable == true)) {
                if ((this.tablerefPriceTypes != null)) {
                    this.tablerefPriceTypes.InitVars();
                }
            }
            this.tablerefPriceTypesBases = ((refPriceTypesBasesDataTable)(base.Tables["refPriceTypesBases"]));
            if ((initTable == true)) {
                if ((this.tablerefPriceTypesBases != null)) {
                    this.tablerefPriceTypesBases.InitVars();
                }
            }
            this.tablerefPriceTypesClients = ((refPriceTypesClientsDataTable)(base.Tables["refPriceTypesClients"]));
            if ((initTable == true)) {
                if ((this.tablerefPriceTypesClients != null)) {
                    this.tablerefPriceTypesClients.InitVars();
                }
            }
            this.tablerefPropertiesHistory = ((refPropertiesHistoryDataTable)(base.Tables["refPropertiesHistory"]));
            if ((initTable == true)) {
                if ((this.tablerefPropertiesHistory != null)) {
                    this.tablerefPropertiesHistory.InitVars();
                }
            }
            this.tablerefQstAnswers = ((refQstAnswersDataTable)(base.Tables["refQstAnswers"]));
            if ((initTable == true)) {
                if ((this.tablerefQstAnswers != null)) {
                    this.tablerefQstAnswers.InitVars();
                }
            }
            this.tablerefQstTemplates = ((refQstTemplatesDataTable)(base.Tables["refQstTemplates"]));
            if ((initTable == true)) {
                if ((this.tablerefQstTemplates != null)) {
                    this.tablerefQstTemplates.InitVars();
                }
            }
            this.tablerefQstTemplatesBuypoints = ((refQstTemplatesBuypointsDataTable)(base.Tables["refQstTemplatesBuypoints"]));
            if ((initTable == true)) {
                if ((this.tablerefQstTemplatesBuypoints != null)) {
                    this.tablerefQstTemplatesBuypoints.InitVars();
                }
            }
            this.tablerefQstTemplatesRoutes = ((refQstTemplatesRoutesDataTable)(base.Tables["refQstTemplatesRoutes"]));
            if ((initTable == true)) {
                if ((this.tablerefQstTemplatesRoutes != null)) {
                    this.tablerefQstTemplatesRoutes.InitVars();
                }
            }
            this.tablerefQstTemplatesRows = ((refQstTemplatesRowsDataTable)(base.Tables["refQstTemplatesRows"]));
            if ((initTable == true)) {
                if ((this.tablerefQstTemplatesRows != null)) {
                    this.tablerefQstTemplatesRows.InitVars();
                }
            }
            this.tablerefQstTemplatesRowsDefValues = ((refQstTemplatesRowsDefValuesDataTable)(base.Tables["refQstTemplatesRowsDefValues"]));
            if ((initTable == true)) {
                if ((this.tablerefQstTemplatesRowsDefValues != null)) {
                    this.tablerefQstTemplatesRowsDefValues.InitVars();
                }
            }
            this.tablerefQstTemplatesTopics = ((refQstTemplatesTopicsDataTable)(base.Tables["refQstTemplatesTopics"]));
            if ((initTable == true)) {
                if ((this.tablerefQstTemplatesTopics != null)) {
                    this.tablerefQstTemplatesTopics.InitVars();
                }
            }
            this.tablerefQstTopics = ((refQstTopicsDataTable)(base.Tables["refQstTopics"]));
            if ((initTable == true)) {
                if ((this.tablerefQstTopics != null)) {
                    this.tablerefQstTopics.InitVars();
                }
            }
            this.tablerefQuestionsAnswers = ((refQuestionsAnswersDataTable)(base.Tables["refQuestionsAnswers"]));
            if ((initTable == true)) {
                if ((this.tablerefQuestionsAnswers != null)) {
                    this.tablerefQuestionsAnswers.InitVars();
                }
            }
            this.tablerefRecvisitRights = ((refRecvisitRightsDataTable)(base.Tables["refRecvisitRights"]));
            if ((initTable == true)) {
                if ((this.tablerefRecvisitRights != null)) {
                    this.tablerefRecvisitRights.InitVars();
                }
            }
            this.tablerefRoleRights = ((refRoleRightsDataTable)(base.Tables["refRoleRights"]));
            if ((initTable == true)) {
                if ((this.tablerefRoleRights != null)) {
                    this.tablerefRoleRights.InitVars();
                }
            }
            this.tablerefRoles = ((refRolesDataTable)(base.Tables["refRoles"]));
            if ((initTable == true)) {
                if ((this.tablerefRoles != null)) {
                    this.tablerefRoles.InitVars();
                }
            }
            this.tablerefRouteGoods = ((refRouteGoodsDataTable)(base.Tables["refRouteGoods"]));
            if ((initTable == true)) {
                if ((this.tablerefRouteGoods != null)) {
                    this.tablerefRouteGoods.InitVars();
                }
            }
            this.tablerefRoutes = ((refRoutesDataTable)(base.Tables["refRoutes"]));
            if ((initTable == true)) {
                if ((this.tablerefRoutes != null)) {
                    this.tablerefRoutes.InitVars();
                }
            }
            this.tablerefRouteTerritory = ((refRouteTerritoryDataTable)(base.Tables["refRouteTerritory"]));
            if ((initTable == true)) {
                if ((this.tablerefRouteTerritory != null)) {
                    this.tablerefRouteTerritory.InitVars();
                }
            }
            this.tablerefRouteVisits = ((refRouteVisitsDataTable)(base.Tables["refRouteVisits"]));
            if ((initTable == true)) {
                if ((this.tablerefRouteVisits != null)) {
                    this.tablerefRouteVisits.InitVars();
                }
            }
            this.tablerefScheduleObjectDays = ((refScheduleObjectDaysDataTable)(base.Tables["refScheduleObjectDays"]));
            if ((initTable == true)) {
                if ((this.tablerefScheduleObjectDays != null)) {
                    this.tablerefScheduleObjectDays.InitVars();
                }
            }
            this.tablerefScheduleObjectRoutes = ((refScheduleObjectRoutesDataTable)(base.Tables["refScheduleObjectRoutes"]));
            if ((initTable == true)) {
                if ((this.tablerefScheduleObjectRoutes != null)) {
                    this.tablerefScheduleObjectRoutes.InitVars();
                }
            }
            this.tablerefScheduleObjects = ((refScheduleObjectsDataTable)(base.Tables["refScheduleObjects"]));
            if ((initTable == true)) {
                if ((this.tablerefScheduleObjects != null)) {
                    this.tablerefScheduleObjects.InitVars();
                }
            }
            this.tablerefScheduleObjectZones = ((refScheduleObjectZonesDataTable)(base.Tables["refScheduleObjectZones"]));
            if ((initTable == true)) {
                if ((this.tablerefScheduleObjectZones != null)) {
                    this.tablerefScheduleObjectZones.InitVars();
                }
            }
            this.tablerefSegmentBuyPoints = ((refSegmentBuyPointsDataTable)(base.Tables["refSegmentBuyPoints"]));
            if ((initTable == true)) {
                if ((this.tablerefSegmentBuyPoints != null)) {
                    this.tablerefSegmentBuyPoints.InitVars();
                }
            }
            this.tablerefSegments = ((refSegmentsDataTable)(base.Tables["refSegments"]));
            if ((initTable == true)) {
                if ((this.tablerefSegments != null)) {
                    this.tablerefSegments.InitVars();
                }
            }
            this.tablerefSplitFields = ((refSplitFieldsDataTable)(base.Tables["refSplitFields"]));
            if ((initTable == true)) {
                if ((this.tablerefSplitFields != null)) {
                    this.tablerefSplitFields.InitVars();
                }
            }
            this.tablerefStores = ((refStoresDataTable)(base.Tables["refStores"]));
            if ((initTable == true)) {
                if ((this.tablerefStores != null)) {
                    this.tablerefStores.InitVars();
                }
            }
            this.tablerefTaskOutcomes = ((refTaskOutcomesDataTable)(base.Tables["refTaskOutcomes"]));
            if ((initTable == true)) {
                if ((this.tablerefTaskOutcomes != null)) {
                    this.tablerefTaskOutcomes.InitVars();
                }
            }
            this.tablerefTaskTypes = ((refTaskTypesDataTable)(base.Tables["refTaskTypes"]));
            if ((initTable == true)) {
                if ((this.tablerefTaskTypes != null)) {
                    this.tablerefTaskTypes.InitVars();
                }
            }
            this.tablerefTypesOfPlanning = ((refTypesOfPlanningDataTable)(base.Tables["refTypesOfPlanning"]));
            if ((initTable == true)) {
                if ((this.tablerefTypesOfPlanning != null)) {
                    this.tablerefTypesOfPlanning.InitVars();
                }
            }
            this.tablerefTypesOfPlanningParam = ((refTypesOfPlanningParamDataTable)(base.Tables["refTypesOfPlanningParam"]));
            if ((initTable == true)) {
                if ((this.tablerefTypesOfPlanningParam != null)) {
                    this.tablerefTypesOfPlanningParam.InitVars();
                }
            }
            this.tablerefUnits = ((refUnitsDataTable)(base.Tables["refUnits"]));
            if ((initTable == true)) {
                if ((this.tablerefUnits != null)) {
                    this.tablerefUnits.InitVars();
                }
            }
            this.tablerefUploadNewItems = ((refUploadNewItemsDataTable)(base.Tables["refUploadNewItems"]));
            if ((initTable == true)) {
                if ((this.tablerefUploadNewItems != null)) {
                    this.tablerefUploadNewItems.InitVars();
                }
            }
            this.tablerefVATRates = ((refVATRatesDataTable)(base.Tables["refVATRates"]));
            if ((initTable == true)) {
                if ((this.tablerefVATRates != null)) {
                    this.tablerefVATRates.InitVars();
                }
            }
            this.tablerefWeekSchedule = ((refWeekScheduleDataTable)(base.Tables["refWeekSchedule"]));
            if ((initTable == true)) {
                if ((this.tablerefWeekSchedule != null)) {
                    this.tablerefWeekSchedule.InitVars();
                }
            }
            this.tablerefZones = ((refZonesDataTable)(base.Tables["refZones"]));
            if ((initTable == true)) {
                if ((this.tablerefZones != null)) {
                    this.tablerefZones.InitVars();
                }
            }
            this.tablerefZonesBuypoints = ((refZonesBuypointsDataTable)(base.Tables["refZonesBuypoints"]));
            if ((initTable == true)) {
                if ((this.tablerefZonesBuypoints != null)) {
                    this.tablerefZonesBuypoints.InitVars();
                }
            }
            this.tablerefZonesGoods = ((refZonesGoodsDataTable)(base.Tables["refZonesGoods"]));
            if ((initTable == true)) {
                if ((this.tablerefZonesGoods != null)) {
                    this.tablerefZonesGoods.InitVars();
                }
            }
            this.tablergBuyers = ((rgBuyersDataTable)(base.Tables["rgBuyers"]));
            if ((initTable == true)) {
                if ((this.tablergBuyers != null)) {
                    this.tablergBuyers.InitVars();
                }
            }
            this.tablergCashRegisters = ((rgCashRegistersDataTable)(base.Tables["rgCashRegisters"]));
            if ((initTable == true)) {
                if ((this.tablergCashRegisters != null)) {
                    this.tablergCashRegisters.InitVars();
                }
            }
            this.tablergLastPrintDocNum = ((rgLastPrintDocNumDataTable)(base.Tables["rgLastPrintDocNum"]));
            if ((initTable == true)) {
                if ((this.tablergLastPrintDocNum != null)) {
                    this.tablergLastPrintDocNum.InitVars();
                }
            }
            this.tablergRests = ((rgRestsDataTable)(base.Tables["rgRests"]));
            if ((initTable == true)) {
                if ((this.tablergRests != null)) {
                    this.tablergRests.InitVars();
                }
            }
            this.tablerplDocsCheckInfo = ((obmetroDocsCheckInfoDataTable)(base.Tables["obmetroDocsCheckInfo"]));
            if ((initTable == true)) {
                if ((this.tablerplDocsCheckInfo != null)) {
                    this.tablerplDocsCheckInfo.InitVars();
                }
            }
            this.tablerplExchangeStatus = ((obmetroExchangeStatusDataTable)(base.Tables["obmetroExchangeStatus"]));
            if ((initTable == true)) {
                if ((this.tablerplExchangeStatus != null)) {
                    this.tablerplExchangeStatus.InitVars();
                }
            }
            this.tablerpTempTables = ((rpTempTablesDataTable)(base.Tables["rpTempTables"]));
            if ((initTable == true)) {
                if ((this.tablerpTempTables != null)) {
                    this.tablerpTempTables.InitVars();
                }
            }
            this.tableSettings = ((SettingsDataTable)(base.Tables["Settings"]));
            if ((initTable == true)) {
                if ((this.tableSettings != null)) {
                    this.tableSettings.InitVars();
                }
            }
            this.tablesysver = ((sysverDataTable)(base.Tables["sysver"]));
            if ((initTable == true)) {
                if ((this.tablesysver != null)) {
                    this.tablesysver.InitVars();
                }
            }
            this.tableTableRules = ((TableRulesDataTable)(base.Tables["TableRules"]));
            if ((initTable == true)) {
                if ((this.tableTableRules != null)) {
                    this.tableTableRules.InitVars();
                }
            }
            this.tableUpdates = ((UpdatesDataTable)(base.Tables["Updates"]));
            if ((initTable == true)) {
                if ((this.tableUpdates != null)) {
                    this.tableUpdates.InitVars();
                }
            }
            this.tableUpdatesVersions = ((UpdatesVersionsDataTable)(base.Tables["UpdatesVersions"]));
            if ((initTable == true)) {
                if ((this.tableUpdatesVersions != null)) {
                    this.tableUpdatesVersions.InitVars();
                }
            }
            this.tableXPObjectType = ((XPObjectTypeDataTable)(base.Tables["XPObjectType"]));
            if ((initTable == true)) {
                if ((this.tableXPObjectType != null)) {
                    this.tableXPObjectType.InitVars();
                }
            }
            this.tableXPUISettings = ((XPUISettingsDataTable)(base.Tables["XPUISettings"]));
            if ((initTable == true)) {
                if ((this.tableXPUISettings != null)) {
                    this.tableXPUISettings.InitVars();
                }
            }
            this.tablerefDistributors = ((refDistributorsDataTable)(base.Tables["refDistributors"]));
            if ((initTable == true)) {
                if ((this.tablerefDistributors != null)) {
                    this.tablerefDistributors.InitVars();
                }
            }
            this.tablerefFirms = ((refFirmsDataTable)(base.Tables["refFirms"]));
            if ((initTable == true)) {
                if ((this.tablerefFirms != null)) {
                    this.tablerefFirms.InitVars();
                }
            }
            this.tablexp_ProcedureParams = ((xp_ProcedureParamsDataTable)(base.Tables["xp_ProcedureParams"]));
            if ((initTable == true)) {
                if ((this.tablexp_ProcedureParams != null)) {
                    this.tablexp_ProcedureParams.InitVars();
                }
            }
            this.tablerefCATreaties = ((refCATreatiesDataTable)(base.Tables["refCATreaties"]));
            if ((initTable == true)) {
                if ((this.tablerefCATreaties != null)) {
                    this.tablerefCATreaties.InitVars();
                }
            }
            this.tablerefBuypointAgreements = ((refBuypointAgreementsDataTable)(base.Tables["refBuypointAgreements"]));
            if ((initTable == true)) {
                if ((this.tablerefBuypointAgreements != null)) {
                    this.tablerefBuypointAgreements.InitVars();
                }
            }
        }
    }
}
#pragma warning restore 1591
