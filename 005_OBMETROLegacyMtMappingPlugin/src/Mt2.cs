namespace OBMETRO.LegacyMtMappingPlugin {
    using System.Data;
    using System.Xml.Serialization;
    public partial class Mt2 : System.Data.DataSet {
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private void InitClass() {
            this.DataSetName = "Mt2";
            this.Prefix = "";
            this.Namespace = "http://tempuri.org/Mt2.xsd";
            this.EnforceConstraints = true;
            this.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            this.tableAddInfoBP = new AddInfoBPDataTable();
            base.Tables.Add(this.tableAddInfoBP);
            this.tableAddInfoFacing = new AddInfoFacingDataTable();
            base.Tables.Add(this.tableAddInfoFacing);
            this.tableAdvertHead = new AdvertHeadDataTable();
            base.Tables.Add(this.tableAdvertHead);
            this.tableAgentsInfo = new AgentsInfoDataTable();
            base.Tables.Add(this.tableAgentsInfo);
            this.tableAssMin = new AssMinDataTable();
            base.Tables.Add(this.tableAssMin);
            this.tableAttributes = new AttributesDataTable();
            base.Tables.Add(this.tableAttributes);
            this.tableAttrNames = new AttrNamesDataTable();
            base.Tables.Add(this.tableAttrNames);
            this.tableBarCode = new BarCodeDataTable();
            base.Tables.Add(this.tableBarCode);
            this.tableBPComment = new BPCommentDataTable();
            base.Tables.Add(this.tableBPComment);
            this.tableBuksLog = new BuksLogDataTable();
            base.Tables.Add(this.tableBuksLog);
            this.tableBuyer = new BuyerDataTable();
            base.Tables.Add(this.tableBuyer);
            this.tableBuypoint = new BuypointDataTable();
            base.Tables.Add(this.tableBuypoint);
            this.tableBuypointClassifier = new BuypointClassifierDataTable();
            base.Tables.Add(this.tableBuypointClassifier);
            this.tableBuypointFilterZones = new BuypointFilterZonesDataTable();
            base.Tables.Add(this.tableBuypointFilterZones);
            this.tableBuyPointOrder = new BuyPointOrderDataTable();
            base.Tables.Add(this.tableBuyPointOrder);
            this.tableBuyPointRests = new BuyPointRestsDataTable();
            base.Tables.Add(this.tableBuyPointRests);
            this.tableBuyPointSC = new BuyPointSCDataTable();
            base.Tables.Add(this.tableBuyPointSC);
            this.tableCAAInfo = new CAAInfoDataTable();
            base.Tables.Add(this.tableCAAInfo);
            this.tableChangedPrice = new ChangedPriceDataTable();
            base.Tables.Add(this.tableChangedPrice);
            this.tableclass = new classDataTable();
            base.Tables.Add(this.tableclass);
            this.tableClassifier = new ClassifierDataTable();
            base.Tables.Add(this.tableClassifier);
            this.tableClassifierName = new ClassifierNameDataTable();
            base.Tables.Add(this.tableClassifierName);
            this.tableClausChrg = new ClausChrgDataTable();
            base.Tables.Add(this.tableClausChrg);
            this.tableComment = new CommentDataTable();
            base.Tables.Add(this.tableComment);
            this.tableCountry = new CountryDataTable();
            base.Tables.Add(this.tableCountry);
            this.tableDDR = new DDRDataTable();
            base.Tables.Add(this.tableDDR);
            this.tabledebts = new debtsDataTable();
            base.Tables.Add(this.tabledebts);
            this.tableDeclar = new DeclarDataTable();
            base.Tables.Add(this.tableDeclar);
            this.tableDesignStatus = new DesignStatusDataTable();
            base.Tables.Add(this.tableDesignStatus);
            this.tableDiscounts = new DiscountsDataTable();
            base.Tables.Add(this.tableDiscounts);
            this.tableDistribNet = new DistribNetDataTable();
            base.Tables.Add(this.tableDistribNet);
            this.tableDistributor = new DistributorDataTable();
            base.Tables.Add(this.tableDistributor);
            this.tableDoc = new DocDataTable();
            base.Tables.Add(this.tableDoc);
            this.tableDocAttrs = new DocAttrsDataTable();
            base.Tables.Add(this.tableDocAttrs);
            this.tableDocFirst = new DocFirstDataTable();
            base.Tables.Add(this.tableDocFirst);
            this.tableDRPTOHead = new DRPTOHeadDataTable();
            base.Tables.Add(this.tableDRPTOHead);
            this.tableDRPTORow = new DRPTORowDataTable();
            base.Tables.Add(this.tableDRPTORow);
            this.tableEventLog = new EventLogDataTable();
            base.Tables.Add(this.tableEventLog);
            this.tableExcludedFilters = new ExcludedFiltersDataTable();
            base.Tables.Add(this.tableExcludedFilters);
            this.tableExtraWttpAddress = new ExtraWttpAddressDataTable();
            base.Tables.Add(this.tableExtraWttpAddress);
            this.tableFacing = new FacingDataTable();
            base.Tables.Add(this.tableFacing);
            this.tableFBDebts = new FBDebtsDataTable();
            base.Tables.Add(this.tableFBDebts);
            this.tableFilterBuyPoint = new FilterBuyPointDataTable();
            base.Tables.Add(this.tableFilterBuyPoint);
            this.tableFilters = new FiltersDataTable();
            base.Tables.Add(this.tableFilters);
            this.tableFilterTypes = new FilterTypesDataTable();
            base.Tables.Add(this.tableFilterTypes);
            this.tableGoodCategories = new GoodCategoriesDataTable();
            base.Tables.Add(this.tableGoodCategories);
            this.tableGoodNetBuyPoint = new GoodNetBuyPointDataTable();
            base.Tables.Add(this.tableGoodNetBuyPoint);
            this.tableGoods = new GoodsDataTable();
            base.Tables.Add(this.tableGoods);
            this.tableGPSLog = new GPSLogDataTable();
            base.Tables.Add(this.tableGPSLog);
            this.tableGroupGoods = new GroupGoodsDataTable();
            base.Tables.Add(this.tableGroupGoods);
            this.tableGroupUnits = new GroupUnitsDataTable();
            base.Tables.Add(this.tableGroupUnits);
            this.tableIndPrice = new IndPriceDataTable();
            base.Tables.Add(this.tableIndPrice);
            this.tableInfo = new InfoDataTable();
            base.Tables.Add(this.tableInfo);
            this.tableIntBPGroups = new IntBPGroupsDataTable();
            base.Tables.Add(this.tableIntBPGroups);
            this.tableIntBPTypes = new IntBPTypesDataTable();
            base.Tables.Add(this.tableIntBPTypes);
            this.tableIntDescriptions = new IntDescriptionsDataTable();
            base.Tables.Add(this.tableIntDescriptions);
            this.tableIntDocHead = new IntDocHeadDataTable();
            base.Tables.Add(this.tableIntDocHead);
            this.tableIntDocRow = new IntDocRowDataTable();
            base.Tables.Add(this.tableIntDocRow);
            this.tableIntEnum = new IntEnumDataTable();
            base.Tables.Add(this.tableIntEnum);
            this.tableInterrogations = new InterrogationsDataTable();
            base.Tables.Add(this.tableInterrogations);
            this.tableIntGroups = new IntGroupsDataTable();
            base.Tables.Add(this.tableIntGroups);
            this.tableIntHistory = new IntHistoryDataTable();
            base.Tables.Add(this.tableIntHistory);
            this.tableIntInfo = new IntInfoDataTable();
            base.Tables.Add(this.tableIntInfo);
            this.tableIntQuestions = new IntQuestionsDataTable();
            base.Tables.Add(this.tableIntQuestions);
            this.tableIntRefTables = new IntRefTablesDataTable();
            base.Tables.Add(this.tableIntRefTables);
            this.tableIntSubjects = new IntSubjectsDataTable();
            base.Tables.Add(this.tableIntSubjects);
            this.tableIntTopics = new IntTopicsDataTable();
            base.Tables.Add(this.tableIntTopics);
            this.tableLastOrders = new LastOrdersDataTable();
            base.Tables.Add(this.tableLastOrders);
            this.tableLastSales = new LastSalesDataTable();
            base.Tables.Add(this.tableLastSales);
            this.tableMerchCalc = new MerchCalcDataTable();
            base.Tables.Add(this.tableMerchCalc);
            this.tableMerchHead = new MerchHeadDataTable();
            base.Tables.Add(this.tableMerchHead);
            this.tableMerchRow = new MerchRowDataTable();
            base.Tables.Add(this.tableMerchRow);
            this.tableMessages = new MessagesDataTable();
            base.Tables.Add(this.tableMessages);
            this.tableMol = new MolDataTable();
            base.Tables.Add(this.tableMol);
            this.tableMoneyReq = new MoneyReqDataTable();
            base.Tables.Add(this.tableMoneyReq);
            this.tableOrderHead = new OrderHeadDataTable();
            base.Tables.Add(this.tableOrderHead);
            this.tableOrderRow = new OrderRowDataTable();
            base.Tables.Add(this.tableOrderRow);
            this.tableOutercodes = new OutercodesDataTable();
            base.Tables.Add(this.tableOutercodes);
            this.tablePdaInfo = new PdaInfoDataTable();
            base.Tables.Add(this.tablePdaInfo);
            this.tablePhones = new PhonesDataTable();
            base.Tables.Add(this.tablePhones);
            this.tablePhotohead = new PhotoheadDataTable();
            base.Tables.Add(this.tablePhotohead);
            this.tablePhotoObjects = new PhotoObjectsDataTable();
            base.Tables.Add(this.tablePhotoObjects);
            this.tablePhotorow = new PhotorowDataTable();
            base.Tables.Add(this.tablePhotorow);
            this.tablePhotos = new PhotosDataTable();
            base.Tables.Add(this.tablePhotos);
            this.tablePkoHead = new PkoHeadDataTable();
            base.Tables.Add(this.tablePkoHead);
            this.tablePlan = new PlanDataTable();
            base.Tables.Add(this.tablePlan);
            this.tablePlanPeriods = new PlanPeriodsDataTable();
            base.Tables.Add(this.tablePlanPeriods);
            this.tablePredefAttrs = new PredefAttrsDataTable();
            base.Tables.Add(this.tablePredefAttrs);
            this.tablePriceList = new PriceListDataTable();
            base.Tables.Add(this.tablePriceList);
            this.tablePriceType = new PriceTypeDataTable();
            base.Tables.Add(this.tablePriceType);
            this.tablePriceTypeZone = new PriceTypeZoneDataTable();
            base.Tables.Add(this.tablePriceTypeZone);
            this.tableprnDoc = new prnDocDataTable();
            base.Tables.Add(this.tableprnDoc);
            this.tableQuantLimit = new QuantLimitDataTable();
            base.Tables.Add(this.tableQuantLimit);
            this.tableQWHist = new QWHistDataTable();
            base.Tables.Add(this.tableQWHist);
            this.tableReason = new ReasonDataTable();
            base.Tables.Add(this.tableReason);
            this.tableReasonLate = new ReasonLateDataTable();
            base.Tables.Add(this.tableReasonLate);
            this.tableRecRests = new RecRestsDataTable();
            base.Tables.Add(this.tableRecRests);
            this.tableReferences = new ReferencesDataTable();
            base.Tables.Add(this.tableReferences);
            this.tableRequestHead = new RequestHeadDataTable();
            base.Tables.Add(this.tableRequestHead);
            this.tableRequestRow = new RequestRowDataTable();
            base.Tables.Add(this.tableRequestRow);
            this.tableRests = new RestsDataTable();
            base.Tables.Add(this.tableRests);
            this.tableRGPGhead = new RGPGheadDataTable();
            base.Tables.Add(this.tableRGPGhead);
            this.tableRGPGRow = new RGPGRowDataTable();
            base.Tables.Add(this.tableRGPGRow);
            this.tableRights = new RightsDataTable();
            base.Tables.Add(this.tableRights);
            this.tableRKO = new RKODataTable();
            base.Tables.Add(this.tableRKO);
            this.tableRNBPHead = new RNBPHeadDataTable();
            base.Tables.Add(this.tableRNBPHead);
            this.tableRNBProw = new RNBProwDataTable();
            base.Tables.Add(this.tableRNBProw);
            this.tableRouteDay = new RouteDayDataTable();
            base.Tables.Add(this.tableRouteDay);
            this.tableRouteDayHist = new RouteDayHistDataTable();
            base.Tables.Add(this.tableRouteDayHist);
            this.tableRPTOHead = new RPTOHeadDataTable();
            base.Tables.Add(this.tableRPTOHead);
            this.tableRPTORow = new RPTORowDataTable();
            base.Tables.Add(this.tableRPTORow);
            this.tableSaleCond = new SaleCondDataTable();
            base.Tables.Add(this.tableSaleCond);
            this.tableSaler = new SalerDataTable();
            base.Tables.Add(this.tableSaler);
            this.tableSampleLog = new SampleLogDataTable();
            base.Tables.Add(this.tableSampleLog);
            this.tableStartEndHead = new StartEndHeadDataTable();
            base.Tables.Add(this.tableStartEndHead);
            this.tableStorageRests = new StorageRestsDataTable();
            base.Tables.Add(this.tableStorageRests);
            this.tableStore = new StoreDataTable();
            base.Tables.Add(this.tableStore);
            this.tableTask = new TaskDataTable();
            base.Tables.Add(this.tableTask);
            this.tableTaskIssue = new TaskIssueDataTable();
            base.Tables.Add(this.tableTaskIssue);
            this.tableTaskType = new TaskTypeDataTable();
            base.Tables.Add(this.tableTaskType);
            this.tableTreates = new TreatesDataTable();
            base.Tables.Add(this.tableTreates);
            this.tableType = new TypeDataTable();
            base.Tables.Add(this.tableType);
            this.tableUnit = new UnitDataTable();
            base.Tables.Add(this.tableUnit);
            this.tableUnitName = new UnitNameDataTable();
            base.Tables.Add(this.tableUnitName);
            this.tableUploadedDoc = new UploadedDocDataTable();
            base.Tables.Add(this.tableUploadedDoc);
            this.tableValName = new ValNameDataTable();
            base.Tables.Add(this.tableValName);
            this.tableVisitDateAdd = new VisitDateAddDataTable();
            base.Tables.Add(this.tableVisitDateAdd);
            this.tableWeightGoods = new WeightGoodsDataTable();
            base.Tables.Add(this.tableWeightGoods);
            this.tableWorkday = new WorkdayDataTable();
            base.Tables.Add(this.tableWorkday);
            this.tableWorkdayTask = new WorkdayTaskDataTable();
            base.Tables.Add(this.tableWorkdayTask);
            this.tableUploadTables = new UploadTablesDataTable();
            base.Tables.Add(this.tableUploadTables);
            this.tableAdvertRow = new AdvertRowDataTable();
            base.Tables.Add(this.tableAdvertRow);
            this.tableFilterGoods = new FilterGoodsDataTable();
            base.Tables.Add(this.tableFilterGoods);
            this.tableFormBuyer = new FormBuyerDataTable();
            base.Tables.Add(this.tableFormBuyer);
            this.tablePKORow = new PKORowDataTable();
            base.Tables.Add(this.tablePKORow);
            this.tableActionLog = new ActionLogDataTable();
            base.Tables.Add(this.tableActionLog);
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeAddInfoBP() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeAddInfoFacing() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeAdvertHead() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeAgentsInfo() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeAssMin() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeAttributes() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeAttrNames() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeBarCode() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeBPComment() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeBuksLog() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeBuyer() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeBuypoint() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeBuypointClassifier() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeBuypointFilterZones() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeBuyPointOrder() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeBuyPointRests() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeBuyPointSC() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeCAAInfo() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeChangedPrice() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerialize_class() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeClassifier() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeClassifierName() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeClausChrg() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeComment() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeCountry() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeDDR() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializedebts() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeDeclar() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeDesignStatus() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeDiscounts() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeDistribNet() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeDistributor() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeDoc() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeDocAttrs() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeDocFirst() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeDRPTOHead() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeDRPTORow() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeEventLog() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeExcludedFilters() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeExtraWttpAddress() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeFacing() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeFBDebts() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeFilterBuyPoint() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeFilters() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeFilterTypes() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeGoodCategories() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeGoodNetBuyPoint() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeGoods() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeGPSLog() {
            return false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeGroupGoods() {
            return false;
        }
    }
}
