#pragma warning disable 1591

namespace OBMETRO.LegacyMtMappingPlugin {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("Mt2")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class Mt2 : global::System.Data.DataSet {
        
        private AddInfoBPDataTable tableAddInfoBP;
        private AddInfoFacingDataTable tableAddInfoFacing;
        private AdvertHeadDataTable tableAdvertHead;
        private AgentsInfoDataTable tableAgentsInfo;
        private AssMinDataTable tableAssMin;
        private AttributesDataTable tableAttributes;
        private AttrNamesDataTable tableAttrNames;
        private BarCodeDataTable tableBarCode;
        private BPCommentDataTable tableBPComment;
        private BuksLogDataTable tableBuksLog;
        private BuyerDataTable tableBuyer;
        private BuypointDataTable tableBuypoint;
        private BuypointClassifierDataTable tableBuypointClassifier;
        private BuypointFilterZonesDataTable tableBuypointFilterZones;
        private BuyPointOrderDataTable tableBuyPointOrder;
        private BuyPointRestsDataTable tableBuyPointRests;
        private BuyPointSCDataTable tableBuyPointSC;
        private CAAInfoDataTable tableCAAInfo;
        private ChangedPriceDataTable tableChangedPrice;
        private classDataTable tableclass;
        private ClassifierDataTable tableClassifier;
        private ClassifierNameDataTable tableClassifierName;
        private ClausChrgDataTable tableClausChrg;
        private CommentDataTable tableComment;
        private CountryDataTable tableCountry;
        private DDRDataTable tableDDR;
        private debtsDataTable tabledebts;
        private DeclarDataTable tableDeclar;
        private DesignStatusDataTable tableDesignStatus;
        private DiscountsDataTable tableDiscounts;
        private DistribNetDataTable tableDistribNet;
        private DistributorDataTable tableDistributor;
        private DocDataTable tableDoc;
        private DocAttrsDataTable tableDocAttrs;
        private DocFirstDataTable tableDocFirst;
        private DRPTOHeadDataTable tableDRPTOHead;
        private DRPTORowDataTable tableDRPTORow;
        private EventLogDataTable tableEventLog;
        private ExcludedFiltersDataTable tableExcludedFilters;
        private ExtraWttpAddressDataTable tableExtraWttpAddress;
        private FacingDataTable tableFacing;
        private FBDebtsDataTable tableFBDebts;
        private FilterBuyPointDataTable tableFilterBuyPoint;
        private FiltersDataTable tableFilters;
        private FilterTypesDataTable tableFilterTypes;
        private GoodCategoriesDataTable tableGoodCategories;
        private GoodNetBuyPointDataTable tableGoodNetBuyPoint;
        private GoodsDataTable tableGoods;
        private GPSLogDataTable tableGPSLog;
        private GroupGoodsDataTable tableGroupGoods;
        private GroupUnitsDataTable tableGroupUnits;
        private IndPriceDataTable tableIndPrice;
        private InfoDataTable tableInfo;
        private IntBPGroupsDataTable tableIntBPGroups;
        private IntBPTypesDataTable tableIntBPTypes;
        private IntDescriptionsDataTable tableIntDescriptions;
        private IntDocHeadDataTable tableIntDocHead;
        private IntDocRowDataTable tableIntDocRow;
        private IntEnumDataTable tableIntEnum;
        private InterrogationsDataTable tableInterrogations;
        private IntGroupsDataTable tableIntGroups;
        private IntHistoryDataTable tableIntHistory;
        private IntInfoDataTable tableIntInfo;
        private IntQuestionsDataTable tableIntQuestions;
        private IntRefTablesDataTable tableIntRefTables;
        private IntSubjectsDataTable tableIntSubjects;
        private IntTopicsDataTable tableIntTopics;
        private LastOrdersDataTable tableLastOrders;
        private LastSalesDataTable tableLastSales;
        private MerchCalcDataTable tableMerchCalc;
        private MerchHeadDataTable tableMerchHead;
        private MerchRowDataTable tableMerchRow;
        private MessagesDataTable tableMessages;
        private MolDataTable tableMol;
        private MoneyReqDataTable tableMoneyReq;
        private OrderHeadDataTable tableOrderHead;
        private OrderRowDataTable tableOrderRow;
        private OutercodesDataTable tableOutercodes;
        private PdaInfoDataTable tablePdaInfo;
        private PhonesDataTable tablePhones;
        private PhotoheadDataTable tablePhotohead;
        private PhotoObjectsDataTable tablePhotoObjects;
        private PhotorowDataTable tablePhotorow;
        private PhotosDataTable tablePhotos;
        private PkoHeadDataTable tablePkoHead;
        private PlanDataTable tablePlan;
        private PlanPeriodsDataTable tablePlanPeriods;
        private PredefAttrsDataTable tablePredefAttrs;
        private PriceListDataTable tablePriceList;
        private PriceTypeDataTable tablePriceType;
        private PriceTypeZoneDataTable tablePriceTypeZone;
        private prnDocDataTable tableprnDoc;
        private QuantLimitDataTable tableQuantLimit;
        private QWHistDataTable tableQWHist;
        private ReasonDataTable tableReason;
        private ReasonLateDataTable tableReasonLate;
        private RecRestsDataTable tableRecRests;
        private ReferencesDataTable tableReferences;
        private RequestHeadDataTable tableRequestHead;
        private RequestRowDataTable tableRequestRow;
        private RestsDataTable tableRests;
        private RGPGheadDataTable tableRGPGhead;
        private RGPGRowDataTable tableRGPGRow;
        private RightsDataTable tableRights;
        private RKODataTable tableRKO;
        private RNBPHeadDataTable tableRNBPHead;
        private RNBProwDataTable tableRNBProw;
        private RouteDayDataTable tableRouteDay;
        private RouteDayHistDataTable tableRouteDayHist;
        private RPTOHeadDataTable tableRPTOHead;
        private RPTORowDataTable tableRPTORow;
        private SaleCondDataTable tableSaleCond;
        private SalerDataTable tableSaler;
        private SampleLogDataTable tableSampleLog;
        private StartEndHeadDataTable tableStartEndHead;
        private StorageRestsDataTable tableStorageRests;
        private StoreDataTable tableStore;
        private TaskDataTable tableTask;
        private TaskIssueDataTable tableTaskIssue;
        private TaskTypeDataTable tableTaskType;
        private TreatesDataTable tableTreates;
        private TypeDataTable tableType;
        private UnitDataTable tableUnit;
        private UnitNameDataTable tableUnitName;
        private UploadedDocDataTable tableUploadedDoc;
        private ValNameDataTable tableValName;
        private VisitDateAddDataTable tableVisitDateAdd;
        private WeightGoodsDataTable tableWeightGoods;
        private WorkdayDataTable tableWorkday;
        private WorkdayTaskDataTable tableWorkdayTask;
        private UploadTablesDataTable tableUploadTables;
        private AdvertRowDataTable tableAdvertRow;
        private FilterGoodsDataTable tableFilterGoods;
        private FormBuyerDataTable tableFormBuyer;
        private PKORowDataTable tablePKORow;
        private ActionLogDataTable tableActionLog;
        
        private global::System.Data.SchemaSerializationMode _schemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;

		[global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        public Mt2() {
			this.BeginInit();
			this.InitClass();
			global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler1 = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
			base.Tables.CollectionChanged += schemaChangedHandler1;
			base.Relations.CollectionChanged += schemaChangedHandler1;
			this.EndInit();
        }

		public override global::System.Data.SchemaSerializationMode SchemaSerializationMode {
			get {
				return this._schemaSerializationMode;
			}
			set {
				this._schemaSerializationMode = value;
			}
		}
		[global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        public new global::System.Data.DataTableCollection Tables {
            get {
                return base.Tables;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        public new global::System.Data.DataRelationCollection Relations {
            get {
                return base.Relations;
            }
        }
    }
}

#pragma warning restore 1591
