namespace OBMETRO.LegacyMtMappingPlugin {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class Mt2 : global::System.Data.DataSet {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars(bool initTable) {
this.tableAddInfoBP = ((AddInfoBPDataTable)(base.Tables["AddInfoBP"]));
            if ((initTable == true)) {
                if ((this.tableAddInfoBP != null)) {
                    this.tableAddInfoBP.InitVars();
                }
            }
this.tableAddInfoFacing = ((AddInfoFacingDataTable)(base.Tables["AddInfoFacing"]));
            if ((initTable == true)) {
                if ((this.tableAddInfoFacing != null)) {
                    this.tableAddInfoFacing.InitVars();
                }
            }
this.tableAdvertHead = ((AdvertHeadDataTable)(base.Tables["AdvertHead"]));
            if ((initTable == true)) {
                if ((this.tableAdvertHead != null)) {
                    this.tableAdvertHead.InitVars();
                }
            }
this.tableAgentsInfo = ((AgentsInfoDataTable)(base.Tables["AgentsInfo"]));
            if ((initTable == true)) {
                if ((this.tableAgentsInfo != null)) {
                    this.tableAgentsInfo.InitVars();
                }
            }
this.tableAssMin = ((AssMinDataTable)(base.Tables["AssMin"]));
            if ((initTable == true)) {
                if ((this.tableAssMin != null)) {
                    this.tableAssMin.InitVars();
                }
            }
this.tableAttributes = ((AttributesDataTable)(base.Tables["Attributes"]));
            if ((initTable == true)) {
                if ((this.tableAttributes != null)) {
                    this.tableAttributes.InitVars();
                }
            }
this.tableAttrNames = ((AttrNamesDataTable)(base.Tables["AttrNames"]));
            if ((initTable == true)) {
                if ((this.tableAttrNames != null)) {
                    this.tableAttrNames.InitVars();
                }
            }
this.tableBarCode = ((BarCodeDataTable)(base.Tables["BarCode"]));
            if ((initTable == true)) {
                if ((this.tableBarCode != null)) {
                    this.tableBarCode.InitVars();
                }
            }
this.tableBPComment = ((BPCommentDataTable)(base.Tables["BPComment"]));
            if ((initTable == true)) {
                if ((this.tableBPComment != null)) {
                    this.tableBPComment.InitVars();
                }
            }
this.tableBuksLog = ((BuksLogDataTable)(base.Tables["BuksLog"]));
            if ((initTable == true)) {
                if ((this.tableBuksLog != null)) {
                    this.tableBuksLog.InitVars();
                }
            }
this.tableBuyer = ((BuyerDataTable)(base.Tables["Buyer"]));
            if ((initTable == true)) {
                if ((this.tableBuyer != null)) {
                    this.tableBuyer.InitVars();
                }
            }
this.tableBuypoint = ((BuypointDataTable)(base.Tables["Buypoint"]));
            if ((initTable == true)) {
                if ((this.tableBuypoint != null)) {
                    this.tableBuypoint.InitVars();
                }
            }
this.tableBuypointClassifier = ((BuypointClassifierDataTable)(base.Tables["BuypointClassifier"]));
            if ((initTable == true)) {
                if ((this.tableBuypointClassifier != null)) {
                    this.tableBuypointClassifier.InitVars();
                }
            }
this.tableBuypointFilterZones = ((BuypointFilterZonesDataTable)(base.Tables["BuypointFilterZones"]));
            if ((initTable == true)) {
                if ((this.tableBuypointFilterZones != null)) {
                    this.tableBuypointFilterZones.InitVars();
                }
            }
this.tableBuyPointOrder = ((BuyPointOrderDataTable)(base.Tables["BuyPointOrder"]));
            if ((initTable == true)) {
                if ((this.tableBuyPointOrder != null)) {
                    this.tableBuyPointOrder.InitVars();
                }
            }
this.tableBuyPointRests = ((BuyPointRestsDataTable)(base.Tables["BuyPointRests"]));
            if ((initTable == true)) {
                if ((this.tableBuyPointRests != null)) {
                    this.tableBuyPointRests.InitVars();
                }
            }
this.tableBuyPointSC = ((BuyPointSCDataTable)(base.Tables["BuyPointSC"]));
            if ((initTable == true)) {
                if ((this.tableBuyPointSC != null)) {
                    this.tableBuyPointSC.InitVars();
                }
            }
this.tableCAAInfo = ((CAAInfoDataTable)(base.Tables["CAAInfo"]));
            if ((initTable == true)) {
                if ((this.tableCAAInfo != null)) {
                    this.tableCAAInfo.InitVars();
                }
            }
this.tableChangedPrice = ((ChangedPriceDataTable)(base.Tables["ChangedPrice"]));
            if ((initTable == true)) {
                if ((this.tableChangedPrice != null)) {
                    this.tableChangedPrice.InitVars();
                }
            }
this.tableclass = ((classDataTable)(base.Tables["class"]));
            if ((initTable == true)) {
                if ((this.tableclass != null)) {
                    this.tableclass.InitVars();
                }
            }
this.tableClassifier = ((ClassifierDataTable)(base.Tables["Classifier"]));
            if ((initTable == true)) {
                if ((this.tableClassifier != null)) {
                    this.tableClassifier.InitVars();
                }
            }
this.tableClassifierName = ((ClassifierNameDataTable)(base.Tables["ClassifierName"]));
            if ((initTable == true)) {
                if ((this.tableClassifierName != null)) {
                    this.tableClassifierName.InitVars();
                }
            }
this.tableClausChrg = ((ClausChrgDataTable)(base.Tables["ClausChrg"]));
            if ((initTable == true)) {
                if ((this.tableClausChrg != null)) {
                    this.tableClausChrg.InitVars();
                }
            }
this.tableComment = ((CommentDataTable)(base.Tables["Comment"]));
            if ((initTable == true)) {
                if ((this.tableComment != null)) {
                    this.tableComment.InitVars();
                }
            }
this.tableCountry = ((CountryDataTable)(base.Tables["Country"]));
            if ((initTable == true)) {
                if ((this.tableCountry != null)) {
                    this.tableCountry.InitVars();
                }
            }
this.tableDDR = ((DDRDataTable)(base.Tables["DDR"]));
            if ((initTable == true)) {
                if ((this.tableDDR != null)) {
                    this.tableDDR.InitVars();
                }
            }
this.tabledebts = ((debtsDataTable)(base.Tables["debts"]));
            if ((initTable == true)) {
                if ((this.tabledebts != null)) {
                    this.tabledebts.InitVars();
                }
            }
this.tableDeclar = ((DeclarDataTable)(base.Tables["Declar"]));
            if ((initTable == true)) {
                if ((this.tableDeclar != null)) {
                    this.tableDeclar.InitVars();
                }
            }
this.tableDesignStatus = ((DesignStatusDataTable)(base.Tables["DesignStatus"]));
            if ((initTable == true)) {
                if ((this.tableDesignStatus != null)) {
                    this.tableDesignStatus.InitVars();
                }
            }
this.tableDiscounts = ((DiscountsDataTable)(base.Tables["Discounts"]));
            if ((initTable == true)) {
                if ((this.tableDiscounts != null)) {
                    this.tableDiscounts.InitVars();
                }
            }
this.tableDistribNet = ((DistribNetDataTable)(base.Tables["DistribNet"]));
            if ((initTable == true)) {
                if ((this.tableDistribNet != null)) {
                    this.tableDistribNet.InitVars();
                }
            }
this.tableDistributor = ((DistributorDataTable)(base.Tables["Distributor"]));
            if ((initTable == true)) {
                if ((this.tableDistributor != null)) {
                    this.tableDistributor.InitVars();
                }
            }
this.tableDoc = ((DocDataTable)(base.Tables["Doc"]));
            if ((initTable == true)) {
                if ((this.tableDoc != null)) {
                    this.tableDoc.InitVars();
                }
            }
this.tableDocAttrs = ((DocAttrsDataTable)(base.Tables["DocAttrs"]));
            if ((initTable == true)) {
                if ((this.tableDocAttrs != null)) {
                    this.tableDocAttrs.InitVars();
                }
            }
this.tableDocFirst = ((DocFirstDataTable)(base.Tables["DocFirst"]));
            if ((initTable == true)) {
                if ((this.tableDocFirst != null)) {
                    this.tableDocFirst.InitVars();
                }
            }
this.tableDRPTOHead = ((DRPTOHeadDataTable)(base.Tables["DRPTOHead"]));
            if ((initTable == true)) {
                if ((this.tableDRPTOHead != null)) {
                    this.tableDRPTOHead.InitVars();
                }
            }
this.tableDRPTORow = ((DRPTORowDataTable)(base.Tables["DRPTORow"]));
            if ((initTable == true)) {
                if ((this.tableDRPTORow != null)) {
                    this.tableDRPTORow.InitVars();
                }
            }
this.tableEventLog = ((EventLogDataTable)(base.Tables["EventLog"]));
            if ((initTable == true)) {
                if ((this.tableEventLog != null)) {
                    this.tableEventLog.InitVars();
                }
            }
this.tableExcludedFilters = ((ExcludedFiltersDataTable)(base.Tables["ExcludedFilters"]));
            if ((initTable == true)) {
                if ((this.tableExcludedFilters != null)) {
                    this.tableExcludedFilters.InitVars();
                }
            }
this.tableExtraWttpAddress = ((ExtraWttpAddressDataTable)(base.Tables["ExtraWttpAddress"]));
            if ((initTable == true)) {
                if ((this.tableExtraWttpAddress != null)) {
                    this.tableExtraWttpAddress.InitVars();
                }
            }
this.tableFacing = ((FacingDataTable)(base.Tables["Facing"]));
            if ((initTable == true)) {
                if ((this.tableFacing != null)) {
                    this.tableFacing.InitVars();
                }
            }
this.tableFBDebts = ((FBDebtsDataTable)(base.Tables["FBDebts"]));
            if ((initTable == true)) {
                if ((this.tableFBDebts != null)) {
                    this.tableFBDebts.InitVars();
                }
            }
this.tableFilterBuyPoint = ((FilterBuyPointDataTable)(base.Tables["FilterBuyPoint"]));
            if ((initTable == true)) {
                if ((this.tableFilterBuyPoint != null)) {
                    this.tableFilterBuyPoint.InitVars();
                }
            }
this.tableFilters = ((FiltersDataTable)(base.Tables["Filters"]));
            if ((initTable == true)) {
                if ((this.tableFilters != null)) {
                    this.tableFilters.InitVars();
                }
            }
this.tableFilterTypes = ((FilterTypesDataTable)(base.Tables["FilterTypes"]));
            if ((initTable == true)) {
                if ((this.tableFilterTypes != null)) {
                    this.tableFilterTypes.InitVars();
                }
            }
this.tableGoodCategories = ((GoodCategoriesDataTable)(base.Tables["GoodCategories"]));
            if ((initTable == true)) {
                if ((this.tableGoodCategories != null)) {
                    this.tableGoodCategories.InitVars();
                }
            }
this.tableGoodNetBuyPoint = ((GoodNetBuyPointDataTable)(base.Tables["GoodNetBuyPoint"]));
            if ((initTable == true)) {
                if ((this.tableGoodNetBuyPoint != null)) {
                    this.tableGoodNetBuyPoint.InitVars();
                }
            }
this.tableGoods = ((GoodsDataTable)(base.Tables["Goods"]));
            if ((initTable == true)) {
                if ((this.tableGoods != null)) {
                    this.tableGoods.InitVars();
                }
            }
this.tableGPSLog = ((GPSLogDataTable)(base.Tables["GPSLog"]));
            if ((initTable == true)) {
                if ((this.tableGPSLog != null)) {
                    this.tableGPSLog.InitVars();
                }
            }
this.tableGroupGoods = ((GroupGoodsDataTable)(base.Tables["GroupGoods"]));
            if ((initTable == true)) {
                if ((this.tableGroupGoods != null)) {
                    this.tableGroupGoods.InitVars();
                }
            }
this.tableGroupUnits = ((GroupUnitsDataTable)(base.Tables["GroupUnits"]));
            if ((initTable == true)) {
                if ((this.tableGroupUnits != null)) {
                    this.tableGroupUnits.InitVars();
                }
            }
this.tableIndPrice = ((IndPriceDataTable)(base.Tables["IndPrice"]));
            if ((initTable == true)) {
                if ((this.tableIndPrice != null)) {
                    this.tableIndPrice.InitVars();
                }
            }
this.tableInfo = ((InfoDataTable)(base.Tables["Info"]));
            if ((initTable == true)) {
                if ((this.tableInfo != null)) {
                    this.tableInfo.InitVars();
                }
            }
this.tableIntBPGroups = ((IntBPGroupsDataTable)(base.Tables["IntBPGroups"]));
            if ((initTable == true)) {
                if ((this.tableIntBPGroups != null)) {
                    this.tableIntBPGroups.InitVars();
                }
            }
this.tableIntBPTypes = ((IntBPTypesDataTable)(base.Tables["IntBPTypes"]));
            if ((initTable == true)) {
                if ((this.tableIntBPTypes != null)) {
                    this.tableIntBPTypes.InitVars();
                }
            }
this.tableIntDescriptions = ((IntDescriptionsDataTable)(base.Tables["IntDescriptions"]));
            if ((initTable == true)) {
                if ((this.tableIntDescriptions != null)) {
                    this.tableIntDescriptions.InitVars();
                }
            }
this.tableIntDocHead = ((IntDocHeadDataTable)(base.Tables["IntDocHead"]));
            if ((initTable == true)) {
                if ((this.tableIntDocHead != null)) {
                    this.tableIntDocHead.InitVars();
                }
            }
this.tableIntDocRow = ((IntDocRowDataTable)(base.Tables["IntDocRow"]));
            if ((initTable == true)) {
                if ((this.tableIntDocRow != null)) {
                    this.tableIntDocRow.InitVars();
                }
            }
this.tableIntEnum = ((IntEnumDataTable)(base.Tables["IntEnum"]));
            if ((initTable == true)) {
                if ((this.tableIntEnum != null)) {
                    this.tableIntEnum.InitVars();
                }
            }
this.tableInterrogations = ((InterrogationsDataTable)(base.Tables["Interrogations"]));
            if ((initTable == true)) {
                if ((this.tableInterrogations != null)) {
                    this.tableInterrogations.InitVars();
                }
            }
this.tableIntGroups = ((IntGroupsDataTable)(base.Tables["IntGroups"]));
            if ((initTable == true)) {
                if ((this.tableIntGroups != null)) {
                    this.tableIntGroups.InitVars();
                }
            }
this.tableIntHistory = ((IntHistoryDataTable)(base.Tables["IntHistory"]));
            if ((initTable == true)) {
                if ((this.tableIntHistory != null)) {
                    this.tableIntHistory.InitVars();
                }
            }
this.tableIntInfo = ((IntInfoDataTable)(base.Tables["IntInfo"]));
            if ((initTable == true)) {
                if ((this.tableIntInfo != null)) {
                    this.tableIntInfo.InitVars();
                }
            }
this.tableIntQuestions = ((IntQuestionsDataTable)(base.Tables["IntQuestions"]));
            if ((initTable == true)) {
                if ((this.tableIntQuestions != null)) {
                    this.tableIntQuestions.InitVars();
                }
            }
this.tableIntRefTables = ((IntRefTablesDataTable)(base.Tables["IntRefTables"]));
            if ((initTable == true)) {
                if ((this.tableIntRefTables != null)) {
                    this.tableIntRefTables.InitVars();
                }
            }
this.tableIntSubjects = ((IntSubjectsDataTable)(base.Tables["IntSubjects"]));
            if ((initTable == true)) {
                if ((this.tableIntSubjects != null)) {
                    this.tableIntSubjects.InitVars();
                }
            }
this.tableIntTopics = ((IntTopicsDataTable)(base.Tables["IntTopics"]));
            if ((initTable == true)) {
                if ((this.tableIntTopics != null)) {
                    this.tableIntTopics.InitVars();
                }
            }
this.tableLastOrders = ((LastOrdersDataTable)(base.Tables["LastOrders"]));
            if ((initTable == true)) {
                if ((this.tableLastOrders != null)) {
                    this.tableLastOrders.InitVars();
                }
            }
this.tableLastSales = ((LastSalesDataTable)(base.Tables["LastSales"]));
            if ((initTable == true)) {
                if ((this.tableLastSales != null)) {
                    this.tableLastSales.InitVars();
                }
            }
this.tableMerchCalc = ((MerchCalcDataTable)(base.Tables["MerchCalc"]));
            if ((initTable == true)) {
                if ((this.tableMerchCalc != null)) {
                    this.tableMerchCalc.InitVars();
                }
            }
this.tableMerchHead = ((MerchHeadDataTable)(base.Tables["MerchHead"]));
            if ((initTable == true)) {
                if ((this.tableMerchHead != null)) {
                    this.tableMerchHead.InitVars();
                }
            }
this.tableMerchRow = ((MerchRowDataTable)(base.Tables["MerchRow"]));
            if ((initTable == true)) {
                if ((this.tableMerchRow != null)) {
                    this.tableMerchRow.InitVars();
                }
            }
this.tableMessages = ((MessagesDataTable)(base.Tables["Messages"]));
            if ((initTable == true)) {
                if ((this.tableMessages != null)) {
                    this.tableMessages.InitVars();
                }
            }
this.tableMol = ((MolDataTable)(base.Tables["Mol"]));
            if ((initTable == true)) {
                if ((this.tableMol != null)) {
                    this.tableMol.InitVars();
                }
            }
this.tableMoneyReq = ((MoneyReqDataTable)(base.Tables["MoneyReq"]));
            if ((initTable == true)) {
                if ((this.tableMoneyReq != null)) {
                    this.tableMoneyReq.InitVars();
                }
            }
this.tableOrderHead = ((OrderHeadDataTable)(base.Tables["OrderHead"]));
            if ((initTable == true)) {
                if ((this.tableOrderHead != null)) {
                    this.tableOrderHead.InitVars();
                }
            }
this.tableOrderRow = ((OrderRowDataTable)(base.Tables["OrderRow"]));
            if ((initTable == true)) {
                if ((this.tableOrderRow != null)) {
                    this.tableOrderRow.InitVars();
                }
            }
this.tableOutercodes = ((OutercodesDataTable)(base.Tables["Outercodes"]));
            if ((initTable == true)) {
                if ((this.tableOutercodes != null)) {
                    this.tableOutercodes.InitVars();
                }
            }
this.tablePdaInfo = ((PdaInfoDataTable)(base.Tables["PdaInfo"]));
            if ((initTable == true)) {
                if ((this.tablePdaInfo != null)) {
                    this.tablePdaInfo.InitVars();
                }
            }
this.tablePhones = ((PhonesDataTable)(base.Tables["Phones"]));
            if ((initTable == true)) {
                if ((this.tablePhones != null)) {
                    this.tablePhones.InitVars();
                }
            }
this.tablePhotohead = ((PhotoheadDataTable)(base.Tables["Photohead"]));
            if ((initTable == true)) {
                if ((this.tablePhotohead != null)) {
                    this.tablePhotohead.InitVars();
                }
            }
this.tablePhotoObjects = ((PhotoObjectsDataTable)(base.Tables["PhotoObjects"]));
            if ((initTable == true)) {
                if ((this.tablePhotoObjects != null)) {
                    this.tablePhotoObjects.InitVars();
                }
            }
this.tablePhotorow = ((PhotorowDataTable)(base.Tables["Photorow"]));
            if ((initTable == true)) {
                if ((this.tablePhotorow != null)) {
                    this.tablePhotorow.InitVars();
                }
            }
this.tablePhotos = ((PhotosDataTable)(base.Tables["Photos"]));
            if ((initTable == true)) {
                if ((this.tablePhotos != null)) {
                    this.tablePhotos.InitVars();
                }
            }
this.tablePkoHead = ((PkoHeadDataTable)(base.Tables["PkoHead"]));
            if ((initTable == true)) {
                if ((this.tablePkoHead != null)) {
                    this.tablePkoHead.InitVars();
                }
            }
this.tablePlan = ((PlanDataTable)(base.Tables["Plan"]));
            if ((initTable == true)) {
                if ((this.tablePlan != null)) {
                    this.tablePlan.InitVars();
                }
            }
this.tablePlanPeriods = ((PlanPeriodsDataTable)(base.Tables["PlanPeriods"]));
            if ((initTable == true)) {
                if ((this.tablePlanPeriods != null)) {
                    this.tablePlanPeriods.InitVars();
                }
            }
this.tablePredefAttrs = ((PredefAttrsDataTable)(base.Tables["PredefAttrs"]));
            if ((initTable == true)) {
                if ((this.tablePredefAttrs != null)) {
                    this.tablePredefAttrs.InitVars();
                }
            }
this.tablePriceList = ((PriceListDataTable)(base.Tables["PriceList"]));
            if ((initTable == true)) {
                if ((this.tablePriceList != null)) {
                    this.tablePriceList.InitVars();
                }
            }
this.tablePriceType = ((PriceTypeDataTable)(base.Tables["PriceType"]));
            if ((initTable == true)) {
                if ((this.tablePriceType != null)) {
                    this.tablePriceType.InitVars();
                }
            }
this.tablePriceTypeZone = ((PriceTypeZoneDataTable)(base.Tables["PriceTypeZone"]));
            if ((initTable == true)) {
                if ((this.tablePriceTypeZone != null)) {
                    this.tablePriceTypeZone.InitVars();
                }
            }
this.tableprnDoc = ((prnDocDataTable)(base.Tables["prnDoc"]));
            if ((initTable == true)) {
                if ((this.tableprnDoc != null)) {
                    this.tableprnDoc.InitVars();
                }
            }
this.tableQuantLimit = ((QuantLimitDataTable)(base.Tables["QuantLimit"]));
            if ((initTable == true)) {
                if ((this.tableQuantLimit != null)) {
                    this.tableQuantLimit.InitVars();
                }
            }
this.tableQWHist = ((QWHistDataTable)(base.Tables["QWHist"]));
            if ((initTable == true)) {
                if ((this.tableQWHist != null)) {
                    this.tableQWHist.InitVars();
                }
            }
this.tableReason = ((ReasonDataTable)(base.Tables["Reason"]));
            if ((initTable == true)) {
                if ((this.tableReason != null)) {
                    this.tableReason.InitVars();
                }
            }
this.tableReasonLate = ((ReasonLateDataTable)(base.Tables["ReasonLate"]));
            if ((initTable == true)) {
                if ((this.tableReasonLate != null)) {
                    this.tableReasonLate.InitVars();
                }
            }
this.tableRecRests = ((RecRestsDataTable)(base.Tables["RecRests"]));
            if ((initTable == true)) {
                if ((this.tableRecRests != null)) {
                    this.tableRecRests.InitVars();
                }
            }
this.tableReferences = ((ReferencesDataTable)(base.Tables["References"]));
            if ((initTable == true)) {
                if ((this.tableReferences != null)) {
                    this.tableReferences.InitVars();
                }
            }
this.tableRequestHead = ((RequestHeadDataTable)(base.Tables["RequestHead"]));
            if ((initTable == true)) {
                if ((this.tableRequestHead != null)) {
                    this.tableRequestHead.InitVars();
                }
            }
this.tableRequestRow = ((RequestRowDataTable)(base.Tables["RequestRow"]));
            if ((initTable == true)) {
                if ((this.tableRequestRow != null)) {
                    this.tableRequestRow.InitVars();
                }
            }
this.tableRests = ((RestsDataTable)(base.Tables["Rests"]));
            if ((initTable == true)) {
                if ((this.tableRests != null)) {
                    this.tableRests.InitVars();
                }
            }
this.tableRGPGhead = ((RGPGheadDataTable)(base.Tables["RGPGhead"]));
            if ((initTable == true)) {
                if ((this.tableRGPGhead != null)) {
                    this.tableRGPGhead.InitVars();
                }
            }
this.tableRGPGRow = ((RGPGRowDataTable)(base.Tables["RGPGRow"]));
            if ((initTable == true)) {
                if ((this.tableRGPGRow != null)) {
                    this.tableRGPGRow.InitVars();
                }
            }
this.tableRights = ((RightsDataTable)(base.Tables["Rights"]));
            if ((initTable == true)) {
                if ((this.tableRights != null)) {
                    this.tableRights.InitVars();
                }
            }
this.tableRKO = ((RKODataTable)(base.Tables["RKO"]));
            if ((initTable == true)) {
                if ((this.tableRKO != null)) {
                    this.tableRKO.InitVars();
                }
            }
this.tableRNBPHead = ((RNBPHeadDataTable)(base.Tables["RNBPHead"]));
            if ((initTable == true)) {
                if ((this.tableRNBPHead != null)) {
                    this.tableRNBPHead.InitVars();
                }
            }
this.tableRNBProw = ((RNBProwDataTable)(base.Tables["RNBProw"]));
            if ((initTable == true)) {
                if ((this.tableRNBProw != null)) {
                    this.tableRNBProw.InitVars();
                }
            }
this.tableRouteDay = ((RouteDayDataTable)(base.Tables["RouteDay"]));
            if ((initTable == true)) {
                if ((this.tableRouteDay != null)) {
                    this.tableRouteDay.InitVars();
                }
            }
this.tableRouteDayHist = ((RouteDayHistDataTable)(base.Tables["RouteDayHist"]));
            if ((initTable == true)) {
                if ((this.tableRouteDayHist != null)) {
                    this.tableRouteDayHist.InitVars();
                }
            }
this.tableRPTOHead = ((RPTOHeadDataTable)(base.Tables["RPTOHead"]));
            if ((initTable == true)) {
                if ((this.tableRPTOHead != null)) {
                    this.tableRPTOHead.InitVars();
                }
            }
this.tableRPTORow = ((RPTORowDataTable)(base.Tables["RPTORow"]));
            if ((initTable == true)) {
                if ((this.tableRPTORow != null)) {
                    this.tableRPTORow.InitVars();
                }
            }
this.tableSaleCond = ((SaleCondDataTable)(base.Tables["SaleCond"]));
            if ((initTable == true)) {
                if ((this.tableSaleCond != null)) {
                    this.tableSaleCond.InitVars();
                }
            }
this.tableSaler = ((SalerDataTable)(base.Tables["Saler"]));
            if ((initTable == true)) {
                if ((this.tableSaler != null)) {
                    this.tableSaler.InitVars();
                }
            }
this.tableSampleLog = ((SampleLogDataTable)(base.Tables["SampleLog"]));
            if ((initTable == true)) {
                if ((this.tableSampleLog != null)) {
                    this.tableSampleLog.InitVars();
                }
            }
this.tableStartEndHead = ((StartEndHeadDataTable)(base.Tables["StartEndHead"]));
            if ((initTable == true)) {
                if ((this.tableStartEndHead != null)) {
                    this.tableStartEndHead.InitVars();
                }
            }
this.tableStorageRests = ((StorageRestsDataTable)(base.Tables["StorageRests"]));
            if ((initTable == true)) {
                if ((this.tableStorageRests != null)) {
                    this.tableStorageRests.InitVars();
                }
            }
this.tableStore = ((StoreDataTable)(base.Tables["Store"]));
            if ((initTable == true)) {
                if ((this.tableStore != null)) {
                    this.tableStore.InitVars();
                }
            }
this.tableTask = ((TaskDataTable)(base.Tables["Task"]));
            if ((initTable == true)) {
                if ((this.tableTask != null)) {
                    this.tableTask.InitVars();
                }
            }
this.tableTaskIssue = ((TaskIssueDataTable)(base.Tables["TaskIssue"]));
            if ((initTable == true)) {
                if ((this.tableTaskIssue != null)) {
                    this.tableTaskIssue.InitVars();
                }
            }
this.tableTaskType = ((TaskTypeDataTable)(base.Tables["TaskType"]));
            if ((initTable == true)) {
                if ((this.tableTaskType != null)) {
                    this.tableTaskType.InitVars();
                }
            }
this.tableTreates = ((TreatesDataTable)(base.Tables["Treates"]));
            if ((initTable == true)) {
                if ((this.tableTreates != null)) {
                    this.tableTreates.InitVars();
                }
            }
this.tableType = ((TypeDataTable)(base.Tables["Type"]));
            if ((initTable == true)) {
                if ((this.tableType != null)) {
                    this.tableType.InitVars();
                }
            }
this.tableUnit = ((UnitDataTable)(base.Tables["Unit"]));
            if ((initTable == true)) {
                if ((this.tableUnit != null)) {
                    this.tableUnit.InitVars();
                }
            }
this.tableUnitName = ((UnitNameDataTable)(base.Tables["UnitName"]));
            if ((initTable == true)) {
                if ((this.tableUnitName != null)) {
                    this.tableUnitName.InitVars();
                }
            }
this.tableUploadedDoc = ((UploadedDocDataTable)(base.Tables["UploadedDoc"]));
            if ((initTable == true)) {
                if ((this.tableUploadedDoc != null)) {
                    this.tableUploadedDoc.InitVars();
                }
            }
this.tableValName = ((ValNameDataTable)(base.Tables["ValName"]));
            if ((initTable == true)) {
                if ((this.tableValName != null)) {
                    this.tableValName.InitVars();
                }
            }
this.tableVisitDateAdd = ((VisitDateAddDataTable)(base.Tables["VisitDateAdd"]));
            if ((initTable == true)) {
                if ((this.tableVisitDateAdd != null)) {
                    this.tableVisitDateAdd.InitVars();
                }
            }
this.tableWeightGoods = ((WeightGoodsDataTable)(base.Tables["WeightGoods"]));
            if ((initTable == true)) {
                if ((this.tableWeightGoods != null)) {
                    this.tableWeightGoods.InitVars();
                }
            }
this.tableWorkday = ((WorkdayDataTable)(base.Tables["Workday"]));
            if ((initTable == true)) {
                if ((this.tableWorkday != null)) {
                    this.tableWorkday.InitVars();
                }
            }
this.tableWorkdayTask = ((WorkdayTaskDataTable)(base.Tables["WorkdayTask"]));
            if ((initTable == true)) {
                if ((this.tableWorkdayTask != null)) {
                    this.tableWorkdayTask.InitVars();
                }
            }
this.tableUploadTables = ((UploadTablesDataTable)(base.Tables["UploadTables"]));
            if ((initTable == true)) {
                if ((this.tableUploadTables != null)) {
                    this.tableUploadTables.InitVars();
                }
            }
this.tableAdvertRow = ((AdvertRowDataTable)(base.Tables["AdvertRow"]));
            if ((initTable == true)) {
                if ((this.tableAdvertRow != null)) {
                    this.tableAdvertRow.InitVars();
                }
            }
this.tableFilterGoods = ((FilterGoodsDataTable)(base.Tables["FilterGoods"]));
            if ((initTable == true)) {
                if ((this.tableFilterGoods != null)) {
                    this.tableFilterGoods.InitVars();
                }
            }
this.tableFormBuyer = ((FormBuyerDataTable)(base.Tables["FormBuyer"]));
            if ((initTable == true)) {
                if ((this.tableFormBuyer != null)) {
                    this.tableFormBuyer.InitVars();
                }
            }
this.tablePKORow = ((PKORowDataTable)(base.Tables["PKORow"]));
            if ((initTable == true)) {
                if ((this.tablePKORow != null)) {
                    this.tablePKORow.InitVars();
                }
            }
this.tableActionLog = ((ActionLogDataTable)(base.Tables["ActionLog"]));
            if ((initTable == true)) {
                if ((this.tableActionLog != null)) {
                    this.tableActionLog.InitVars();
                }
            }
        }
    }
}

#pragma warning restore 1591
