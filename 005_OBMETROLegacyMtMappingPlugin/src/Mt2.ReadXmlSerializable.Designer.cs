namespace OBMETRO.LegacyMtMappingPlugin {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
	public partial class Mt2 : global::System.Data.DataSet {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            OBMETRO.LegacyMtMappingPlugin.Mt2 cln = ((OBMETRO.LegacyMtMappingPlugin.Mt2)(base.Clone()));
            cln.InitVars();
            cln.SchemaSerializationMode = this.SchemaSerializationMode;
            return cln;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override bool ShouldSerializeTables() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override bool ShouldSerializeRelations() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override void ReadXmlSerializable(global::System.Xml.XmlReader reader) {
            if ((this.DetermineSchemaSerializationMode(reader) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {
                this.Reset();
                global::System.Data.DataSet ds = new global::System.Data.DataSet();
                ds.ReadXml(reader);
                if ((ds.Tables["AddInfoBP"] != null)) {
                    base.Tables.Add(new AddInfoBPDataTable(ds.Tables["AddInfoBP"]));
                }
                if ((ds.Tables["AddInfoFacing"] != null)) {
                    base.Tables.Add(new AddInfoFacingDataTable(ds.Tables["AddInfoFacing"]));
                }
                if ((ds.Tables["AdvertHead"] != null)) {
                    base.Tables.Add(new AdvertHeadDataTable(ds.Tables["AdvertHead"]));
                }
                if ((ds.Tables["AgentsInfo"] != null)) {
                    base.Tables.Add(new AgentsInfoDataTable(ds.Tables["AgentsInfo"]));
                }
                if ((ds.Tables["AssMin"] != null)) {
                    base.Tables.Add(new AssMinDataTable(ds.Tables["AssMin"]));
                }
                if ((ds.Tables["Attributes"] != null)) {
                    base.Tables.Add(new AttributesDataTable(ds.Tables["Attributes"]));
                }
                if ((ds.Tables["AttrNames"] != null)) {
                    base.Tables.Add(new AttrNamesDataTable(ds.Tables["AttrNames"]));
                }
                if ((ds.Tables["BarCode"] != null)) {
                    base.Tables.Add(new BarCodeDataTable(ds.Tables["BarCode"]));
                }
                if ((ds.Tables["BPComment"] != null)) {
                    base.Tables.Add(new BPCommentDataTable(ds.Tables["BPComment"]));
                }
                if ((ds.Tables["BuksLog"] != null)) {
                    base.Tables.Add(new BuksLogDataTable(ds.Tables["BuksLog"]));
                }
                if ((ds.Tables["Buyer"] != null)) {
                    base.Tables.Add(new BuyerDataTable(ds.Tables["Buyer"]));
                }
                if ((ds.Tables["Buypoint"] != null)) {
                    base.Tables.Add(new BuypointDataTable(ds.Tables["Buypoint"]));
                }
                if ((ds.Tables["BuypointClassifier"] != null)) {
                    base.Tables.Add(new BuypointClassifierDataTable(ds.Tables["BuypointClassifier"]));
                }
                if ((ds.Tables["BuypointFilterZones"] != null)) {
                    base.Tables.Add(new BuypointFilterZonesDataTable(ds.Tables["BuypointFilterZones"]));
                }
                if ((ds.Tables["BuyPointOrder"] != null)) {
                    base.Tables.Add(new BuyPointOrderDataTable(ds.Tables["BuyPointOrder"]));
                }
                if ((ds.Tables["BuyPointRests"] != null)) {
                    base.Tables.Add(new BuyPointRestsDataTable(ds.Tables["BuyPointRests"]));
                }
                if ((ds.Tables["BuyPointSC"] != null)) {
                    base.Tables.Add(new BuyPointSCDataTable(ds.Tables["BuyPointSC"]));
                }
                if ((ds.Tables["CAAInfo"] != null)) {
                    base.Tables.Add(new CAAInfoDataTable(ds.Tables["CAAInfo"]));
                }
                if ((ds.Tables["ChangedPrice"] != null)) {
                    base.Tables.Add(new ChangedPriceDataTable(ds.Tables["ChangedPrice"]));
                }
                if ((ds.Tables["class"] != null)) {
                    base.Tables.Add(new classDataTable(ds.Tables["class"]));
                }
                if ((ds.Tables["Classifier"] != null)) {
                    base.Tables.Add(new ClassifierDataTable(ds.Tables["Classifier"]));
                }
                if ((ds.Tables["ClassifierName"] != null)) {
                    base.Tables.Add(new ClassifierNameDataTable(ds.Tables["ClassifierName"]));
                }
                if ((ds.Tables["ClausChrg"] != null)) {
                    base.Tables.Add(new ClausChrgDataTable(ds.Tables["ClausChrg"]));
                }
                if ((ds.Tables["Comment"] != null)) {
                    base.Tables.Add(new CommentDataTable(ds.Tables["Comment"]));
                }
                if ((ds.Tables["Country"] != null)) {
                    base.Tables.Add(new CountryDataTable(ds.Tables["Country"]));
                }
                if ((ds.Tables["DDR"] != null)) {
                    base.Tables.Add(new DDRDataTable(ds.Tables["DDR"]));
                }
                if ((ds.Tables["debts"] != null)) {
                    base.Tables.Add(new debtsDataTable(ds.Tables["debts"]));
                }
                if ((ds.Tables["Declar"] != null)) {
                    base.Tables.Add(new DeclarDataTable(ds.Tables["Declar"]));
                }
                if ((ds.Tables["DesignStatus"] != null)) {
                    base.Tables.Add(new DesignStatusDataTable(ds.Tables["DesignStatus"]));
                }
                if ((ds.Tables["Discounts"] != null)) {
                    base.Tables.Add(new DiscountsDataTable(ds.Tables["Discounts"]));
                }
                if ((ds.Tables["DistribNet"] != null)) {
                    base.Tables.Add(new DistribNetDataTable(ds.Tables["DistribNet"]));
                }
                if ((ds.Tables["Distributor"] != null)) {
                    base.Tables.Add(new DistributorDataTable(ds.Tables["Distributor"]));
                }
                if ((ds.Tables["Doc"] != null)) {
                    base.Tables.Add(new DocDataTable(ds.Tables["Doc"]));
                }
                if ((ds.Tables["DocAttrs"] != null)) {
                    base.Tables.Add(new DocAttrsDataTable(ds.Tables["DocAttrs"]));
                }
                if ((ds.Tables["DocFirst"] != null)) {
                    base.Tables.Add(new DocFirstDataTable(ds.Tables["DocFirst"]));
                }
                if ((ds.Tables["DRPTOHead"] != null)) {
                    base.Tables.Add(new DRPTOHeadDataTable(ds.Tables["DRPTOHead"]));
                }
                if ((ds.Tables["DRPTORow"] != null)) {
                    base.Tables.Add(new DRPTORowDataTable(ds.Tables["DRPTORow"]));
                }
                if ((ds.Tables["EventLog"] != null)) {
                    base.Tables.Add(new EventLogDataTable(ds.Tables["EventLog"]));
                }
                if ((ds.Tables["ExcludedFilters"] != null)) {
                    base.Tables.Add(new ExcludedFiltersDataTable(ds.Tables["ExcludedFilters"]));
                }
                if ((ds.Tables["ExtraWttpAddress"] != null)) {
                    base.Tables.Add(new ExtraWttpAddressDataTable(ds.Tables["ExtraWttpAddress"]));
                }
                if ((ds.Tables["Facing"] != null)) {
                    base.Tables.Add(new FacingDataTable(ds.Tables["Facing"]));
                }
                if ((ds.Tables["FBDebts"] != null)) {
                    base.Tables.Add(new FBDebtsDataTable(ds.Tables["FBDebts"]));
                }
                if ((ds.Tables["FilterBuyPoint"] != null)) {
                    base.Tables.Add(new FilterBuyPointDataTable(ds.Tables["FilterBuyPoint"]));
                }
                if ((ds.Tables["Filters"] != null)) {
                    base.Tables.Add(new FiltersDataTable(ds.Tables["Filters"]));
                }
                if ((ds.Tables["FilterTypes"] != null)) {
                    base.Tables.Add(new FilterTypesDataTable(ds.Tables["FilterTypes"]));
                }
                if ((ds.Tables["GoodCategories"] != null)) {
                    base.Tables.Add(new GoodCategoriesDataTable(ds.Tables["GoodCategories"]));
                }
                if ((ds.Tables["GoodNetBuyPoint"] != null)) {
                    base.Tables.Add(new GoodNetBuyPointDataTable(ds.Tables["GoodNetBuyPoint"]));
                }
                if ((ds.Tables["Goods"] != null)) {
                    base.Tables.Add(new GoodsDataTable(ds.Tables["Goods"]));
                }
                if ((ds.Tables["GPSLog"] != null)) {
                    base.Tables.Add(new GPSLogDataTable(ds.Tables["GPSLog"]));
                }
                if ((ds.Tables["GroupGoods"] != null)) {
                    base.Tables.Add(new GroupGoodsDataTable(ds.Tables["GroupGoods"]));
                }
                if ((ds.Tables["GroupUnits"] != null)) {
                    base.Tables.Add(new GroupUnitsDataTable(ds.Tables["GroupUnits"]));
                }
                if ((ds.Tables["IndPrice"] != null)) {
                    base.Tables.Add(new IndPriceDataTable(ds.Tables["IndPrice"]));
                }
                if ((ds.Tables["Info"] != null)) {
                    base.Tables.Add(new InfoDataTable(ds.Tables["Info"]));
                }
                if ((ds.Tables["IntBPGroups"] != null)) {
                    base.Tables.Add(new IntBPGroupsDataTable(ds.Tables["IntBPGroups"]));
                }
                if ((ds.Tables["IntBPTypes"] != null)) {
                    base.Tables.Add(new IntBPTypesDataTable(ds.Tables["IntBPTypes"]));
                }
                if ((ds.Tables["IntDescriptions"] != null)) {
                    base.Tables.Add(new IntDescriptionsDataTable(ds.Tables["IntDescriptions"]));
                }
                if ((ds.Tables["IntDocHead"] != null)) {
                    base.Tables.Add(new IntDocHeadDataTable(ds.Tables["IntDocHead"]));
                }
                if ((ds.Tables["IntDocRow"] != null)) {
                    base.Tables.Add(new IntDocRowDataTable(ds.Tables["IntDocRow"]));
                }
                if ((ds.Tables["IntEnum"] != null)) {
                    base.Tables.Add(new IntEnumDataTable(ds.Tables["IntEnum"]));
                }
                if ((ds.Tables["Interrogations"] != null)) {
                    base.Tables.Add(new InterrogationsDataTable(ds.Tables["Interrogations"]));
                }
                if ((ds.Tables["IntGroups"] != null)) {
                    base.Tables.Add(new IntGroupsDataTable(ds.Tables["IntGroups"]));
                }
                if ((ds.Tables["IntHistory"] != null)) {
                    base.Tables.Add(new IntHistoryDataTable(ds.Tables["IntHistory"]));
                }
                if ((ds.Tables["IntInfo"] != null)) {
                    base.Tables.Add(new IntInfoDataTable(ds.Tables["IntInfo"]));
                }
                if ((ds.Tables["IntQuestions"] != null)) {
                    base.Tables.Add(new IntQuestionsDataTable(ds.Tables["IntQuestions"]));
                }
                if ((ds.Tables["IntRefTables"] != null)) {
                    base.Tables.Add(new IntRefTablesDataTable(ds.Tables["IntRefTables"]));
                }
                if ((ds.Tables["IntSubjects"] != null)) {
                    base.Tables.Add(new IntSubjectsDataTable(ds.Tables["IntSubjects"]));
                }
                if ((ds.Tables["IntTopics"] != null)) {
                    base.Tables.Add(new IntTopicsDataTable(ds.Tables["IntTopics"]));
                }
                if ((ds.Tables["LastOrders"] != null)) {
                    base.Tables.Add(new LastOrdersDataTable(ds.Tables["LastOrders"]));
                }
                if ((ds.Tables["LastSales"] != null)) {
                    base.Tables.Add(new LastSalesDataTable(ds.Tables["LastSales"]));
                }
                if ((ds.Tables["MerchCalc"] != null)) {
                    base.Tables.Add(new MerchCalcDataTable(ds.Tables["MerchCalc"]));
                }
                if ((ds.Tables["MerchHead"] != null)) {
                    base.Tables.Add(new MerchHeadDataTable(ds.Tables["MerchHead"]));
                }
                if ((ds.Tables["MerchRow"] != null)) {
                    base.Tables.Add(new MerchRowDataTable(ds.Tables["MerchRow"]));
                }
                if ((ds.Tables["Messages"] != null)) {
                    base.Tables.Add(new MessagesDataTable(ds.Tables["Messages"]));
                }
                if ((ds.Tables["Mol"] != null)) {
                    base.Tables.Add(new MolDataTable(ds.Tables["Mol"]));
                }
                if ((ds.Tables["MoneyReq"] != null)) {
                    base.Tables.Add(new MoneyReqDataTable(ds.Tables["MoneyReq"]));
                }
                if ((ds.Tables["OrderHead"] != null)) {
                    base.Tables.Add(new OrderHeadDataTable(ds.Tables["OrderHead"]));
                }
                if ((ds.Tables["OrderRow"] != null)) {
                    base.Tables.Add(new OrderRowDataTable(ds.Tables["OrderRow"]));
                }
                if ((ds.Tables["Outercodes"] != null)) {
                    base.Tables.Add(new OutercodesDataTable(ds.Tables["Outercodes"]));
                }
                if ((ds.Tables["PdaInfo"] != null)) {
                    base.Tables.Add(new PdaInfoDataTable(ds.Tables["PdaInfo"]));
                }
                if ((ds.Tables["Phones"] != null)) {
                    base.Tables.Add(new PhonesDataTable(ds.Tables["Phones"]));
                }
                if ((ds.Tables["Photohead"] != null)) {
                    base.Tables.Add(new PhotoheadDataTable(ds.Tables["Photohead"]));
                }
                if ((ds.Tables["PhotoObjects"] != null)) {
                    base.Tables.Add(new PhotoObjectsDataTable(ds.Tables["PhotoObjects"]));
                }
                if ((ds.Tables["Photorow"] != null)) {
                    base.Tables.Add(new PhotorowDataTable(ds.Tables["Photorow"]));
                }
                if ((ds.Tables["Photos"] != null)) {
                    base.Tables.Add(new PhotosDataTable(ds.Tables["Photos"]));
                }
                if ((ds.Tables["PkoHead"] != null)) {
                    base.Tables.Add(new PkoHeadDataTable(ds.Tables["PkoHead"]));
                }
                if ((ds.Tables["Plan"] != null)) {
                    base.Tables.Add(new PlanDataTable(ds.Tables["Plan"]));
                }
                if ((ds.Tables["PlanPeriods"] != null)) {
                    base.Tables.Add(new PlanPeriodsDataTable(ds.Tables["PlanPeriods"]));
                }
                if ((ds.Tables["PredefAttrs"] != null)) {
                    base.Tables.Add(new PredefAttrsDataTable(ds.Tables["PredefAttrs"]));
                }
                if ((ds.Tables["PriceList"] != null)) {
                    base.Tables.Add(new PriceListDataTable(ds.Tables["PriceList"]));
                }
                if ((ds.Tables["PriceType"] != null)) {
                    base.Tables.Add(new PriceTypeDataTable(ds.Tables["PriceType"]));
                }
                if ((ds.Tables["PriceTypeZone"] != null)) {
                    base.Tables.Add(new PriceTypeZoneDataTable(ds.Tables["PriceTypeZone"]));
                }
                if ((ds.Tables["prnDoc"] != null)) {
                    base.Tables.Add(new prnDocDataTable(ds.Tables["prnDoc"]));
                }
                if ((ds.Tables["QuantLimit"] != null)) {
                    base.Tables.Add(new QuantLimitDataTable(ds.Tables["QuantLimit"]));
                }
                if ((ds.Tables["QWHist"] != null)) {
                    base.Tables.Add(new QWHistDataTable(ds.Tables["QWHist"]));
                }
                if ((ds.Tables["Reason"] != null)) {
                    base.Tables.Add(new ReasonDataTable(ds.Tables["Reason"]));
                }
                if ((ds.Tables["ReasonLate"] != null)) {
                    base.Tables.Add(new ReasonLateDataTable(ds.Tables["ReasonLate"]));
                }
                if ((ds.Tables["RecRests"] != null)) {
                    base.Tables.Add(new RecRestsDataTable(ds.Tables["RecRests"]));
                }
                if ((ds.Tables["References"] != null)) {
                    base.Tables.Add(new ReferencesDataTable(ds.Tables["References"]));
                }
                if ((ds.Tables["RequestHead"] != null)) {
                    base.Tables.Add(new RequestHeadDataTable(ds.Tables["RequestHead"]));
                }
                if ((ds.Tables["RequestRow"] != null)) {
                    base.Tables.Add(new RequestRowDataTable(ds.Tables["RequestRow"]));
                }
                if ((ds.Tables["Rests"] != null)) {
                    base.Tables.Add(new RestsDataTable(ds.Tables["Rests"]));
                }
                if ((ds.Tables["RGPGhead"] != null)) {
                    base.Tables.Add(new RGPGheadDataTable(ds.Tables["RGPGhead"]));
                }
                if ((ds.Tables["RGPGRow"] != null)) {
                    base.Tables.Add(new RGPGRowDataTable(ds.Tables["RGPGRow"]));
                }
                if ((ds.Tables["Rights"] != null)) {
                    base.Tables.Add(new RightsDataTable(ds.Tables["Rights"]));
                }
                if ((ds.Tables["RKO"] != null)) {
                    base.Tables.Add(new RKODataTable(ds.Tables["RKO"]));
                }
                if ((ds.Tables["RNBPHead"] != null)) {
                    base.Tables.Add(new RNBPHeadDataTable(ds.Tables["RNBPHead"]));
                }
                if ((ds.Tables["RNBProw"] != null)) {
                    base.Tables.Add(new RNBProwDataTable(ds.Tables["RNBProw"]));
                }
                if ((ds.Tables["RouteDay"] != null)) {
                    base.Tables.Add(new RouteDayDataTable(ds.Tables["RouteDay"]));
                }
                if ((ds.Tables["RouteDayHist"] != null)) {
                    base.Tables.Add(new RouteDayHistDataTable(ds.Tables["RouteDayHist"]));
                }
                if ((ds.Tables["RPTOHead"] != null)) {
                    base.Tables.Add(new RPTOHeadDataTable(ds.Tables["RPTOHead"]));
                }
                if ((ds.Tables["RPTORow"] != null)) {
                    base.Tables.Add(new RPTORowDataTable(ds.Tables["RPTORow"]));
                }
                if ((ds.Tables["SaleCond"] != null)) {
                    base.Tables.Add(new SaleCondDataTable(ds.Tables["SaleCond"]));
                }
                if ((ds.Tables["Saler"] != null)) {
                    base.Tables.Add(new SalerDataTable(ds.Tables["Saler"]));
                }
                if ((ds.Tables["SampleLog"] != null)) {
                    base.Tables.Add(new SampleLogDataTable(ds.Tables["SampleLog"]));
                }
                if ((ds.Tables["StartEndHead"] != null)) {
                    base.Tables.Add(new StartEndHeadDataTable(ds.Tables["StartEndHead"]));
                }
                if ((ds.Tables["StorageRests"] != null)) {
                    base.Tables.Add(new StorageRestsDataTable(ds.Tables["StorageRests"]));
                }
                if ((ds.Tables["Store"] != null)) {
                    base.Tables.Add(new StoreDataTable(ds.Tables["Store"]));
                }
                if ((ds.Tables["Task"] != null)) {
                    base.Tables.Add(new TaskDataTable(ds.Tables["Task"]));
                }
                if ((ds.Tables["TaskIssue"] != null)) {
                    base.Tables.Add(new TaskIssueDataTable(ds.Tables["TaskIssue"]));
                }
                if ((ds.Tables["TaskType"] != null)) {
                    base.Tables.Add(new TaskTypeDataTable(ds.Tables["TaskType"]));
                }
                if ((ds.Tables["Treates"] != null)) {
                    base.Tables.Add(new TreatesDataTable(ds.Tables["Treates"]));
                }
                if ((ds.Tables["Type"] != null)) {
                    base.Tables.Add(new TypeDataTable(ds.Tables["Type"]));
                }
                if ((ds.Tables["Unit"] != null)) {
                    base.Tables.Add(new UnitDataTable(ds.Tables["Unit"]));
                }
                if ((ds.Tables["UnitName"] != null)) {
                    base.Tables.Add(new UnitNameDataTable(ds.Tables["UnitName"]));
                }
                if ((ds.Tables["UploadedDoc"] != null)) {
                    base.Tables.Add(new UploadedDocDataTable(ds.Tables["UploadedDoc"]));
                }
                if ((ds.Tables["ValName"] != null)) {
                    base.Tables.Add(new ValNameDataTable(ds.Tables["ValName"]));
                }
                if ((ds.Tables["VisitDateAdd"] != null)) {
                    base.Tables.Add(new VisitDateAddDataTable(ds.Tables["VisitDateAdd"]));
                }
                if ((ds.Tables["WeightGoods"] != null)) {
                    base.Tables.Add(new WeightGoodsDataTable(ds.Tables["WeightGoods"]));
                }
                if ((ds.Tables["Workday"] != null)) {
                    base.Tables.Add(new WorkdayDataTable(ds.Tables["Workday"]));
                }
                if ((ds.Tables["WorkdayTask"] != null)) {
                    base.Tables.Add(new WorkdayTaskDataTable(ds.Tables["WorkdayTask"]));
                }
                if ((ds.Tables["UploadTables"] != null)) {
                    base.Tables.Add(new UploadTablesDataTable(ds.Tables["UploadTables"]));
                }
                if ((ds.Tables["AdvertRow"] != null)) {
                    base.Tables.Add(new AdvertRowDataTable(ds.Tables["AdvertRow"]));
                }
                if ((ds.Tables["FilterGoods"] != null)) {
                    base.Tables.Add(new FilterGoodsDataTable(ds.Tables["FilterGoods"]));
                }
                if ((ds.Tables["FormBuyer"] != null)) {
                    base.Tables.Add(new FormBuyerDataTable(ds.Tables["FormBuyer"]));
                }
                if ((ds.Tables["PKORow"] != null)) {
                    base.Tables.Add(new PKORowDataTable(ds.Tables["PKORow"]));
                }
                if ((ds.Tables["ActionLog"] != null)) {
                    base.Tables.Add(new ActionLogDataTable(ds.Tables["ActionLog"]));
                }
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                this.Merge(ds, false, System.Data.MissingSchemaAction.Add);
                this.InitVars();
            }
            else {
                this.ReadXml(reader);
                this.InitVars();
            }
        }

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
		protected override global::System.Xml.Schema.XmlSchema GetSchemaSerializable() {
            global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream();
			this.WriteXmlSchema(new global::System.Xml.XmlTextWriter(stream, null));
			stream.Position = 0;
            return global::System.Xml.Schema.XmlSchema.Read(new global::System.Xml.XmlTextReader(stream), null);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        internal void InitVars() {
            this.InitVars(true);
		}
    }
}

#pragma warning restore 1591
