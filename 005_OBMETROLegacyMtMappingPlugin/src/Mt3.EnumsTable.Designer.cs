namespace OBMETRO.LegacyMtMappingPlugin {
    partial class Mt3 {
        partial class EnumsDataTable : global::System.Data.TypedTableBase<EnumsRow> {
            public override void EndInit() {
                base.EndInit();
        this.AddEnumsRow(((long)(0)), "System", "System", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(1267)), "ConstType_GPSLogEnable_Alvays", "Вести лог при включенном КПК и в спящем режиме", 2, "лог данных GPS ведется при включенном КПК и в спящем режиме", ((short)(0)));
        this.AddEnumsRow(((long)(1265)), "ConstType_GPSLogEnable_Disable", "Не вести лог", 0, "лог данных GPS не ведется на КПК", ((short)(0)));
        this.AddEnumsRow(((long)(1266)), "ConstType_GPSLogEnable_OnPower", "Вести лог при включенном КПК ", 1, "лог данных GPS ведется только при включенном КПК", ((short)(0)));
        this.AddEnumsRow(((long)(673)), "ConstType_PayKind_Nowpayment", "Оплата при отгрузке", 1, "Оплата при отгрузке", ((short)(0)));
        this.AddEnumsRow(((long)(674)), "ConstType_PayKind_Postpayment", "Оплата с отсрочкой платежа", 2, "Оплата с отсрочкой платежа", ((short)(0)));
        this.AddEnumsRow(((long)(675)), "ConstType_PayKind_Prepayment", "Предоплата", 3, "Предоплата", ((short)(0)));
        this.AddEnumsRow(((long)(341)), "ConstType_PreorderRestsStorageType_AgntLandStorage", "Наземный склад агента", 2, "значение константы PreorderRestsStorageType", ((short)(0)));
        this.AddEnumsRow(((long)(342)), "ConstType_PreorderRestsStorageType_AllStorages", "По всем складам", 0, "значение константы PreorderRestsStorageType", ((short)(0)));
        this.AddEnumsRow(((long)(340)), "ConstType_PreorderRestsStorageType_PreorderStorage", "Склад резервирования для сбора заказа", 1, "значение константы PreorderRestsStorageType", ((short)(0)));
        this.AddEnumsRow(((long)(328)), "ConstType_RouteWeekCount_Four", "Четыре недели", 4, "значение константы RouteWeekCount", ((short)(0)));
        this.AddEnumsRow(((long)(325)), "ConstType_RouteWeekCount_One", "Одна неделя", 1, "значение константы RouteWeekCount", ((short)(0)));
        this.AddEnumsRow(((long)(327)), "ConstType_RouteWeekCount_Three", "Три недели", 3, "значение константы RouteWeekCount", ((short)(0)));
        this.AddEnumsRow(((long)(326)), "ConstType_RouteWeekCount_Two", "Две недели", 2, "значение константы RouteWeekCount", ((short)(0)));
        this.AddEnumsRow(((long)(347)), "ConstType_UseLastSalesOrOrders_Orders", "Только по сборам заказов", 2, "Формирование последних предзаказов", ((short)(0)));
        this.AddEnumsRow(((long)(346)), "ConstType_UseLastSalesOrOrders_Sales", "Только по продажам", 1, "Формирование последних продаж", ((short)(0)));
        this.AddEnumsRow(((long)(310)), "ConstType_BypointName_BuyPoint", "Вывеска", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(311)), "ConstType_BypointName_BuyPoint(Buyer)", "Вывеска (Владелец)", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(312)), "ConstType_BypointName_Buyer(Buypoint)", "Владелец (Вывеска)", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(313)), "ConstType_BypointName_BuyPoint(Address)", "Вывеска (Адрес)", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(314)), "ConstType_BypointName_BuyPointCode", "Код ТТ Вывеска", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(315)), "ConstType_BypointName_BuyPointCode(Address)", "Код ТТ Вывеска (Адрес)", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(1027)), "ConstType_BypointName_BuyPointName(Address)", "Наименование ТТ (Адрес)", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(2013)), "ConstType_BypointName_Buyer(Address)BuyPointName", "Владелец (Адрес) Наименование ТТ", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(2014)), "ConstType_BypointName_BuyPointName(Address)Buyer", "Наименование ТТ (Адрес) Владелец", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(2015)), "ConstType_BypointName_BuyPointName(Name)", "Наименование ТТ", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(31)), "Goods_Type_AdvertGoods", "Рекламный товар", 31, "", ((short)(0)));
        this.AddEnumsRow(((long)(700)), "Goods_Type_Competitor", "Товар конкурентов", 0, "Товар конкурентов", ((short)(0)));
        this.AddEnumsRow(((long)(32)), "Goods_Type_Equipment", "Оборудование", 32, "", ((short)(0)));
        this.AddEnumsRow(((long)(30)), "Goods_Type_Goods", "Товар", 30, "", ((short)(0)));
        this.AddEnumsRow(((long)(771)), "Goods_Type_Mix", "Микс", 0, "микс товаров", ((short)(0)));
        this.AddEnumsRow(((long)(33)), "Goods_Type_Perquisition", "Вопрос", 33, "", ((short)(0)));
        this.AddEnumsRow(((long)(701)), "Goods_Type_SurveyQuestion", "Вопрос ОЛ", 0, "вопрос для опросного листа", ((short)(0)));
        this.AddEnumsRow(((long)(492)), "OrgStructure_Right_AllowBackGoodInRoute", "Разрешить возвращать товар на маршруте", 41, "Разрешить возвращать товар на маршруте", ((short)(0)));
        this.AddEnumsRow(((long)(487)), "OrgStructure_Right_AllowChangePriceInPDA", "Разрешить изменение цен в КПК", 35, "Разрешить изменение цен в КПК", ((short)(0)));
        this.AddEnumsRow(((long)(483)), "OrgStructure_Right_AllowChangeRoute", "Разрешить изменять маршрут", 9, "Разрешить изменять маршрут", ((short)(0)));
        this.AddEnumsRow(((long)(665)), "OrgStructure_Right_AllowCreate", "Создавать", 0, "Создавать", ((short)(0)));
        this.AddEnumsRow(((long)(488)), "OrgStructure_Right_AllowCreateMultyDaysRoute", "Разрешать создание многодневного маршрута", 113, "Разрешать создание многодневного маршрута", ((short)(0)));
        this.AddEnumsRow(((long)(666)), "OrgStructure_Right_AllowEdit", "Редактировать", 0, "Редактировать", ((short)(0)));
        this.AddEnumsRow(((long)(988)), "OrgStructure_Right_AllowFreeAmount", "Оприходовать сумму по кассе независимо от наличия неоплаченных накладных", 131, "Оприходовать сумму по кассе независимо от наличия неоплаченных накладных", ((short)(0)));
        this.AddEnumsRow(((long)(2193)), "OrgStructure_Right_AllowImportRouteChanges", "Загружать изменения в маршруте", 0, "Разрешить загружать изменения маршрута из КПК", ((short)(0)));
        this.AddEnumsRow(((long)(496)), "OrgStructure_Right_AllowRetail", "Разрешить продавать в розницу", 69, "Разрешить продавать в розницу", ((short)(0)));
        this.AddEnumsRow(((long)(1060)), "OrgStructure_Right_AllowSaveLimitOutDoc", "Разрешить сохранение документа при превышении лимита суммы или занижении суммы предзаказа", 150, "Сохранение документа при превышении лимита суммы или занижении суммы предзаказа", ((short)(0)));
        this.AddEnumsRow(((long)(504)), "OrgStructure_Right_AllowSettings", "Разрешить использование", 0, "Разрешить использование", ((short)(0)));
        this.AddEnumsRow(((long)(468)), "OrgStructure_Right_AllowUnLoadOrderRetail", "Разрешить оформлять отгрузку/заказ с отсрочкой в розницу", 2, "Разрешить оформлять  отгрузку/заказ с отсрочкой в розницу", ((short)(0)));
        this.AddEnumsRow(((long)(471)), "OrgStructure_Right_AllowUseDiscount", "Разрешить использование скидки на товар, группу товара и документ", 42, "Разрешить использование скидки на товар, группу товара и документ", ((short)(0)));
        this.AddEnumsRow(((long)(470)), "OrgStructure_Right_AllowUseExtra", "Разрешить использование наценки на товар, группу товара и документ", 89, "Разрешить использование наценки на товар, группу товара и документ", ((short)(0)));
        this.AddEnumsRow(((long)(1020)), "OrgStructure_Right_AllowUsePrinter", "Запретить использование принтера", 60, "Запретить использование принтера", ((short)(0)));
        this.AddEnumsRow(((long)(469)), "OrgStructure_Right_AskPayTypeForDeferredPayment", "Запрашивать тип оплаты для отсроченного платежа", 38, "Запрашивать тип оплаты для отсроченного платежа", ((short)(0)));
        this.AddEnumsRow(((long)(478)), "OrgStructure_Right_AskPriceForMerchandayzing", "Запрашивать цену в ЭД «Мерчандайзинг»", 10, "Запрашивать цену в ЭД «Мерчандайзинг»", ((short)(0)));
        this.AddEnumsRow(((long)(482)), "OrgStructure_Right_AskPriceLowerMinimum", "Запретить ввод цены ниже минимальной", 56, "Запретить ввод цены ниже минимальной", ((short)(0)));
        this.AddEnumsRow(((long)(494)), "OrgStructure_Right_BeginWorkPDAWithAgentWorkDayDoc", "Начало работы в КПК с ЭД «Рабочий день агента»", 45, "Начало работы в КПК с ЭД «Рабочий день агента»", ((short)(0)));
        this.AddEnumsRow(((long)(475)), "OrgStructure_Right_CheckPreOrderSumOnUpLimitDebt", "Проверять сумму предзаказа на превышение лимита задолженности", 98, "Проверять сумму предзаказа на превышение лимита задолженности", ((short)(0)));
        this.AddEnumsRow(((long)(472)), "OrgStructure_Right_ChoiseJuridPersonAsSellerPDA", "Выбор юридического лица – продавца в КПК", 43, "Выбор юридического лица – продавца в КПК", ((short)(0)));
        this.AddEnumsRow(((long)(2170)), "OrgStructure_Right_CreatePreorderWithoutVisit", "Создавать ЭД «Сбор заказа» без начала работы с торговой точкой", 166, "Создавать ЭД «Сбор заказа» без начала работы с ТТ", ((short)(0)));
        this.AddEnumsRow(((long)(465)), "OrgStructure_Right_DocEdit", "Редактирование", 0, "Редактирование", ((short)(0)));
        this.AddEnumsRow(((long)(464)), "OrgStructure_Right_DocView", "Просмотр", 0, "Просмотр", ((short)(0)));
        this.AddEnumsRow(((long)(480)), "OrgStructure_Right_DontCheckAdvertisingRemains", "Не контролировать наличие рек. остатков", 110, "Не контролировать наличие рекомендуемых остатков", ((short)(0)));
        this.AddEnumsRow(((long)(485)), "OrgStructure_Right_EditBuyPointAddress", "Редактировать адрес торговой точки", 17, "Редактировать адрес торговой точки", ((short)(0)));
        this.AddEnumsRow(((long)(484)), "OrgStructure_Right_EditBuyPointName", "Редактировать наименование торговой точки", 16, "Редактировать наименование торговой точки", ((short)(0)));
        this.AddEnumsRow(((long)(908)), "OrgStructure_Right_EditPivotReports", "Редактирование", 908, "Редактирование", ((short)(0)));
        this.AddEnumsRow(((long)(502)), "OrgStructure_Right_ForbidChangDocCrtBeforOpnRoute", "Запретить изменять и удалять документы, созданные ранее даты открытия текущего дневного маршрута", 114, "Запрещать изменять и удалять документы, созданные ранее даты открытия текущего дневного маршрута", ((short)(0)));
        this.AddEnumsRow(((long)(486)), "OrgStructure_Right_ForbidInputIntoPDANewData", "Запретить ввод новых торговых точек/владельцев/контрагентов на КПК", 33, "Запретить в КПК ввод новых торговых точек, покупателей и формальных покупателей", ((short)(0)));
        this.AddEnumsRow(((long)(476)), "OrgStructure_Right_ForbidSavePreOrdWithUpLimitDebt", "Запрещать сохранять заказ с превышением лимита задолжненности по оплате при отгрузке или предоплате", 103, "Запрещать сохранять ЭД «Сбор заказа» с превышением лимита задолжненности по «Оплате при отгрузке» или «Предоплате»", ((short)(0)));
        this.AddEnumsRow(((long)(500)), "OrgStructure_Right_ForbidShowUnitsWithFactLessOne", "Запретить показывать единицы измерения с приведенным коэффициентом меньше 1 (для весового товара)", 88, "Запретить показывать единицы измерения с приведенным коэффициентом меньше 1 (для весового товара)", ((short)(0)));
        this.AddEnumsRow(((long)(909)), "OrgStructure_Right_FormInStartPivotReports", "Формирование при старте системы", 909, "Формирование при старте системы", ((short)(0)));
        this.AddEnumsRow(((long)(907)), "OrgStructure_Right_FormPivotReports", "Формирование", 907, "Формирование", ((short)(0)));
        this.AddEnumsRow(((long)(2175)), "OrgStructure_Right_GPSLogEnable", "Включение GPS-лога в \"ST – Мобильная торговля\"", 54, "Возможность вести GPS-лог на КПК.", ((short)(0)));
        this.AddEnumsRow(((long)(2171)), "OrgStructure_Right_HideStoreRestColumn", "Скрывать колонку складских остатков в ЭД «Сбор заказа»", 0, "Скрывать колонку складских остатков в ЭД «Сбор заказа»", ((short)(0)));
        this.AddEnumsRow(((long)(781)), "OrgStructure_Right_JournalEdit", "Редактирование", 0, "Редактирование", ((short)(0)));
        this.AddEnumsRow(((long)(782)), "OrgStructure_Right_JournalView", "Просмотр", 0, "Просмотр", ((short)(0)));
        this.AddEnumsRow(((long)(499)), "OrgStructure_Right_LoadGoodAtExceedLimit", "Отгружать товар при превышении лимита", 81, "Отгружать товар при превышении лимита", ((short)(0)));
        this.AddEnumsRow(((long)(495)), "OrgStructure_Right_LockAccessToAdminSettings", "Блокировать доступ к административным настройкам", 62, "Блокировать доступ к административным настройкам", ((short)(0)));
        this.AddEnumsRow(((long)(490)), "OrgStructure_Right_MarkFormCaseVisitBuyPoint", "Отметка о посещении точки внизу формы", 19, "Отметка о посещении точки внизу формы", ((short)(0)));
        this.AddEnumsRow(((long)(2185)), "OrgStructure_Right_PrintFullCheck", "Печатать полную форму товарного чека/памятки", 30, "Печатать полную форму товарного чека/памятки", ((short)(0)));
        this.AddEnumsRow(((long)(2190)), "OrgStructure_Right_PunchBabkRecvisit", "Печатать в накладной банковские реквизиты продавца", 36, "Печать в накладной банковских реквизитов продавца", ((short)(0)));
        this.AddEnumsRow(((long)(2186)), "OrgStructure_Right_PunchRetailKKM", "Печатать чек ККМ при розничной продаже", 5, "Печатать чек ККМ при розничной продаже", ((short)(0)));
        this.AddEnumsRow(((long)(1280)), "OrgStructure_Right_ReadDocPackage", "Просмотр", 0, "Просмотр", ((short)(0)));
        this.AddEnumsRow(((long)(1282)), "OrgStructure_Right_RealizationDocPackage", "Проведение", 0, "Проведение", ((short)(0)));
        this.AddEnumsRow(((long)(463)), "OrgStructure_Right_RefEditAll", "Редактировать все", 0, "Редактировать все", ((short)(0)));
        this.AddEnumsRow(((long)(777)), "OrgStructure_Right_RefEditOnly", "Редактировать только", 0, "Редактировать только", ((short)(0)));
        this.AddEnumsRow(((long)(776)), "OrgStructure_Right_RefEditOutwith", "Редактировать кроме", 0, "Редактировать кроме", ((short)(0)));
        this.AddEnumsRow(((long)(775)), "OrgStructure_Right_RefNone", "Нет прав", 0, "Нет прав", ((short)(0)));
        this.AddEnumsRow(((long)(462)), "OrgStructure_Right_RefViewAll", "Просмотр всех", 0, "Просмотр всех", ((short)(0)));
        this.AddEnumsRow(((long)(477)), "OrgStructure_Right_ReservePreOrederFromPDA", "Резервировать предзаказ из КПК", 46, "Резервировать предзаказ из КПК", ((short)(0)));
        this.AddEnumsRow(((long)(498)), "OrgStructure_Right_ShowAllGoodsGroup", "Показывать группу товаров «Все»", 77, "Показывать группу товаров «Все»", ((short)(0)));
        this.AddEnumsRow(((long)(489)), "OrgStructure_Right_ShowBuyersInCommonList", "Показывать владельцев в общем списке ТТ", 18, "Показывать владельцев в общем списке торговых точек", ((short)(0)));
        this.AddEnumsRow(((long)(491)), "OrgStructure_Right_ShowPeriodOfBuyPointVisit", "Показывать план. период посещения торговых точек", 23, "Показывать плановый период посещения торговых точек", ((short)(0)));
        this.AddEnumsRow(((long)(497)), "OrgStructure_Right_ShowRestsInBuyPoints", "Показывать остатки в торговых точках", 72, "Показывать остатки в торговых точках", ((short)(0)));
        this.AddEnumsRow(((long)(493)), "OrgStructure_Right_StartBuyPointPDAUseStartButton", "Начало работы с торговой точкой в КПК с кнопки «Начать»", 44, "Начало работы с торговой точкой в КПК с кнопки «Начать»", ((short)(0)));
        this.AddEnumsRow(((long)(481)), "OrgStructure_Right_UseAdditionalAttributes", "Использовать дополнительные атрибуты документов в КПК", 87, "Использовать дополнительные атрибуты документов в КПК", ((short)(0)));
        this.AddEnumsRow(((long)(501)), "OrgStructure_Right_UseCamera", "Использовать фотокамеру", 111, "Использовать фотокамеру", ((short)(0)));
        this.AddEnumsRow(((long)(474)), "OrgStructure_Right_UseExpandCalcInCollectOfOrder", "Использовать расширенный калькулятор в ЭД «Сбор заказа»", 49, "Использовать расширенный калькулятор в ЭД «Сбор заказа»", ((short)(0)));
        this.AddEnumsRow(((long)(473)), "OrgStructure_Right_UseExpandedCalcInGoodShipping", "Использовать расширенный калькулятор в ЭД «Отгрузка товара»", 91, "Использовать расширенный калькулятор в ЭД «Отгрузка товара»", ((short)(0)));
        this.AddEnumsRow(((long)(467)), "OrgStructure_Right_UseFormDocFromPDA", "Использовать формирование файлов", 0, "Использовать формирование файлов для КПК и документов из КПК", ((short)(0)));
        this.AddEnumsRow(((long)(479)), "OrgStructure_Right_UseGoodFacing", "Использовать потоварный фейсинг", 53, "Использовать потоварный фейсинг", ((short)(0)));
        this.AddEnumsRow(((long)(466)), "OrgStructure_Right_UseSync", "Использовать синхронизацию", 0, "Использовать синхронизацию", ((short)(0)));
        this.AddEnumsRow(((long)(1215)), "OrgStructure_Right_WorkAddAttributes", "Работа с дополнительными атрибутами справочников", 76, "Работа с дополнительными атрибутами справочников", ((short)(0)));
        this.AddEnumsRow(((long)(1281)), "OrgStructure_Right_WriteDocPackage", "Сохранение", 0, "Сохранение", ((short)(0)));
        this.AddEnumsRow(((long)(152)), "ReasonVisit_Close", "Закрыта", 3, "Закрыта ТТ", ((short)(0)));
        this.AddEnumsRow(((long)(158)), "ReasonVisit_Disagree", "Не подходит по критериям", 9, "Не подходит по критериям", ((short)(0)));
        this.AddEnumsRow(((long)(154)), "ReasonVisit_Goods", "Есть товар", 5, "В ТТ есть товар", ((short)(0)));
        this.AddEnumsRow(((long)(159)), "ReasonVisit_NoDirect", "Нет руководства", 10, "Нет руководства", ((short)(0)));
        this.AddEnumsRow(((long)(153)), "ReasonVisit_NoMoney", "Нет денег", 4, "Нет денег", ((short)(0)));
        this.AddEnumsRow(((long)(160)), "ReasonVisit_NoTake", "Отказ", 11, "Отказ", ((short)(0)));
        this.AddEnumsRow(((long)(156)), "ReasonVisit_NoTakeNow", "Временно не берут", 7, "Временно не берут", ((short)(0)));
        this.AddEnumsRow(((long)(151)), "ReasonVisit_NoVisit", "Не посетил", 2, "Не посетил ТТ", ((short)(0)));
        this.AddEnumsRow(((long)(157)), "ReasonVisit_Order", "Заказали", 8, "Заказали", ((short)(0)));
        this.AddEnumsRow(((long)(155)), "ReasonVisit_TakeYourself", "Берут сами", 6, "Берут сами", ((short)(0)));
        this.AddEnumsRow(((long)(150)), "ReasonVisit_Visit", "Посетил", 1, "Посетил ТТ", ((short)(0)));
        this.AddEnumsRow(((long)(1200)), "Right_Type_Bit", "bit", 0, "Тип значения права - логический (разрешено/запрещено)", ((short)(0)));
        this.AddEnumsRow(((long)(1201)), "Right_Type_Enum", "Enum", 0, "Тип значения права - перечисление (одно из предопределенных значений)", ((short)(0)));
        this.AddEnumsRow(((long)(1217)), "RightType_WorkAddAttributes_AddAndEdit", "Агент может добавлять и удалять доп. атрибуты", 1, "агент может добавлять и удалять доп. атрибуты", ((short)(0)));
        this.AddEnumsRow(((long)(1216)), "RightType_WorkAddAttributes_EditOnly", "Агент может только изменять значения уже имеющихся доп. атрибутов", 0, "агент может только изменять значения уже имеющихся доп. атрибутов", ((short)(0)));
        this.AddEnumsRow(((long)(601)), "ScheduleObjects_ScheduleType_Once", "Один раз", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(602)), "ScheduleObjects_ScheduleType_DaysOfWeek", "Дни недели", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(603)), "ScheduleObjects_ScheduleType_Period", "Каждый день", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(604)), "ScheduleObjects_ScheduleType_DaysOfMonth", "Числа месяца", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(335)), "ConstType_EditPricePDAMode_Manual", "Ввод вручную", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(336)), "ConstType_EditPricePDAMode_List", "Выбор из списка", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(2180)), "RightType_GPSLogEnable_Disable", "Не вести GPS-лог", 0, "", ((short)(0)));
        this.AddEnumsRow(((long)(2181)), "RightType_GPSLogEnable_OnPower", "Вести GPS-лог при включенном КПК", 1, "", ((short)(0)));
        this.AddEnumsRow(((long)(2182)), "RightType_GPSLogEnable_Always", "Вести лог при включенном КПК и в спящем режиме", 2, "", ((short)(0)));
            }
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public EnumsDataTable() {
                this.TableName = "Enums";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            internal EnumsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected EnumsDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public global::System.Data.DataColumn idColumn {
                get {
                    return this.columnid;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public global::System.Data.DataColumn CodeKeyColumn {
                get {
                    return this.columnCodeKey;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public global::System.Data.DataColumn ValueColumn {
                get {
                    return this.columnValue;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public global::System.Data.DataColumn MTCodeColumn {
                get {
                    return this.columnMTCode;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public global::System.Data.DataColumn DescriptionColumn {
                get {
                    return this.columnDescription;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public global::System.Data.DataColumn verstampColumn {
                get {
                    return this.columnverstamp;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public EnumsRow this[int index] {
                get {
                    return ((EnumsRow)(this.Rows[index]));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public event EnumsRowChangeEventHandler EnumsRowChanging {
                add {
                    this.EnumsRowChangingEvent = ((EnumsRowChangeEventHandler)(global::System.Delegate.Combine(this.EnumsRowChangingEvent, value)));
                }
                remove {
                    this.EnumsRowChangingEvent = ((EnumsRowChangeEventHandler)(global::System.Delegate.Remove(this.EnumsRowChangingEvent, value)));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public event EnumsRowChangeEventHandler EnumsRowChanged {
                add {
                    this.EnumsRowChangedEvent = ((EnumsRowChangeEventHandler)(global::System.Delegate.Combine(this.EnumsRowChangedEvent, value)));
                }
                remove {
                    this.EnumsRowChangedEvent = ((EnumsRowChangeEventHandler)(global::System.Delegate.Remove(this.EnumsRowChangedEvent, value)));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public event EnumsRowChangeEventHandler EnumsRowDeleting {
                add {
                    this.EnumsRowDeletingEvent = ((EnumsRowChangeEventHandler)(global::System.Delegate.Combine(this.EnumsRowDeletingEvent, value)));
                }
                remove {
                    this.EnumsRowDeletingEvent = ((EnumsRowChangeEventHandler)(global::System.Delegate.Remove(this.EnumsRowDeletingEvent, value)));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public event EnumsRowChangeEventHandler EnumsRowDeleted {
                add {
                    this.EnumsRowDeletedEvent = ((EnumsRowChangeEventHandler)(global::System.Delegate.Combine(this.EnumsRowDeletedEvent, value)));
                }
                remove {
                    this.EnumsRowDeletedEvent = ((EnumsRowChangeEventHandler)(global::System.Delegate.Remove(this.EnumsRowDeletedEvent, value)));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public void AddEnumsRow(EnumsRow row) {
                this.Rows.Add(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public EnumsRow AddEnumsRow(long id, string CodeKey, string Value, int MTCode, string Description, short verstamp) {
                EnumsRow rowEnumsRow = ((EnumsRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        id,
                        CodeKey,
                        Value,
                        MTCode,
                        Description,
                        verstamp};
                rowEnumsRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowEnumsRow);
                return rowEnumsRow;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public EnumsRow FindByCodeKey(string CodeKey) {
                return ((EnumsRow)(this.Rows.Find(new object[] {
                            CodeKey})));
            }
        }
    }
}

#pragma warning restore 1591
