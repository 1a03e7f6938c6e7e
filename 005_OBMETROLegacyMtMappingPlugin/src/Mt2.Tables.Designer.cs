namespace OBMETRO.LegacyMtMappingPlugin {
    using System.Data;

    /// <summary>
    /// The typed tables of Mt2: each table the conversions use, with the columns they read and write
    /// (named and typed as the conversions use them); the other tables are made empty, by name.
    /// </summary>
    public partial class Mt2 {
        private void SchemaChanged(object sender, global::System.ComponentModel.CollectionChangeEventArgs e) {
            if (e.Action == global::System.ComponentModel.CollectionChangeAction.Remove) {
                this.InitVars();
            }
        }

        public BuyerDataTable Buyer { get { return this.tableBuyer; } }
        public BuypointDataTable Buypoint { get { return this.tableBuypoint; } }
        public BuyPointOrderDataTable BuyPointOrder { get { return this.tableBuyPointOrder; } }
        public ClassifierDataTable Classifier { get { return this.tableClassifier; } }
        public ClassifierNameDataTable ClassifierName { get { return this.tableClassifierName; } }
        public CommentDataTable Comment { get { return this.tableComment; } }
        public CountryDataTable Country { get { return this.tableCountry; } }
        public DDRDataTable DDR { get { return this.tableDDR; } }
        public debtsDataTable debts { get { return this.tabledebts; } }
        public DistribNetDataTable DistribNet { get { return this.tableDistribNet; } }
        public DistributorDataTable Distributor { get { return this.tableDistributor; } }
        public DocDataTable Doc { get { return this.tableDoc; } }
        public GoodsDataTable Goods { get { return this.tableGoods; } }
        public GPSLogDataTable GPSLog { get { return this.tableGPSLog; } }
        public GroupGoodsDataTable GroupGoods { get { return this.tableGroupGoods; } }
        public IndPriceDataTable IndPrice { get { return this.tableIndPrice; } }
        public InfoDataTable Info { get { return this.tableInfo; } }
        public MerchHeadDataTable MerchHead { get { return this.tableMerchHead; } }
        public MerchRowDataTable MerchRow { get { return this.tableMerchRow; } }
        public MessagesDataTable Messages { get { return this.tableMessages; } }
        public OrderHeadDataTable OrderHead { get { return this.tableOrderHead; } }
        public OrderRowDataTable OrderRow { get { return this.tableOrderRow; } }
        public PkoHeadDataTable PkoHead { get { return this.tablePkoHead; } }
        public PriceListDataTable PriceList { get { return this.tablePriceList; } }
        public PriceTypeDataTable PriceType { get { return this.tablePriceType; } }
        public QuantLimitDataTable QuantLimit { get { return this.tableQuantLimit; } }
        public QWHistDataTable QWHist { get { return this.tableQWHist; } }
        public RightsDataTable Rights { get { return this.tableRights; } }
        public RNBPHeadDataTable RNBPHead { get { return this.tableRNBPHead; } }
        public RNBProwDataTable RNBProw { get { return this.tableRNBProw; } }
        public RouteDayDataTable RouteDay { get { return this.tableRouteDay; } }
        public RPTOHeadDataTable RPTOHead { get { return this.tableRPTOHead; } }
        public RPTORowDataTable RPTORow { get { return this.tableRPTORow; } }
        public SaleCondDataTable SaleCond { get { return this.tableSaleCond; } }
        public SalerDataTable Saler { get { return this.tableSaler; } }
        public StorageRestsDataTable StorageRests { get { return this.tableStorageRests; } }
        public StoreDataTable Store { get { return this.tableStore; } }
        public TreatesDataTable Treates { get { return this.tableTreates; } }
        public TypeDataTable Type { get { return this.tableType; } }
        public UnitDataTable Unit { get { return this.tableUnit; } }
        public UnitNameDataTable UnitName { get { return this.tableUnitName; } }
        public WeightGoodsDataTable WeightGoods { get { return this.tableWeightGoods; } }
        public FormBuyerDataTable FormBuyer { get { return this.tableFormBuyer; } }
        public PKORowDataTable PKORow { get { return this.tablePKORow; } }
        public ActionLogDataTable ActionLog { get { return this.tableActionLog; } }

        public partial class AddInfoBPDataTable : MtDataTable<DataRow> { public AddInfoBPDataTable() : base("AddInfoBP") { } internal AddInfoBPDataTable(DataTable table) : base(table) { } }
        public partial class AddInfoFacingDataTable : MtDataTable<DataRow> { public AddInfoFacingDataTable() : base("AddInfoFacing") { } internal AddInfoFacingDataTable(DataTable table) : base(table) { } }
        public partial class AdvertHeadDataTable : MtDataTable<DataRow> { public AdvertHeadDataTable() : base("AdvertHead") { } internal AdvertHeadDataTable(DataTable table) : base(table) { } }
        public partial class AgentsInfoDataTable : MtDataTable<DataRow> { public AgentsInfoDataTable() : base("AgentsInfo") { } internal AgentsInfoDataTable(DataTable table) : base(table) { } }
        public partial class AssMinDataTable : MtDataTable<DataRow> { public AssMinDataTable() : base("AssMin") { } internal AssMinDataTable(DataTable table) : base(table) { } }
        public partial class AttributesDataTable : MtDataTable<DataRow> { public AttributesDataTable() : base("Attributes") { } internal AttributesDataTable(DataTable table) : base(table) { } }
        public partial class AttrNamesDataTable : MtDataTable<DataRow> { public AttrNamesDataTable() : base("AttrNames") { } internal AttrNamesDataTable(DataTable table) : base(table) { } }
        public partial class BarCodeDataTable : MtDataTable<DataRow> { public BarCodeDataTable() : base("BarCode") { } internal BarCodeDataTable(DataTable table) : base(table) { } }
        public partial class BPCommentDataTable : MtDataTable<DataRow> { public BPCommentDataTable() : base("BPComment") { } internal BPCommentDataTable(DataTable table) : base(table) { } }
        public partial class BuksLogDataTable : MtDataTable<DataRow> { public BuksLogDataTable() : base("BuksLog") { } internal BuksLogDataTable(DataTable table) : base(table) { } }
        public partial class BuypointClassifierDataTable : MtDataTable<DataRow> { public BuypointClassifierDataTable() : base("BuypointClassifier") { } internal BuypointClassifierDataTable(DataTable table) : base(table) { } }
        public partial class BuypointFilterZonesDataTable : MtDataTable<DataRow> { public BuypointFilterZonesDataTable() : base("BuypointFilterZones") { } internal BuypointFilterZonesDataTable(DataTable table) : base(table) { } }
        public partial class BuyPointRestsDataTable : MtDataTable<DataRow> { public BuyPointRestsDataTable() : base("BuyPointRests") { } internal BuyPointRestsDataTable(DataTable table) : base(table) { } }
        public partial class BuyPointSCDataTable : MtDataTable<DataRow> { public BuyPointSCDataTable() : base("BuyPointSC") { } internal BuyPointSCDataTable(DataTable table) : base(table) { } }
        public partial class CAAInfoDataTable : MtDataTable<DataRow> { public CAAInfoDataTable() : base("CAAInfo") { } internal CAAInfoDataTable(DataTable table) : base(table) { } }
        public partial class ChangedPriceDataTable : MtDataTable<DataRow> { public ChangedPriceDataTable() : base("ChangedPrice") { } internal ChangedPriceDataTable(DataTable table) : base(table) { } }
        public partial class classDataTable : MtDataTable<DataRow> { public classDataTable() : base("class") { } internal classDataTable(DataTable table) : base(table) { } }
        public partial class ClausChrgDataTable : MtDataTable<DataRow> { public ClausChrgDataTable() : base("ClausChrg") { } internal ClausChrgDataTable(DataTable table) : base(table) { } }
        public partial class DeclarDataTable : MtDataTable<DataRow> { public DeclarDataTable() : base("Declar") { } internal DeclarDataTable(DataTable table) : base(table) { } }
        public partial class DesignStatusDataTable : MtDataTable<DataRow> { public DesignStatusDataTable() : base("DesignStatus") { } internal DesignStatusDataTable(DataTable table) : base(table) { } }
        public partial class DiscountsDataTable : MtDataTable<DataRow> { public DiscountsDataTable() : base("Discounts") { } internal DiscountsDataTable(DataTable table) : base(table) { } }
        public partial class DocAttrsDataTable : MtDataTable<DataRow> { public DocAttrsDataTable() : base("DocAttrs") { } internal DocAttrsDataTable(DataTable table) : base(table) { } }
        public partial class DocFirstDataTable : MtDataTable<DataRow> { public DocFirstDataTable() : base("DocFirst") { } internal DocFirstDataTable(DataTable table) : base(table) { } }
        public partial class DRPTOHeadDataTable : MtDataTable<DataRow> { public DRPTOHeadDataTable() : base("DRPTOHead") { } internal DRPTOHeadDataTable(DataTable table) : base(table) { } }
        public partial class DRPTORowDataTable : MtDataTable<DataRow> { public DRPTORowDataTable() : base("DRPTORow") { } internal DRPTORowDataTable(DataTable table) : base(table) { } }
        public partial class EventLogDataTable : MtDataTable<DataRow> { public EventLogDataTable() : base("EventLog") { } internal EventLogDataTable(DataTable table) : base(table) { } }
        public partial class ExcludedFiltersDataTable : MtDataTable<DataRow> { public ExcludedFiltersDataTable() : base("ExcludedFilters") { } internal ExcludedFiltersDataTable(DataTable table) : base(table) { } }
        public partial class ExtraWttpAddressDataTable : MtDataTable<DataRow> { public ExtraWttpAddressDataTable() : base("ExtraWttpAddress") { } internal ExtraWttpAddressDataTable(DataTable table) : base(table) { } }
        public partial class FacingDataTable : MtDataTable<DataRow> { public FacingDataTable() : base("Facing") { } internal FacingDataTable(DataTable table) : base(table) { } }
        public partial class FBDebtsDataTable : MtDataTable<DataRow> { public FBDebtsDataTable() : base("FBDebts") { } internal FBDebtsDataTable(DataTable table) : base(table) { } }
        public partial class FilterBuyPointDataTable : MtDataTable<DataRow> { public FilterBuyPointDataTable() : base("FilterBuyPoint") { } internal FilterBuyPointDataTable(DataTable table) : base(table) { } }
        public partial class FiltersDataTable : MtDataTable<DataRow> { public FiltersDataTable() : base("Filters") { } internal FiltersDataTable(DataTable table) : base(table) { } }
        public partial class FilterTypesDataTable : MtDataTable<DataRow> { public FilterTypesDataTable() : base("FilterTypes") { } internal FilterTypesDataTable(DataTable table) : base(table) { } }
        public partial class GoodCategoriesDataTable : MtDataTable<DataRow> { public GoodCategoriesDataTable() : base("GoodCategories") { } internal GoodCategoriesDataTable(DataTable table) : base(table) { } }
        public partial class GoodNetBuyPointDataTable : MtDataTable<DataRow> { public GoodNetBuyPointDataTable() : base("GoodNetBuyPoint") { } internal GoodNetBuyPointDataTable(DataTable table) : base(table) { } }
        public partial class GroupUnitsDataTable : MtDataTable<DataRow> { public GroupUnitsDataTable() : base("GroupUnits") { } internal GroupUnitsDataTable(DataTable table) : base(table) { } }
        public partial class IntBPGroupsDataTable : MtDataTable<DataRow> { public IntBPGroupsDataTable() : base("IntBPGroups") { } internal IntBPGroupsDataTable(DataTable table) : base(table) { } }
        public partial class IntBPTypesDataTable : MtDataTable<DataRow> { public IntBPTypesDataTable() : base("IntBPTypes") { } internal IntBPTypesDataTable(DataTable table) : base(table) { } }
        public partial class IntDescriptionsDataTable : MtDataTable<DataRow> { public IntDescriptionsDataTable() : base("IntDescriptions") { } internal IntDescriptionsDataTable(DataTable table) : base(table) { } }
        public partial class IntDocHeadDataTable : MtDataTable<DataRow> { public IntDocHeadDataTable() : base("IntDocHead") { } internal IntDocHeadDataTable(DataTable table) : base(table) { } }
        public partial class IntDocRowDataTable : MtDataTable<DataRow> { public IntDocRowDataTable() : base("IntDocRow") { } internal IntDocRowDataTable(DataTable table) : base(table) { } }
        public partial class IntEnumDataTable : MtDataTable<DataRow> { public IntEnumDataTable() : base("IntEnum") { } internal IntEnumDataTable(DataTable table) : base(table) { } }
        public partial class InterrogationsDataTable : MtDataTable<DataRow> { public InterrogationsDataTable() : base("Interrogations") { } internal InterrogationsDataTable(DataTable table) : base(table) { } }
        public partial class IntGroupsDataTable : MtDataTable<DataRow> { public IntGroupsDataTable() : base("IntGroups") { } internal IntGroupsDataTable(DataTable table) : base(table) { } }
        public partial class IntHistoryDataTable : MtDataTable<DataRow> { public IntHistoryDataTable() : base("IntHistory") { } internal IntHistoryDataTable(DataTable table) : base(table) { } }
        public partial class IntInfoDataTable : MtDataTable<DataRow> { public IntInfoDataTable() : base("IntInfo") { } internal IntInfoDataTable(DataTable table) : base(table) { } }
        public partial class IntQuestionsDataTable : MtDataTable<DataRow> { public IntQuestionsDataTable() : base("IntQuestions") { } internal IntQuestionsDataTable(DataTable table) : base(table) { } }
        public partial class IntRefTablesDataTable : MtDataTable<DataRow> { public IntRefTablesDataTable() : base("IntRefTables") { } internal IntRefTablesDataTable(DataTable table) : base(table) { } }
        public partial class IntSubjectsDataTable : MtDataTable<DataRow> { public IntSubjectsDataTable() : base("IntSubjects") { } internal IntSubjectsDataTable(DataTable table) : base(table) { } }
        public partial class IntTopicsDataTable : MtDataTable<DataRow> { public IntTopicsDataTable() : base("IntTopics") { } internal IntTopicsDataTable(DataTable table) : base(table) { } }
        public partial class LastOrdersDataTable : MtDataTable<DataRow> { public LastOrdersDataTable() : base("LastOrders") { } internal LastOrdersDataTable(DataTable table) : base(table) { } }
        public partial class LastSalesDataTable : MtDataTable<DataRow> { public LastSalesDataTable() : base("LastSales") { } internal LastSalesDataTable(DataTable table) : base(table) { } }
        public partial class MerchCalcDataTable : MtDataTable<DataRow> { public MerchCalcDataTable() : base("MerchCalc") { } internal MerchCalcDataTable(DataTable table) : base(table) { } }
        public partial class MolDataTable : MtDataTable<DataRow> { public MolDataTable() : base("Mol") { } internal MolDataTable(DataTable table) : base(table) { } }
        public partial class MoneyReqDataTable : MtDataTable<DataRow> { public MoneyReqDataTable() : base("MoneyReq") { } internal MoneyReqDataTable(DataTable table) : base(table) { } }
        public partial class OutercodesDataTable : MtDataTable<DataRow> { public OutercodesDataTable() : base("Outercodes") { } internal OutercodesDataTable(DataTable table) : base(table) { } }
        public partial class PdaInfoDataTable : MtDataTable<DataRow> { public PdaInfoDataTable() : base("PdaInfo") { } internal PdaInfoDataTable(DataTable table) : base(table) { } }
        public partial class PhonesDataTable : MtDataTable<DataRow> { public PhonesDataTable() : base("Phones") { } internal PhonesDataTable(DataTable table) : base(table) { } }
        public partial class PhotoheadDataTable : MtDataTable<DataRow> { public PhotoheadDataTable() : base("Photohead") { } internal PhotoheadDataTable(DataTable table) : base(table) { } }
        public partial class PhotoObjectsDataTable : MtDataTable<DataRow> { public PhotoObjectsDataTable() : base("PhotoObjects") { } internal PhotoObjectsDataTable(DataTable table) : base(table) { } }
        public partial class PhotorowDataTable : MtDataTable<DataRow> { public PhotorowDataTable() : base("Photorow") { } internal PhotorowDataTable(DataTable table) : base(table) { } }
        public partial class PhotosDataTable : MtDataTable<DataRow> { public PhotosDataTable() : base("Photos") { } internal PhotosDataTable(DataTable table) : base(table) { } }
        public partial class PlanDataTable : MtDataTable<DataRow> { public PlanDataTable() : base("Plan") { } internal PlanDataTable(DataTable table) : base(table) { } }
        public partial class PlanPeriodsDataTable : MtDataTable<DataRow> { public PlanPeriodsDataTable() : base("PlanPeriods") { } internal PlanPeriodsDataTable(DataTable table) : base(table) { } }
        public partial class PredefAttrsDataTable : MtDataTable<DataRow> { public PredefAttrsDataTable() : base("PredefAttrs") { } internal PredefAttrsDataTable(DataTable table) : base(table) { } }
        public partial class PriceTypeZoneDataTable : MtDataTable<DataRow> { public PriceTypeZoneDataTable() : base("PriceTypeZone") { } internal PriceTypeZoneDataTable(DataTable table) : base(table) { } }
        public partial class prnDocDataTable : MtDataTable<DataRow> { public prnDocDataTable() : base("prnDoc") { } internal prnDocDataTable(DataTable table) : base(table) { } }
        public partial class ReasonDataTable : MtDataTable<DataRow> { public ReasonDataTable() : base("Reason") { } internal ReasonDataTable(DataTable table) : base(table) { } }
        public partial class ReasonLateDataTable : MtDataTable<DataRow> { public ReasonLateDataTable() : base("ReasonLate") { } internal ReasonLateDataTable(DataTable table) : base(table) { } }
        public partial class RecRestsDataTable : MtDataTable<DataRow> { public RecRestsDataTable() : base("RecRests") { } internal RecRestsDataTable(DataTable table) : base(table) { } }
        public partial class ReferencesDataTable : MtDataTable<DataRow> { public ReferencesDataTable() : base("References") { } internal ReferencesDataTable(DataTable table) : base(table) { } }
        public partial class RequestHeadDataTable : MtDataTable<DataRow> { public RequestHeadDataTable() : base("RequestHead") { } internal RequestHeadDataTable(DataTable table) : base(table) { } }
        public partial class RequestRowDataTable : MtDataTable<DataRow> { public RequestRowDataTable() : base("RequestRow") { } internal RequestRowDataTable(DataTable table) : base(table) { } }
        public partial class RestsDataTable : MtDataTable<DataRow> { public RestsDataTable() : base("Rests") { } internal RestsDataTable(DataTable table) : base(table) { } }
        public partial class RGPGheadDataTable : MtDataTable<DataRow> { public RGPGheadDataTable() : base("RGPGhead") { } internal RGPGheadDataTable(DataTable table) : base(table) { } }
        public partial class RGPGRowDataTable : MtDataTable<DataRow> { public RGPGRowDataTable() : base("RGPGRow") { } internal RGPGRowDataTable(DataTable table) : base(table) { } }
        public partial class RKODataTable : MtDataTable<DataRow> { public RKODataTable() : base("RKO") { } internal RKODataTable(DataTable table) : base(table) { } }
        public partial class RouteDayHistDataTable : MtDataTable<DataRow> { public RouteDayHistDataTable() : base("RouteDayHist") { } internal RouteDayHistDataTable(DataTable table) : base(table) { } }
        public partial class SampleLogDataTable : MtDataTable<DataRow> { public SampleLogDataTable() : base("SampleLog") { } internal SampleLogDataTable(DataTable table) : base(table) { } }
        public partial class StartEndHeadDataTable : MtDataTable<DataRow> { public StartEndHeadDataTable() : base("StartEndHead") { } internal StartEndHeadDataTable(DataTable table) : base(table) { } }
        public partial class TaskDataTable : MtDataTable<DataRow> { public TaskDataTable() : base("Task") { } internal TaskDataTable(DataTable table) : base(table) { } }
        public partial class TaskIssueDataTable : MtDataTable<DataRow> { public TaskIssueDataTable() : base("TaskIssue") { } internal TaskIssueDataTable(DataTable table) : base(table) { } }
        public partial class TaskTypeDataTable : MtDataTable<DataRow> { public TaskTypeDataTable() : base("TaskType") { } internal TaskTypeDataTable(DataTable table) : base(table) { } }
        public partial class UploadedDocDataTable : MtDataTable<DataRow> { public UploadedDocDataTable() : base("UploadedDoc") { } internal UploadedDocDataTable(DataTable table) : base(table) { } }
        public partial class ValNameDataTable : MtDataTable<DataRow> { public ValNameDataTable() : base("ValName") { } internal ValNameDataTable(DataTable table) : base(table) { } }
        public partial class VisitDateAddDataTable : MtDataTable<DataRow> { public VisitDateAddDataTable() : base("VisitDateAdd") { } internal VisitDateAddDataTable(DataTable table) : base(table) { } }
        public partial class WorkdayDataTable : MtDataTable<DataRow> { public WorkdayDataTable() : base("Workday") { } internal WorkdayDataTable(DataTable table) : base(table) { } }
        public partial class WorkdayTaskDataTable : MtDataTable<DataRow> { public WorkdayTaskDataTable() : base("WorkdayTask") { } internal WorkdayTaskDataTable(DataTable table) : base(table) { } }
        public partial class UploadTablesDataTable : MtDataTable<DataRow> { public UploadTablesDataTable() : base("UploadTables") { } internal UploadTablesDataTable(DataTable table) : base(table) { } }
        public partial class AdvertRowDataTable : MtDataTable<DataRow> { public AdvertRowDataTable() : base("AdvertRow") { } internal AdvertRowDataTable(DataTable table) : base(table) { } }
        public partial class FilterGoodsDataTable : MtDataTable<DataRow> { public FilterGoodsDataTable() : base("FilterGoods") { } internal FilterGoodsDataTable(DataTable table) : base(table) { } }

        public partial class BuyerDataTable : MtDataTable<BuyerRow> {
            public BuyerDataTable() : base("Buyer", "idBuyer", typeof(int), "Name", typeof(string),
                "Address", typeof(string), "INN", typeof(string)) {
                this.Columns["Name"].MaxLength = this.Columns["Address"].MaxLength = this.Columns["INN"].MaxLength = 255;
            }
            internal BuyerDataTable(DataTable table) : base(table) { }
            public BuyerRow NewBuyerRow() { return this.NewTypedRow(); }
            public void AddBuyerRow(BuyerRow row) { this.Rows.Add(row); }
        }

        public partial class BuyerRow : DataRow {
            internal BuyerRow(DataRowBuilder rb) : base(rb) { }
            public int idBuyer { get { return (int)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Address { get { return (string)this["Address"]; } set { this["Address"] = value; } }
            public string INN { get { return (string)this["INN"]; } set { this["INN"] = value; } }
            public bool IsAddressNull() { return this.IsNull("Address"); }
            public bool IsINNNull() { return this.IsNull("INN"); }
        }

        public partial class BuypointDataTable : MtDataTable<BuypointRow> {
            public BuypointDataTable() : base("Buypoint", "idBuyPoint", typeof(int), "idBuyer", typeof(int),
                "Name", typeof(string), "Address", typeof(string), "idType", typeof(int),
                "DebtsR", typeof(double), "MultyWeekRoute", typeof(int)) {
                this.Columns["Name"].MaxLength = this.Columns["Address"].MaxLength = 255;
            }
            internal BuypointDataTable(DataTable table) : base(table) { }
            public BuypointRow NewBuypointRow() { return this.NewTypedRow(); }
            public void AddBuypointRow(BuypointRow row) { this.Rows.Add(row); }
        }

        public partial class BuypointRow : DataRow {
            internal BuypointRow(DataRowBuilder rb) : base(rb) { }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int idBuyer { get { return (int)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Address { get { return (string)this["Address"]; } set { this["Address"] = value; } }
            public int idType { get { return (int)this["idType"]; } set { this["idType"] = value; } }
            public double DebtsR { get { return (double)this["DebtsR"]; } set { this["DebtsR"] = value; } }
            public int MultyWeekRoute { get { return (int)this["MultyWeekRoute"]; } set { this["MultyWeekRoute"] = value; } }
            public bool IsAddressNull() { return this.IsNull("Address"); }
        }

        public partial class BuyPointOrderDataTable : MtDataTable<BuyPointOrderRow> {
            public BuyPointOrderDataTable() : base("BuyPointOrder", "idBuyPoint", typeof(int),
                "NumDay", typeof(int), "Order", typeof(int), "VisitPlanned", typeof(global::System.DateTime)) { }
            internal BuyPointOrderDataTable(DataTable table) : base(table) { }
            public BuyPointOrderRow NewBuyPointOrderRow() { return this.NewTypedRow(); }
            public void AddBuyPointOrderRow(BuyPointOrderRow row) { this.Rows.Add(row); }
        }

        public partial class BuyPointOrderRow : DataRow {
            internal BuyPointOrderRow(DataRowBuilder rb) : base(rb) { }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int NumDay { get { return (int)this["NumDay"]; } set { this["NumDay"] = value; } }
            public int Order { get { return (int)this["Order"]; } set { this["Order"] = value; } }
            public global::System.DateTime VisitPlanned { get { return (global::System.DateTime)this["VisitPlanned"]; } set { this["VisitPlanned"] = value; } }
            public bool IsVisitPlannedNull() { return this.IsNull("VisitPlanned"); }
        }

        public partial class ClassifierDataTable : MtDataTable<ClassifierRow> {
            public ClassifierDataTable() : base("Classifier", "idClassifier", typeof(int),
                "idType", typeof(int), "Name", typeof(string)) {
                this.Columns["Name"].MaxLength = 255;
            }
            internal ClassifierDataTable(DataTable table) : base(table) { }
            public ClassifierRow NewClassifierRow() { return this.NewTypedRow(); }
            public void AddClassifierRow(ClassifierRow row) { this.Rows.Add(row); }
        }

        public partial class ClassifierRow : DataRow {
            internal ClassifierRow(DataRowBuilder rb) : base(rb) { }
            public int idClassifier { get { return (int)this["idClassifier"]; } set { this["idClassifier"] = value; } }
            public int idType { get { return (int)this["idType"]; } set { this["idType"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
        }

        public partial class ClassifierNameDataTable : MtDataTable<ClassifierNameRow> {
            public ClassifierNameDataTable() : base("ClassifierName", "idClassifierName", typeof(int),
                "CodeKey", typeof(string), "Name", typeof(string)) {
                this.Columns["CodeKey"].MaxLength = this.Columns["Name"].MaxLength = 255;
            }
            internal ClassifierNameDataTable(DataTable table) : base(table) { }
            public ClassifierNameRow NewClassifierNameRow() { return this.NewTypedRow(); }
            public void AddClassifierNameRow(ClassifierNameRow row) { this.Rows.Add(row); }
        }

        public partial class ClassifierNameRow : DataRow {
            internal ClassifierNameRow(DataRowBuilder rb) : base(rb) { }
            public int idClassifierName { get { return (int)this["idClassifierName"]; } set { this["idClassifierName"] = value; } }
            public string CodeKey { get { return (string)this["CodeKey"]; } set { this["CodeKey"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
        }

        public partial class CommentDataTable : MtDataTable<CommentRow> {
            public CommentDataTable() : base("Comment", "idComment", typeof(int), "Text", typeof(string)) {
                this.Columns["Text"].MaxLength = 255;
            }
            internal CommentDataTable(DataTable table) : base(table) { }
            public DataColumn TextColumn { get { return this.Columns["Text"]; } }
            public CommentRow NewCommentRow() { return this.NewTypedRow(); }
            public void AddCommentRow(CommentRow row) { this.Rows.Add(row); }
        }

        public partial class CommentRow : DataRow {
            internal CommentRow(DataRowBuilder rb) : base(rb) { }
            public int idComment { get { return (int)this["idComment"]; } set { this["idComment"] = value; } }
            public string Text { get { return (string)this["Text"]; } set { this["Text"] = value; } }
        }

        public partial class CountryDataTable : MtDataTable<CountryRow> {
            public CountryDataTable() : base("Country", "idCountry", typeof(int), "Name", typeof(string)) {
                this.Columns["Name"].MaxLength = 255;
            }
            internal CountryDataTable(DataTable table) : base(table) { }
            public CountryRow NewCountryRow() { return this.NewTypedRow(); }
            public void AddCountryRow(CountryRow row) { this.Rows.Add(row); }
        }

        public partial class CountryRow : DataRow {
            internal CountryRow(DataRowBuilder rb) : base(rb) { }
            public int idCountry { get { return (int)this["idCountry"]; } set { this["idCountry"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
        }

        public partial class DDRDataTable : MtDataTable<DDRRow> {
            public DDRDataTable() : base("DDR", "idDDR", typeof(int), "Name", typeof(string),
                "Code", typeof(string), "NameSV", typeof(string), "CodeSV", typeof(string),
                "idDistributor", typeof(int), "idStore", typeof(int),
                "BeginPoint", typeof(global::System.DateTime), "MultyWeekCount", typeof(int),
                "PrivatePers", typeof(int)) {
                this.Columns["Name"].MaxLength = this.Columns["Code"].MaxLength = this.Columns["NameSV"].MaxLength = this.Columns["CodeSV"].MaxLength = 255;
            }
            internal DDRDataTable(DataTable table) : base(table) { }
            public DDRRow NewDDRRow() { return this.NewTypedRow(); }
            public void AddDDRRow(DDRRow row) { this.Rows.Add(row); }
        }

        public partial class DDRRow : DataRow {
            internal DDRRow(DataRowBuilder rb) : base(rb) { }
            public int idDDR { get { return (int)this["idDDR"]; } set { this["idDDR"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Code { get { return (string)this["Code"]; } set { this["Code"] = value; } }
            public string NameSV { get { return (string)this["NameSV"]; } set { this["NameSV"] = value; } }
            public string CodeSV { get { return (string)this["CodeSV"]; } set { this["CodeSV"] = value; } }
            public int idDistributor { get { return (int)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public int idStore { get { return (int)this["idStore"]; } set { this["idStore"] = value; } }
            public global::System.DateTime BeginPoint { get { return (global::System.DateTime)this["BeginPoint"]; } set { this["BeginPoint"] = value; } }
            public int MultyWeekCount { get { return (int)this["MultyWeekCount"]; } set { this["MultyWeekCount"] = value; } }
            public int PrivatePers { get { return (int)this["PrivatePers"]; } set { this["PrivatePers"] = value; } }
            public bool IsCodeNull() { return this.IsNull("Code"); }
            public bool IsNameSVNull() { return this.IsNull("NameSV"); }
            public bool IsCodeSVNull() { return this.IsNull("CodeSV"); }
            public bool IsidDistributorNull() { return this.IsNull("idDistributor"); }
        }

        public partial class debtsDataTable : MtDataTable<debtsRow> {
            public debtsDataTable() : base("debts", "idBuyer", typeof(int), "SummFucR", typeof(double)) { }
            internal debtsDataTable(DataTable table) : base(table) { }
            public debtsRow NewdebtsRow() { return this.NewTypedRow(); }
            public void AdddebtsRow(debtsRow row) { this.Rows.Add(row); }
        }

        public partial class debtsRow : DataRow {
            internal debtsRow(DataRowBuilder rb) : base(rb) { }
            public int idBuyer { get { return (int)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public double SummFucR { get { return (double)this["SummFucR"]; } set { this["SummFucR"] = value; } }
        }

        public partial class DistribNetDataTable : MtDataTable<DistribNetRow> {
            public DistribNetDataTable() : base("DistribNet", "idBuypoint", typeof(int),
                "idDistributor", typeof(int), "DebtsR", typeof(double)) { }
            internal DistribNetDataTable(DataTable table) : base(table) { }
            public DistribNetRow NewDistribNetRow() { return this.NewTypedRow(); }
            public void AddDistribNetRow(DistribNetRow row) { this.Rows.Add(row); }
        }

        public partial class DistribNetRow : DataRow {
            internal DistribNetRow(DataRowBuilder rb) : base(rb) { }
            public int idBuypoint { get { return (int)this["idBuypoint"]; } set { this["idBuypoint"] = value; } }
            public int idDistributor { get { return (int)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public double DebtsR { get { return (double)this["DebtsR"]; } set { this["DebtsR"] = value; } }
        }

        public partial class DistributorDataTable : MtDataTable<DistributorRow> {
            public DistributorDataTable() : base("Distributor", "idDistributor", typeof(int),
                "Name", typeof(string), "isPrimary", typeof(bool), "idStore", typeof(int)) {
                this.Columns["Name"].MaxLength = 255;
            }
            internal DistributorDataTable(DataTable table) : base(table) { }
            public DistributorRow NewDistributorRow() { return this.NewTypedRow(); }
            public void AddDistributorRow(DistributorRow row) { this.Rows.Add(row); }
        }

        public partial class DistributorRow : DataRow {
            internal DistributorRow(DataRowBuilder rb) : base(rb) { }
            public int idDistributor { get { return (int)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public bool isPrimary { get { return (bool)this["isPrimary"]; } set { this["isPrimary"] = value; } }
            public int idStore { get { return (int)this["idStore"]; } set { this["idStore"] = value; } }
        }

        public partial class DocDataTable : MtDataTable<DocRow> {
            public DocDataTable() : base("Doc", "idDoc", typeof(int), "Type", typeof(string),
                "idParentDoc", typeof(long), "idBaseDoc", typeof(long), "NumDoc", typeof(long),
                "NumPrintRN", typeof(int), "NumPrintCheck", typeof(int), "NumPrintPKO", typeof(int),
                "NumPrintPTO", typeof(int), "NumPrintRPTO", typeof(int), "NumPrintInvoice", typeof(int),
                "SaveTime", typeof(global::System.DateTime), "IsValidate", typeof(byte),
                "idComment", typeof(int)) {
                this.Columns["Type"].MaxLength = 38;
            }
            internal DocDataTable(DataTable table) : base(table) { }
            public DocRow NewDocRow() { return this.NewTypedRow(); }
            public void AddDocRow(DocRow row) { this.Rows.Add(row); }
        }

        public partial class DocRow : DataRow {
            internal DocRow(DataRowBuilder rb) : base(rb) { }
            public int idDoc { get { return (int)this["idDoc"]; } set { this["idDoc"] = value; } }
            public string Type { get { return (string)this["Type"]; } set { this["Type"] = value; } }
            public long idParentDoc { get { return (long)this["idParentDoc"]; } set { this["idParentDoc"] = value; } }
            public long idBaseDoc { get { return (long)this["idBaseDoc"]; } set { this["idBaseDoc"] = value; } }
            public long NumDoc { get { return (long)this["NumDoc"]; } set { this["NumDoc"] = value; } }
            public int NumPrintRN { get { return (int)this["NumPrintRN"]; } set { this["NumPrintRN"] = value; } }
            public int NumPrintCheck { get { return (int)this["NumPrintCheck"]; } set { this["NumPrintCheck"] = value; } }
            public int NumPrintPKO { get { return (int)this["NumPrintPKO"]; } set { this["NumPrintPKO"] = value; } }
            public int NumPrintPTO { get { return (int)this["NumPrintPTO"]; } set { this["NumPrintPTO"] = value; } }
            public int NumPrintRPTO { get { return (int)this["NumPrintRPTO"]; } set { this["NumPrintRPTO"] = value; } }
            public int NumPrintInvoice { get { return (int)this["NumPrintInvoice"]; } set { this["NumPrintInvoice"] = value; } }
            public global::System.DateTime SaveTime { get { return (global::System.DateTime)this["SaveTime"]; } set { this["SaveTime"] = value; } }
            public byte IsValidate { get { return (byte)this["IsValidate"]; } set { this["IsValidate"] = value; } }
            public int idComment { get { return (int)this["idComment"]; } set { this["idComment"] = value; } }
        }

        public partial class GoodsDataTable : MtDataTable<GoodsRow> {
            public GoodsDataTable() : base("Goods", "idGoods", typeof(int), "Name", typeof(string),
                "Code", typeof(string), "idGroup", typeof(int), "idCountry", typeof(int),
                "Stake", typeof(double)) {
                this.Columns["Name"].MaxLength = this.Columns["Code"].MaxLength = 255;
            }
            internal GoodsDataTable(DataTable table) : base(table) { }
            public GoodsRow NewGoodsRow() { return this.NewTypedRow(); }
            public void AddGoodsRow(GoodsRow row) { this.Rows.Add(row); }
        }

        public partial class GoodsRow : DataRow {
            internal GoodsRow(DataRowBuilder rb) : base(rb) { }
            public int idGoods { get { return (int)this["idGoods"]; } set { this["idGoods"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Code { get { return (string)this["Code"]; } set { this["Code"] = value; } }
            public int idGroup { get { return (int)this["idGroup"]; } set { this["idGroup"] = value; } }
            public int idCountry { get { return (int)this["idCountry"]; } set { this["idCountry"] = value; } }
            public double Stake { get { return (double)this["Stake"]; } set { this["Stake"] = value; } }
            public bool IsCodeNull() { return this.IsNull("Code"); }
        }

        public partial class GPSLogDataTable : MtDataTable<GPSLogRow> {
            public GPSLogDataTable() : base("GPSLog", "DatTim", typeof(global::System.DateTime),
                "Latitude", typeof(double), "Longitude", typeof(double)) { }
            internal GPSLogDataTable(DataTable table) : base(table) { }
            public GPSLogRow NewGPSLogRow() { return this.NewTypedRow(); }
            public void AddGPSLogRow(GPSLogRow row) { this.Rows.Add(row); }
        }

        public partial class GPSLogRow : DataRow {
            internal GPSLogRow(DataRowBuilder rb) : base(rb) { }
            public global::System.DateTime DatTim { get { return (global::System.DateTime)this["DatTim"]; } set { this["DatTim"] = value; } }
            public double Latitude { get { return (double)this["Latitude"]; } set { this["Latitude"] = value; } }
            public double Longitude { get { return (double)this["Longitude"]; } set { this["Longitude"] = value; } }
        }

        public partial class GroupGoodsDataTable : MtDataTable<GroupGoodsRow> {
            public GroupGoodsDataTable() : base("GroupGoods", "idGroup", typeof(int), "idParent", typeof(int),
                "Name", typeof(string)) {
                this.Columns["Name"].MaxLength = 255;
            }
            internal GroupGoodsDataTable(DataTable table) : base(table) { }
            public GroupGoodsRow NewGroupGoodsRow() { return this.NewTypedRow(); }
            public void AddGroupGoodsRow(GroupGoodsRow row) { this.Rows.Add(row); }
        }

        public partial class GroupGoodsRow : DataRow {
            internal GroupGoodsRow(DataRowBuilder rb) : base(rb) { }
            public int idGroup { get { return (int)this["idGroup"]; } set { this["idGroup"] = value; } }
            public int idParent { get { return (int)this["idParent"]; } set { this["idParent"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
        }

        public partial class IndPriceDataTable : MtDataTable<IndPriceRow> {
            public IndPriceDataTable() : base("IndPrice", "idGoods", typeof(int), "idBuyer", typeof(int),
                "idBuyPoint", typeof(int), "idPriceType", typeof(int)) { }
            internal IndPriceDataTable(DataTable table) : base(table) { }
            public IndPriceRow NewIndPriceRow() { return this.NewTypedRow(); }
            public void AddIndPriceRow(IndPriceRow row) { this.Rows.Add(row); }
        }

        public partial class IndPriceRow : DataRow {
            internal IndPriceRow(DataRowBuilder rb) : base(rb) { }
            public int idGoods { get { return (int)this["idGoods"]; } set { this["idGoods"] = value; } }
            public int idBuyer { get { return (int)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int idPriceType { get { return (int)this["idPriceType"]; } set { this["idPriceType"] = value; } }
        }

        public partial class InfoDataTable : MtDataTable<InfoRow> {
            public InfoDataTable() : base("Info", "idCommand", typeof(int), "GUID", typeof(string),
                "idAnswer", typeof(int)) {
                this.Columns["GUID"].MaxLength = 38;
            }
            internal InfoDataTable(DataTable table) : base(table) { }
            public InfoRow NewInfoRow() { return this.NewTypedRow(); }
            public void AddInfoRow(InfoRow row) { this.Rows.Add(row); }
        }

        public partial class InfoRow : DataRow {
            internal InfoRow(DataRowBuilder rb) : base(rb) { }
            public int idCommand { get { return (int)this["idCommand"]; } set { this["idCommand"] = value; } }
            public string GUID { get { return (string)this["GUID"]; } set { this["GUID"] = value; } }
            public int idAnswer { get { return (int)this["idAnswer"]; } set { this["idAnswer"] = value; } }
        }

        public partial class MerchHeadDataTable : MtDataTable<MerchHeadRow> {
            public MerchHeadDataTable() : base("MerchHead", "idDoc", typeof(int),
                "DatTimDoc", typeof(global::System.DateTime), "idBuyPoint", typeof(int),
                "idDistributor", typeof(int), "NumDoc", typeof(int), "Validate", typeof(int)) { }
            internal MerchHeadDataTable(DataTable table) : base(table) { }
            public MerchHeadRow NewMerchHeadRow() { return this.NewTypedRow(); }
            public void AddMerchHeadRow(MerchHeadRow row) { this.Rows.Add(row); }
        }

        public partial class MerchHeadRow : DataRow {
            internal MerchHeadRow(DataRowBuilder rb) : base(rb) { }
            public int idDoc { get { return (int)this["idDoc"]; } set { this["idDoc"] = value; } }
            public global::System.DateTime DatTimDoc { get { return (global::System.DateTime)this["DatTimDoc"]; } set { this["DatTimDoc"] = value; } }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int idDistributor { get { return (int)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public int NumDoc { get { return (int)this["NumDoc"]; } set { this["NumDoc"] = value; } }
            public int Validate { get { return (int)this["Validate"]; } set { this["Validate"] = value; } }
        }

        public partial class MerchRowDataTable : MtDataTable<MerchRowRow> {
            public MerchRowDataTable() : base("MerchRow", "idDoc", typeof(int), "idGoods", typeof(int),
                "idUnit", typeof(int), "Facing", typeof(int), "OrderQuant", typeof(int),
                "PriceR", typeof(double), "Quant", typeof(int)) { }
            internal MerchRowDataTable(DataTable table) : base(table) { }
            public MerchRowRow NewMerchRowRow() { return this.NewTypedRow(); }
            public void AddMerchRowRow(MerchRowRow row) { this.Rows.Add(row); }
        }

        public partial class MerchRowRow : DataRow {
            internal MerchRowRow(DataRowBuilder rb) : base(rb) { }
            public int idDoc { get { return (int)this["idDoc"]; } set { this["idDoc"] = value; } }
            public int idGoods { get { return (int)this["idGoods"]; } set { this["idGoods"] = value; } }
            public int idUnit { get { return (int)this["idUnit"]; } set { this["idUnit"] = value; } }
            public int Facing { get { return (int)this["Facing"]; } set { this["Facing"] = value; } }
            public int OrderQuant { get { return (int)this["OrderQuant"]; } set { this["OrderQuant"] = value; } }
            public double PriceR { get { return (double)this["PriceR"]; } set { this["PriceR"] = value; } }
            public int Quant { get { return (int)this["Quant"]; } set { this["Quant"] = value; } }
        }

        public partial class MessagesDataTable : MtDataTable<MessagesRow> {
            public MessagesDataTable() : base("Messages", "idMsg", typeof(int), "msgText", typeof(string),
                "idBuyPoint", typeof(int), "numShow", typeof(int)) {
                this.Columns["msgText"].MaxLength = 255;
            }
            internal MessagesDataTable(DataTable table) : base(table) { }
            public MessagesRow NewMessagesRow() { return this.NewTypedRow(); }
            public void AddMessagesRow(MessagesRow row) { this.Rows.Add(row); }
        }

        public partial class MessagesRow : DataRow {
            internal MessagesRow(DataRowBuilder rb) : base(rb) { }
            public int idMsg { get { return (int)this["idMsg"]; } set { this["idMsg"] = value; } }
            public string msgText { get { return (string)this["msgText"]; } set { this["msgText"] = value; } }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int numShow { get { return (int)this["numShow"]; } set { this["numShow"] = value; } }
        }

        public partial class OrderHeadDataTable : MtDataTable<OrderHeadRow> {
            public OrderHeadDataTable() : base("OrderHead", "idDoc", typeof(int),
                "DatTimDoc", typeof(global::System.DateTime),
                "DatTimDelivery", typeof(global::System.DateTime), "idBuyer", typeof(int),
                "idBuyPoint", typeof(int), "idDistributor", typeof(int), "idFormBuyer", typeof(int),
                "idSaleCond", typeof(int), "idSaler", typeof(int), "idStore", typeof(int),
                "NumDoc", typeof(int), "SummR", typeof(double), "Validate", typeof(int)) { }
            internal OrderHeadDataTable(DataTable table) : base(table) { }
            public OrderHeadRow NewOrderHeadRow() { return this.NewTypedRow(); }
            public void AddOrderHeadRow(OrderHeadRow row) { this.Rows.Add(row); }
        }

        public partial class OrderHeadRow : DataRow {
            internal OrderHeadRow(DataRowBuilder rb) : base(rb) { }
            public int idDoc { get { return (int)this["idDoc"]; } set { this["idDoc"] = value; } }
            public global::System.DateTime DatTimDoc { get { return (global::System.DateTime)this["DatTimDoc"]; } set { this["DatTimDoc"] = value; } }
            public global::System.DateTime DatTimDelivery { get { return (global::System.DateTime)this["DatTimDelivery"]; } set { this["DatTimDelivery"] = value; } }
            public int idBuyer { get { return (int)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int idDistributor { get { return (int)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public int idFormBuyer { get { return (int)this["idFormBuyer"]; } set { this["idFormBuyer"] = value; } }
            public int idSaleCond { get { return (int)this["idSaleCond"]; } set { this["idSaleCond"] = value; } }
            public int idSaler { get { return (int)this["idSaler"]; } set { this["idSaler"] = value; } }
            public int idStore { get { return (int)this["idStore"]; } set { this["idStore"] = value; } }
            public int NumDoc { get { return (int)this["NumDoc"]; } set { this["NumDoc"] = value; } }
            public double SummR { get { return (double)this["SummR"]; } set { this["SummR"] = value; } }
            public int Validate { get { return (int)this["Validate"]; } set { this["Validate"] = value; } }
        }

        public partial class OrderRowDataTable : MtDataTable<OrderRowRow> {
            public OrderRowDataTable() : base("OrderRow", "idDoc", typeof(int), "idGoods", typeof(int),
                "idUnit", typeof(int), "idPriceType", typeof(int), "Quant", typeof(int),
                "PriceR", typeof(double), "SumR", typeof(double)) { }
            internal OrderRowDataTable(DataTable table) : base(table) { }
            public OrderRowRow NewOrderRowRow() { return this.NewTypedRow(); }
            public void AddOrderRowRow(OrderRowRow row) { this.Rows.Add(row); }
        }

        public partial class OrderRowRow : DataRow {
            internal OrderRowRow(DataRowBuilder rb) : base(rb) { }
            public int idDoc { get { return (int)this["idDoc"]; } set { this["idDoc"] = value; } }
            public int idGoods { get { return (int)this["idGoods"]; } set { this["idGoods"] = value; } }
            public int idUnit { get { return (int)this["idUnit"]; } set { this["idUnit"] = value; } }
            public int idPriceType { get { return (int)this["idPriceType"]; } set { this["idPriceType"] = value; } }
            public int Quant { get { return (int)this["Quant"]; } set { this["Quant"] = value; } }
            public double PriceR { get { return (double)this["PriceR"]; } set { this["PriceR"] = value; } }
            public double SumR { get { return (double)this["SumR"]; } set { this["SumR"] = value; } }
        }

        public partial class PkoHeadDataTable : MtDataTable<PkoHeadRow> {
            public PkoHeadDataTable() : base("PkoHead", "idDoc", typeof(int),
                "DatTimDoc", typeof(global::System.DateTime), "idDistributor", typeof(int),
                "idBuyer", typeof(int), "idFormBuyer", typeof(int), "IsDuty", typeof(int),
                "NumDoc", typeof(int), "Num1CNakl", typeof(string), "NumKKM", typeof(int),
                "NumPrintPKO", typeof(int), "idBuyPoint", typeof(int), "idSaler", typeof(int),
                "SummD", typeof(double), "SummR", typeof(double), "SummA", typeof(double),
                "GetR", typeof(double), "GetD", typeof(double), "ChngR", typeof(double),
                "ChngD", typeof(double), "Validate", typeof(int)) {
                this.Columns["Num1CNakl"].MaxLength = 50;
            }
            internal PkoHeadDataTable(DataTable table) : base(table) { }
            public PkoHeadRow NewPkoHeadRow() { return this.NewTypedRow(); }
            public void AddPkoHeadRow(PkoHeadRow row) { this.Rows.Add(row); }
        }

        public partial class PkoHeadRow : DataRow {
            internal PkoHeadRow(DataRowBuilder rb) : base(rb) { }
            public int idDoc { get { return (int)this["idDoc"]; } set { this["idDoc"] = value; } }
            public global::System.DateTime DatTimDoc { get { return (global::System.DateTime)this["DatTimDoc"]; } set { this["DatTimDoc"] = value; } }
            public int idDistributor { get { return (int)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public int idBuyer { get { return (int)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public int idFormBuyer { get { return (int)this["idFormBuyer"]; } set { this["idFormBuyer"] = value; } }
            public int IsDuty { get { return (int)this["IsDuty"]; } set { this["IsDuty"] = value; } }
            public int NumDoc { get { return (int)this["NumDoc"]; } set { this["NumDoc"] = value; } }
            public string Num1CNakl { get { return (string)this["Num1CNakl"]; } set { this["Num1CNakl"] = value; } }
            public int NumKKM { get { return (int)this["NumKKM"]; } set { this["NumKKM"] = value; } }
            public int NumPrintPKO { get { return (int)this["NumPrintPKO"]; } set { this["NumPrintPKO"] = value; } }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int idSaler { get { return (int)this["idSaler"]; } set { this["idSaler"] = value; } }
            public double SummD { get { return (double)this["SummD"]; } set { this["SummD"] = value; } }
            public double SummR { get { return (double)this["SummR"]; } set { this["SummR"] = value; } }
            public double SummA { get { return (double)this["SummA"]; } set { this["SummA"] = value; } }
            public double GetR { get { return (double)this["GetR"]; } set { this["GetR"] = value; } }
            public double GetD { get { return (double)this["GetD"]; } set { this["GetD"] = value; } }
            public double ChngR { get { return (double)this["ChngR"]; } set { this["ChngR"] = value; } }
            public double ChngD { get { return (double)this["ChngD"]; } set { this["ChngD"] = value; } }
            public int Validate { get { return (int)this["Validate"]; } set { this["Validate"] = value; } }
        }

        public partial class PriceListDataTable : MtDataTable<PriceListRow> {
            public PriceListDataTable() : base("PriceList", "idGoods", typeof(int), "idZone", typeof(int),
                "PriceR", typeof(double)) { }
            internal PriceListDataTable(DataTable table) : base(table) { }
            public PriceListRow NewPriceListRow() { return this.NewTypedRow(); }
            public void AddPriceListRow(PriceListRow row) { this.Rows.Add(row); }
        }

        public partial class PriceListRow : DataRow {
            internal PriceListRow(DataRowBuilder rb) : base(rb) { }
            public int idGoods { get { return (int)this["idGoods"]; } set { this["idGoods"] = value; } }
            public int idZone { get { return (int)this["idZone"]; } set { this["idZone"] = value; } }
            public double PriceR { get { return (double)this["PriceR"]; } set { this["PriceR"] = value; } }
        }

        public partial class PriceTypeDataTable : MtDataTable<PriceTypeRow> {
            public PriceTypeDataTable() : base("PriceType", "idPriceType", typeof(int), "Name", typeof(string)) {
                this.Columns["Name"].MaxLength = 255;
            }
            internal PriceTypeDataTable(DataTable table) : base(table) { }
            public PriceTypeRow NewPriceTypeRow() { return this.NewTypedRow(); }
            public void AddPriceTypeRow(PriceTypeRow row) { this.Rows.Add(row); }
        }

        public partial class PriceTypeRow : DataRow {
            internal PriceTypeRow(DataRowBuilder rb) : base(rb) { }
            public int idPriceType { get { return (int)this["idPriceType"]; } set { this["idPriceType"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
        }

        public partial class QuantLimitDataTable : MtDataTable<QuantLimitRow> {
            public QuantLimitDataTable() : base("QuantLimit", "idGoods", typeof(int), "idZone", typeof(int),
                "idPriceType", typeof(int), "idSaleCond", typeof(int)) { }
            internal QuantLimitDataTable(DataTable table) : base(table) { }
            public QuantLimitRow NewQuantLimitRow() { return this.NewTypedRow(); }
            public void AddQuantLimitRow(QuantLimitRow row) { this.Rows.Add(row); }
        }

        public partial class QuantLimitRow : DataRow {
            internal QuantLimitRow(DataRowBuilder rb) : base(rb) { }
            public int idGoods { get { return (int)this["idGoods"]; } set { this["idGoods"] = value; } }
            public int idZone { get { return (int)this["idZone"]; } set { this["idZone"] = value; } }
            public int idPriceType { get { return (int)this["idPriceType"]; } set { this["idPriceType"] = value; } }
            public int idSaleCond { get { return (int)this["idSaleCond"]; } set { this["idSaleCond"] = value; } }
        }

        public partial class QWHistDataTable : MtDataTable<QWHistRow> {
            public QWHistDataTable() : base("QWHist", "idBuyer", typeof(int), "idBuyPoint", typeof(int),
                "idSaler", typeof(int), "DocDatTime", typeof(global::System.DateTime), "SumR", typeof(double),
                "Num1CNakl", typeof(string)) {
                this.Columns["Num1CNakl"].MaxLength = 255;
            }
            internal QWHistDataTable(DataTable table) : base(table) { }
            public QWHistRow NewQWHistRow() { return this.NewTypedRow(); }
            public void AddQWHistRow(QWHistRow row) { this.Rows.Add(row); }
        }

        public partial class QWHistRow : DataRow {
            internal QWHistRow(DataRowBuilder rb) : base(rb) { }
            public int idBuyer { get { return (int)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int idSaler { get { return (int)this["idSaler"]; } set { this["idSaler"] = value; } }
            public global::System.DateTime DocDatTime { get { return (global::System.DateTime)this["DocDatTime"]; } set { this["DocDatTime"] = value; } }
            public double SumR { get { return (double)this["SumR"]; } set { this["SumR"] = value; } }
            public string Num1CNakl { get { return (string)this["Num1CNakl"]; } set { this["Num1CNakl"] = value; } }
        }

        public partial class RightsDataTable : MtDataTable<RightsRow> {
            public RightsDataTable() : base("Rights", "idRight", typeof(int), "Allow", typeof(int)) { }
            internal RightsDataTable(DataTable table) : base(table) { }
            public RightsRow NewRightsRow() { return this.NewTypedRow(); }
            public void AddRightsRow(RightsRow row) { this.Rows.Add(row); }
        }

        public partial class RightsRow : DataRow {
            internal RightsRow(DataRowBuilder rb) : base(rb) { }
            public int idRight { get { return (int)this["idRight"]; } set { this["idRight"] = value; } }
            public int Allow { get { return (int)this["Allow"]; } set { this["Allow"] = value; } }
        }

        public partial class RNBPHeadDataTable : MtDataTable<RNBPHeadRow> {
            public RNBPHeadDataTable() : base("RNBPHead", "idDoc", typeof(int),
                "DatTimDoc", typeof(global::System.DateTime), "idBuyer", typeof(int),
                "idBuyPoint", typeof(int), "idDistributor", typeof(int), "idFormBuyer", typeof(int),
                "idSaleCond", typeof(int), "idSaler", typeof(int), "idSalerWhite", typeof(int),
                "idTreaty", typeof(int), "BuyerGivenD", typeof(double), "BuyerGivenR", typeof(double),
                "ChngD", typeof(double), "ChngR", typeof(double), "ComissSale", typeof(int),
                "Discount", typeof(double), "DiscountSum", typeof(double), "NumDoc", typeof(int),
                "NumKKM", typeof(int), "NumKKMRozn", typeof(int), "NumPrintCheck", typeof(int),
                "NumPrintInvoice", typeof(int), "NumPrintPKO", typeof(int), "NumPrintRN", typeof(int),
                "TFSAEnable", typeof(int), "TFSOEnable", typeof(int), "Validate", typeof(int),
                "UseNDS", typeof(int)) { }
            internal RNBPHeadDataTable(DataTable table) : base(table) { }
            public RNBPHeadRow NewRNBPHeadRow() { return this.NewTypedRow(); }
            public void AddRNBPHeadRow(RNBPHeadRow row) { this.Rows.Add(row); }
        }

        public partial class RNBPHeadRow : DataRow {
            internal RNBPHeadRow(DataRowBuilder rb) : base(rb) { }
            public int idDoc { get { return (int)this["idDoc"]; } set { this["idDoc"] = value; } }
            public global::System.DateTime DatTimDoc { get { return (global::System.DateTime)this["DatTimDoc"]; } set { this["DatTimDoc"] = value; } }
            public int idBuyer { get { return (int)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int idDistributor { get { return (int)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public int idFormBuyer { get { return (int)this["idFormBuyer"]; } set { this["idFormBuyer"] = value; } }
            public int idSaleCond { get { return (int)this["idSaleCond"]; } set { this["idSaleCond"] = value; } }
            public int idSaler { get { return (int)this["idSaler"]; } set { this["idSaler"] = value; } }
            public int idSalerWhite { get { return (int)this["idSalerWhite"]; } set { this["idSalerWhite"] = value; } }
            public int idTreaty { get { return (int)this["idTreaty"]; } set { this["idTreaty"] = value; } }
            public double BuyerGivenD { get { return (double)this["BuyerGivenD"]; } set { this["BuyerGivenD"] = value; } }
            public double BuyerGivenR { get { return (double)this["BuyerGivenR"]; } set { this["BuyerGivenR"] = value; } }
            public double ChngD { get { return (double)this["ChngD"]; } set { this["ChngD"] = value; } }
            public double ChngR { get { return (double)this["ChngR"]; } set { this["ChngR"] = value; } }
            public int ComissSale { get { return (int)this["ComissSale"]; } set { this["ComissSale"] = value; } }
            public double Discount { get { return (double)this["Discount"]; } set { this["Discount"] = value; } }
            public double DiscountSum { get { return (double)this["DiscountSum"]; } set { this["DiscountSum"] = value; } }
            public int NumDoc { get { return (int)this["NumDoc"]; } set { this["NumDoc"] = value; } }
            public int NumKKM { get { return (int)this["NumKKM"]; } set { this["NumKKM"] = value; } }
            public int NumKKMRozn { get { return (int)this["NumKKMRozn"]; } set { this["NumKKMRozn"] = value; } }
            public int NumPrintCheck { get { return (int)this["NumPrintCheck"]; } set { this["NumPrintCheck"] = value; } }
            public int NumPrintInvoice { get { return (int)this["NumPrintInvoice"]; } set { this["NumPrintInvoice"] = value; } }
            public int NumPrintPKO { get { return (int)this["NumPrintPKO"]; } set { this["NumPrintPKO"] = value; } }
            public int NumPrintRN { get { return (int)this["NumPrintRN"]; } set { this["NumPrintRN"] = value; } }
            public int TFSAEnable { get { return (int)this["TFSAEnable"]; } set { this["TFSAEnable"] = value; } }
            public int TFSOEnable { get { return (int)this["TFSOEnable"]; } set { this["TFSOEnable"] = value; } }
            public int Validate { get { return (int)this["Validate"]; } set { this["Validate"] = value; } }
            public int UseNDS { get { return (int)this["UseNDS"]; } set { this["UseNDS"] = value; } }
            public bool IsUseNDSNull() { return this.IsNull("UseNDS"); }
        }

        public partial class RNBProwDataTable : MtDataTable<RNBProwRow> {
            public RNBProwDataTable() : base("RNBProw", "idDoc", typeof(int), "idGoods", typeof(int),
                "idPriceType", typeof(int), "idUnit", typeof(int), "idZone", typeof(int),
                "AgentDiscount", typeof(double), "CalcQuant", typeof(int), "GroupDiscount", typeof(double),
                "PriceA", typeof(double), "PriceANoDiscount", typeof(double), "PriceD", typeof(double),
                "PriceDNoDiscount", typeof(double), "PriceO", typeof(double),
                "PriceONoDiscount", typeof(double), "PriceR", typeof(double),
                "PriceRNoDiscount", typeof(double), "QuantA", typeof(int), "QuantF", typeof(int),
                "QuantO", typeof(int), "QuantBlack", typeof(int), "QuantWhite", typeof(int),
                "RealDiscount", typeof(double), "Stake", typeof(double), "StakeNP", typeof(double),
                "SumA", typeof(double), "SumANoDiscount", typeof(double), "SumFD", typeof(double),
                "SumFDNoDiscount", typeof(double), "SumFR", typeof(double), "SumFRNoDiscount", typeof(double),
                "SumO", typeof(double), "SumONoDiscount", typeof(double), "TFSA", typeof(double),
                "TFSANoDiscount", typeof(double), "TFSFD", typeof(double), "TFSFDNoDiscount", typeof(double),
                "TFSFR", typeof(double), "TFSFRNoDiscount", typeof(double), "TFSO", typeof(double),
                "TFSONoDiscount", typeof(double), "VATA", typeof(double), "VATANoDiscount", typeof(double),
                "VATO", typeof(double), "VATONoDiscount", typeof(double)) { }
            internal RNBProwDataTable(DataTable table) : base(table) { }
            public RNBProwRow NewRNBProwRow() { return this.NewTypedRow(); }
            public void AddRNBProwRow(RNBProwRow row) { this.Rows.Add(row); }
        }

        public partial class RNBProwRow : DataRow {
            internal RNBProwRow(DataRowBuilder rb) : base(rb) { }
            public int idDoc { get { return (int)this["idDoc"]; } set { this["idDoc"] = value; } }
            public int idGoods { get { return (int)this["idGoods"]; } set { this["idGoods"] = value; } }
            public int idPriceType { get { return (int)this["idPriceType"]; } set { this["idPriceType"] = value; } }
            public int idUnit { get { return (int)this["idUnit"]; } set { this["idUnit"] = value; } }
            public int idZone { get { return (int)this["idZone"]; } set { this["idZone"] = value; } }
            public double AgentDiscount { get { return (double)this["AgentDiscount"]; } set { this["AgentDiscount"] = value; } }
            public int CalcQuant { get { return (int)this["CalcQuant"]; } set { this["CalcQuant"] = value; } }
            public double GroupDiscount { get { return (double)this["GroupDiscount"]; } set { this["GroupDiscount"] = value; } }
            public double PriceA { get { return (double)this["PriceA"]; } set { this["PriceA"] = value; } }
            public double PriceANoDiscount { get { return (double)this["PriceANoDiscount"]; } set { this["PriceANoDiscount"] = value; } }
            public double PriceD { get { return (double)this["PriceD"]; } set { this["PriceD"] = value; } }
            public double PriceDNoDiscount { get { return (double)this["PriceDNoDiscount"]; } set { this["PriceDNoDiscount"] = value; } }
            public double PriceO { get { return (double)this["PriceO"]; } set { this["PriceO"] = value; } }
            public double PriceONoDiscount { get { return (double)this["PriceONoDiscount"]; } set { this["PriceONoDiscount"] = value; } }
            public double PriceR { get { return (double)this["PriceR"]; } set { this["PriceR"] = value; } }
            public double PriceRNoDiscount { get { return (double)this["PriceRNoDiscount"]; } set { this["PriceRNoDiscount"] = value; } }
            public int QuantA { get { return (int)this["QuantA"]; } set { this["QuantA"] = value; } }
            public int QuantF { get { return (int)this["QuantF"]; } set { this["QuantF"] = value; } }
            public int QuantO { get { return (int)this["QuantO"]; } set { this["QuantO"] = value; } }
            public int QuantBlack { get { return (int)this["QuantBlack"]; } set { this["QuantBlack"] = value; } }
            public int QuantWhite { get { return (int)this["QuantWhite"]; } set { this["QuantWhite"] = value; } }
            public double RealDiscount { get { return (double)this["RealDiscount"]; } set { this["RealDiscount"] = value; } }
            public double Stake { get { return (double)this["Stake"]; } set { this["Stake"] = value; } }
            public double StakeNP { get { return (double)this["StakeNP"]; } set { this["StakeNP"] = value; } }
            public double SumA { get { return (double)this["SumA"]; } set { this["SumA"] = value; } }
            public double SumANoDiscount { get { return (double)this["SumANoDiscount"]; } set { this["SumANoDiscount"] = value; } }
            public double SumFD { get { return (double)this["SumFD"]; } set { this["SumFD"] = value; } }
            public double SumFDNoDiscount { get { return (double)this["SumFDNoDiscount"]; } set { this["SumFDNoDiscount"] = value; } }
            public double SumFR { get { return (double)this["SumFR"]; } set { this["SumFR"] = value; } }
            public double SumFRNoDiscount { get { return (double)this["SumFRNoDiscount"]; } set { this["SumFRNoDiscount"] = value; } }
            public double SumO { get { return (double)this["SumO"]; } set { this["SumO"] = value; } }
            public double SumONoDiscount { get { return (double)this["SumONoDiscount"]; } set { this["SumONoDiscount"] = value; } }
            public double TFSA { get { return (double)this["TFSA"]; } set { this["TFSA"] = value; } }
            public double TFSANoDiscount { get { return (double)this["TFSANoDiscount"]; } set { this["TFSANoDiscount"] = value; } }
            public double TFSFD { get { return (double)this["TFSFD"]; } set { this["TFSFD"] = value; } }
            public double TFSFDNoDiscount { get { return (double)this["TFSFDNoDiscount"]; } set { this["TFSFDNoDiscount"] = value; } }
            public double TFSFR { get { return (double)this["TFSFR"]; } set { this["TFSFR"] = value; } }
            public double TFSFRNoDiscount { get { return (double)this["TFSFRNoDiscount"]; } set { this["TFSFRNoDiscount"] = value; } }
            public double TFSO { get { return (double)this["TFSO"]; } set { this["TFSO"] = value; } }
            public double TFSONoDiscount { get { return (double)this["TFSONoDiscount"]; } set { this["TFSONoDiscount"] = value; } }
            public double VATA { get { return (double)this["VATA"]; } set { this["VATA"] = value; } }
            public double VATANoDiscount { get { return (double)this["VATANoDiscount"]; } set { this["VATANoDiscount"] = value; } }
            public double VATO { get { return (double)this["VATO"]; } set { this["VATO"] = value; } }
            public double VATONoDiscount { get { return (double)this["VATONoDiscount"]; } set { this["VATONoDiscount"] = value; } }
        }

        public partial class RouteDayDataTable : MtDataTable<RouteDayRow> {
            public RouteDayDataTable() : base("RouteDay", "id", typeof(int),
                "DatTim", typeof(global::System.DateTime), "VisitPlanned", typeof(global::System.DateTime)) { }
            internal RouteDayDataTable(DataTable table) : base(table) { }
            public RouteDayRow NewRouteDayRow() { return this.NewTypedRow(); }
            public void AddRouteDayRow(RouteDayRow row) { this.Rows.Add(row); }
        }

        public partial class RouteDayRow : DataRow {
            internal RouteDayRow(DataRowBuilder rb) : base(rb) { }
            public int id { get { return (int)this["id"]; } set { this["id"] = value; } }
            public global::System.DateTime DatTim { get { return (global::System.DateTime)this["DatTim"]; } set { this["DatTim"] = value; } }
            public global::System.DateTime VisitPlanned { get { return (global::System.DateTime)this["VisitPlanned"]; } set { this["VisitPlanned"] = value; } }
        }

        public partial class RPTOHeadDataTable : MtDataTable<RPTOHeadRow> {
            public RPTOHeadDataTable() : base("RPTOHead", "idDoc", typeof(int),
                "DatTimDoc", typeof(global::System.DateTime), "idBuyer", typeof(int),
                "idBuyPoint", typeof(int), "idDistributor", typeof(int), "idFormBuyer", typeof(int),
                "NumDoc", typeof(int), "Validate", typeof(int)) { }
            internal RPTOHeadDataTable(DataTable table) : base(table) { }
            public RPTOHeadRow NewRPTOHeadRow() { return this.NewTypedRow(); }
            public void AddRPTOHeadRow(RPTOHeadRow row) { this.Rows.Add(row); }
        }

        public partial class RPTOHeadRow : DataRow {
            internal RPTOHeadRow(DataRowBuilder rb) : base(rb) { }
            public int idDoc { get { return (int)this["idDoc"]; } set { this["idDoc"] = value; } }
            public global::System.DateTime DatTimDoc { get { return (global::System.DateTime)this["DatTimDoc"]; } set { this["DatTimDoc"] = value; } }
            public int idBuyer { get { return (int)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int idDistributor { get { return (int)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public int idFormBuyer { get { return (int)this["idFormBuyer"]; } set { this["idFormBuyer"] = value; } }
            public int NumDoc { get { return (int)this["NumDoc"]; } set { this["NumDoc"] = value; } }
            public int Validate { get { return (int)this["Validate"]; } set { this["Validate"] = value; } }
        }

        public partial class RPTORowDataTable : MtDataTable<RPTORowRow> {
            public RPTORowDataTable() : base("RPTORow", "idDoc", typeof(int), "idGoods", typeof(int),
                "idUnit", typeof(int), "Quant", typeof(int), "PriceR", typeof(double), "SumR", typeof(double)) { }
            internal RPTORowDataTable(DataTable table) : base(table) { }
            public RPTORowRow NewRPTORowRow() { return this.NewTypedRow(); }
            public void AddRPTORowRow(RPTORowRow row) { this.Rows.Add(row); }
        }

        public partial class RPTORowRow : DataRow {
            internal RPTORowRow(DataRowBuilder rb) : base(rb) { }
            public int idDoc { get { return (int)this["idDoc"]; } set { this["idDoc"] = value; } }
            public int idGoods { get { return (int)this["idGoods"]; } set { this["idGoods"] = value; } }
            public int idUnit { get { return (int)this["idUnit"]; } set { this["idUnit"] = value; } }
            public int Quant { get { return (int)this["Quant"]; } set { this["Quant"] = value; } }
            public double PriceR { get { return (double)this["PriceR"]; } set { this["PriceR"] = value; } }
            public double SumR { get { return (double)this["SumR"]; } set { this["SumR"] = value; } }
        }

        public partial class SaleCondDataTable : MtDataTable<SaleCondRow> {
            public SaleCondDataTable() : base("SaleCond", "idSaleCond", typeof(int), "Name", typeof(string),
                "OperationType", typeof(int)) {
                this.Columns["Name"].MaxLength = 255;
            }
            internal SaleCondDataTable(DataTable table) : base(table) { }
            public SaleCondRow NewSaleCondRow() { return this.NewTypedRow(); }
            public void AddSaleCondRow(SaleCondRow row) { this.Rows.Add(row); }
        }

        public partial class SaleCondRow : DataRow {
            internal SaleCondRow(DataRowBuilder rb) : base(rb) { }
            public int idSaleCond { get { return (int)this["idSaleCond"]; } set { this["idSaleCond"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public int OperationType { get { return (int)this["OperationType"]; } set { this["OperationType"] = value; } }
            public bool IsOperationTypeNull() { return this.IsNull("OperationType"); }
        }

        public partial class SalerDataTable : MtDataTable<SalerRow> {
            public SalerDataTable() : base("Saler", "idSaler", typeof(int), "Name", typeof(string),
                "FullName", typeof(string), "INN", typeof(string), "KPP", typeof(string),
                "OKPO", typeof(string), "Address", typeof(string), "BankName", typeof(string),
                "NDSPayer", typeof(int), "Niger", typeof(int), "idDistributor", typeof(int)) {
                this.Columns["Name"].MaxLength = this.Columns["FullName"].MaxLength = this.Columns["INN"].MaxLength = this.Columns["KPP"].MaxLength = this.Columns["OKPO"].MaxLength = this.Columns["Address"].MaxLength = this.Columns["BankName"].MaxLength = 255;
            }
            internal SalerDataTable(DataTable table) : base(table) { }
            public SalerRow NewSalerRow() { return this.NewTypedRow(); }
            public void AddSalerRow(SalerRow row) { this.Rows.Add(row); }
        }

        public partial class SalerRow : DataRow {
            internal SalerRow(DataRowBuilder rb) : base(rb) { }
            public int idSaler { get { return (int)this["idSaler"]; } set { this["idSaler"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string FullName { get { return (string)this["FullName"]; } set { this["FullName"] = value; } }
            public string INN { get { return (string)this["INN"]; } set { this["INN"] = value; } }
            public string KPP { get { return (string)this["KPP"]; } set { this["KPP"] = value; } }
            public string OKPO { get { return (string)this["OKPO"]; } set { this["OKPO"] = value; } }
            public string Address { get { return (string)this["Address"]; } set { this["Address"] = value; } }
            public string BankName { get { return (string)this["BankName"]; } set { this["BankName"] = value; } }
            public int NDSPayer { get { return (int)this["NDSPayer"]; } set { this["NDSPayer"] = value; } }
            public int Niger { get { return (int)this["Niger"]; } set { this["Niger"] = value; } }
            public int idDistributor { get { return (int)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public bool IsFullNameNull() { return this.IsNull("FullName"); }
            public bool IsINNNull() { return this.IsNull("INN"); }
            public bool IsKPPNull() { return this.IsNull("KPP"); }
            public bool IsOKPONull() { return this.IsNull("OKPO"); }
            public bool IsAddressNull() { return this.IsNull("Address"); }
            public bool IsBankNameNull() { return this.IsNull("BankName"); }
        }

        public partial class StorageRestsDataTable : MtDataTable<StorageRestsRow> {
            public StorageRestsDataTable() : base("StorageRests", "idGoods", typeof(int),
                "idStore", typeof(int), "RestsQuant", typeof(int), "ReserveQuant", typeof(int)) { }
            internal StorageRestsDataTable(DataTable table) : base(table) { }
            public StorageRestsRow NewStorageRestsRow() { return this.NewTypedRow(); }
            public void AddStorageRestsRow(StorageRestsRow row) { this.Rows.Add(row); }
        }

        public partial class StorageRestsRow : DataRow {
            internal StorageRestsRow(DataRowBuilder rb) : base(rb) { }
            public int idGoods { get { return (int)this["idGoods"]; } set { this["idGoods"] = value; } }
            public int idStore { get { return (int)this["idStore"]; } set { this["idStore"] = value; } }
            public int RestsQuant { get { return (int)this["RestsQuant"]; } set { this["RestsQuant"] = value; } }
            public int ReserveQuant { get { return (int)this["ReserveQuant"]; } set { this["ReserveQuant"] = value; } }
            public bool IsidStoreNull() { return this.IsNull("idStore"); }
        }

        public partial class StoreDataTable : MtDataTable<StoreRow> {
            public StoreDataTable() : base("Store", "idStore", typeof(int), "Name", typeof(string),
                "FixedStore", typeof(int), "idDistributor", typeof(int)) {
                this.Columns["Name"].MaxLength = 255;
            }
            internal StoreDataTable(DataTable table) : base(table) { }
            public StoreRow NewStoreRow() { return this.NewTypedRow(); }
            public void AddStoreRow(StoreRow row) { this.Rows.Add(row); }
        }

        public partial class StoreRow : DataRow {
            internal StoreRow(DataRowBuilder rb) : base(rb) { }
            public int idStore { get { return (int)this["idStore"]; } set { this["idStore"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public int FixedStore { get { return (int)this["FixedStore"]; } set { this["FixedStore"] = value; } }
            public int idDistributor { get { return (int)this["idDistributor"]; } set { this["idDistributor"] = value; } }
            public bool IsFixedStoreNull() { return this.IsNull("FixedStore"); }
        }

        public partial class TreatesDataTable : MtDataTable<TreatesRow> {
            public TreatesDataTable() : base("Treates", "idTreaty", typeof(int), "idBuyer", typeof(int),
                "idBuyPoint", typeof(int), "idFormBuyer", typeof(int), "idSaler", typeof(int),
                "TreatyName", typeof(string), "StartDate", typeof(global::System.DateTime),
                "EndDate", typeof(global::System.DateTime)) {
                this.Columns["TreatyName"].MaxLength = 255;
            }
            internal TreatesDataTable(DataTable table) : base(table) { }
            public TreatesRow NewTreatesRow() { return this.NewTypedRow(); }
            public void AddTreatesRow(TreatesRow row) { this.Rows.Add(row); }
        }

        public partial class TreatesRow : DataRow {
            internal TreatesRow(DataRowBuilder rb) : base(rb) { }
            public int idTreaty { get { return (int)this["idTreaty"]; } set { this["idTreaty"] = value; } }
            public int idBuyer { get { return (int)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public int idFormBuyer { get { return (int)this["idFormBuyer"]; } set { this["idFormBuyer"] = value; } }
            public int idSaler { get { return (int)this["idSaler"]; } set { this["idSaler"] = value; } }
            public string TreatyName { get { return (string)this["TreatyName"]; } set { this["TreatyName"] = value; } }
            public global::System.DateTime StartDate { get { return (global::System.DateTime)this["StartDate"]; } set { this["StartDate"] = value; } }
            public global::System.DateTime EndDate { get { return (global::System.DateTime)this["EndDate"]; } set { this["EndDate"] = value; } }
        }

        public partial class TypeDataTable : MtDataTable<TypeRow> {
            public TypeDataTable() : base("Type", "idType", typeof(int), "Name", typeof(string)) {
                this.Columns["Name"].MaxLength = 255;
            }
            internal TypeDataTable(DataTable table) : base(table) { }
            public TypeRow NewTypeRow() { return this.NewTypedRow(); }
            public void AddTypeRow(TypeRow row) { this.Rows.Add(row); }
        }

        public partial class TypeRow : DataRow {
            internal TypeRow(DataRowBuilder rb) : base(rb) { }
            public int idType { get { return (int)this["idType"]; } set { this["idType"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
        }

        public partial class UnitDataTable : MtDataTable<UnitRow> {
            public UnitDataTable() : base("Unit", "idUnit", typeof(int), "idGoods", typeof(int),
                "Convert", typeof(int)) { }
            internal UnitDataTable(DataTable table) : base(table) { }
            public UnitRow NewUnitRow() { return this.NewTypedRow(); }
            public void AddUnitRow(UnitRow row) { this.Rows.Add(row); }
        }

        public partial class UnitRow : DataRow {
            internal UnitRow(DataRowBuilder rb) : base(rb) { }
            public int idUnit { get { return (int)this["idUnit"]; } set { this["idUnit"] = value; } }
            public int idGoods { get { return (int)this["idGoods"]; } set { this["idGoods"] = value; } }
            public int Convert { get { return (int)this["Convert"]; } set { this["Convert"] = value; } }
        }

        public partial class UnitNameDataTable : MtDataTable<UnitNameRow> {
            public UnitNameDataTable() : base("UnitName", "idUnit", typeof(int), "Name", typeof(string)) {
                this.Columns["Name"].MaxLength = 255;
            }
            internal UnitNameDataTable(DataTable table) : base(table) { }
            public UnitNameRow NewUnitNameRow() { return this.NewTypedRow(); }
            public void AddUnitNameRow(UnitNameRow row) { this.Rows.Add(row); }
        }

        public partial class UnitNameRow : DataRow {
            internal UnitNameRow(DataRowBuilder rb) : base(rb) { }
            public int idUnit { get { return (int)this["idUnit"]; } set { this["idUnit"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
        }

        public partial class WeightGoodsDataTable : MtDataTable<WeightGoodsRow> {
            public WeightGoodsDataTable() : base("WeightGoods", "idGoods", typeof(int),
                "WeightCoeff", typeof(int)) { }
            internal WeightGoodsDataTable(DataTable table) : base(table) { }
            public WeightGoodsRow NewWeightGoodsRow() { return this.NewTypedRow(); }
            public void AddWeightGoodsRow(WeightGoodsRow row) { this.Rows.Add(row); }
        }

        public partial class WeightGoodsRow : DataRow {
            internal WeightGoodsRow(DataRowBuilder rb) : base(rb) { }
            public int idGoods { get { return (int)this["idGoods"]; } set { this["idGoods"] = value; } }
            public int WeightCoeff { get { return (int)this["WeightCoeff"]; } set { this["WeightCoeff"] = value; } }
        }

        public partial class FormBuyerDataTable : MtDataTable<FormBuyerRow> {
            public FormBuyerDataTable() : base("FormBuyer", "idBuyer", typeof(int),
                "idFormBuyer", typeof(int), "Name", typeof(string), "INN", typeof(string),
                "Address", typeof(string)) {
                this.Columns["Name"].MaxLength = this.Columns["INN"].MaxLength = this.Columns["Address"].MaxLength = 255;
            }
            internal FormBuyerDataTable(DataTable table) : base(table) { }
            public FormBuyerRow NewFormBuyerRow() { return this.NewTypedRow(); }
            public void AddFormBuyerRow(FormBuyerRow row) { this.Rows.Add(row); }
        }

        public partial class FormBuyerRow : DataRow {
            internal FormBuyerRow(DataRowBuilder rb) : base(rb) { }
            public int idBuyer { get { return (int)this["idBuyer"]; } set { this["idBuyer"] = value; } }
            public int idFormBuyer { get { return (int)this["idFormBuyer"]; } set { this["idFormBuyer"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string INN { get { return (string)this["INN"]; } set { this["INN"] = value; } }
            public string Address { get { return (string)this["Address"]; } set { this["Address"] = value; } }
            public bool IsNameNull() { return this.IsNull("Name"); }
            public bool IsINNNull() { return this.IsNull("INN"); }
            public bool IsAddressNull() { return this.IsNull("Address"); }
        }

        public partial class PKORowDataTable : MtDataTable<PKORowRow> {
            public PKORowDataTable() : base("PKORow", "Num1CNakl", typeof(string)) {
                this.Columns["Num1CNakl"].MaxLength = 50;
            }
            internal PKORowDataTable(DataTable table) : base(table) { }
            public DataColumn Num1CNaklColumn { get { return this.Columns["Num1CNakl"]; } }
            public PKORowRow NewPKORowRow() { return this.NewTypedRow(); }
            public void AddPKORowRow(PKORowRow row) { this.Rows.Add(row); }
        }

        public partial class PKORowRow : DataRow {
            internal PKORowRow(DataRowBuilder rb) : base(rb) { }
            public string Num1CNakl { get { return (string)this["Num1CNakl"]; } set { this["Num1CNakl"] = value; } }
        }

        public partial class ActionLogDataTable : MtDataTable<ActionLogRow> {
            public ActionLogDataTable() : base("ActionLog", "idAction", typeof(int),
                "DatTim", typeof(global::System.DateTime), "idBuyPoint", typeof(int),
                "Comment", typeof(string)) {
                this.Columns["Comment"].MaxLength = 255;
            }
            internal ActionLogDataTable(DataTable table) : base(table) { }
            public ActionLogRow NewActionLogRow() { return this.NewTypedRow(); }
            public void AddActionLogRow(ActionLogRow row) { this.Rows.Add(row); }
        }

        public partial class ActionLogRow : DataRow {
            internal ActionLogRow(DataRowBuilder rb) : base(rb) { }
            public int idAction { get { return (int)this["idAction"]; } set { this["idAction"] = value; } }
            public global::System.DateTime DatTim { get { return (global::System.DateTime)this["DatTim"]; } set { this["DatTim"] = value; } }
            public int idBuyPoint { get { return (int)this["idBuyPoint"]; } set { this["idBuyPoint"] = value; } }
            public string Comment { get { return (string)this["Comment"]; } set { this["Comment"] = value; } }
        }
    }
}
