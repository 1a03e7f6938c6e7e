/*
 * Builds the constant rows of the new Mt3 DataSet from a legacy Mt2 DataSet, in one part of the
 * partial plugin class. ConvertConsts first adds rows in a fixed order, each taken from a legacy
 * right, the first DDR row, the distributor row or a fixed value. It then passes each Rights row
 * through a switch that calls AddMt3ConstsRow for known idRight values. MTCode links the two
 * passes: a right is skipped whenever a row with that MTCode already exists, so earlier rows take
 * precedence. Rows with MTCode 57 are removed before the loop. Afterwards, defaults are filled in
 * for EditPricePDAMode and, from the Saler table, for the two firm constants.
 */
using System;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;

using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.LegacyMtMappingPlugin.Realization
{
    public partial class LegacyMtMappingPlugin : MarshalByRefObject, IMappingPlugin
    {
        #region МАППИНГ КОНСТАНТ

        /// <summary>
        /// Copies legacy settings into rows of res.Consts and returns res. Most rows are added only
        /// when their source table is non-empty, and many only when a matching Rights row exists.
        /// The code sets MTCode on each row to its legacy idRight. The catch-all loop near the end
        /// relies on this to skip codes that already produced a row.
        /// </summary>
        private Mt3 ConvertConsts(Mt2 mt2db, Mt3 res)
        {
            // Every right-based block has this Rights.Count guard. With an empty Rights table none
            // of them runs, and that includes ActualPhotoPeriod, DefaultPriceType, GMT and
            // GPSAccessCode, which are otherwise added even when their own right is missing.
            if (mt2db.Rights.Count > 0)
            {
                Mt3.ConstsRow C;
                // NewConstsRow only builds a row with the table's schema. The row stays outside
                // res.Consts until AddConstsRow is called, so a block that stops before that call
                // leaves the table unchanged.
                C = res.Consts.NewConstsRow();
                C.CodeKey = "ActualPhotoPeriod"; C.Deleted = false; C.Description = "Период актуальности фотографий";
                C.Details = "В константе указывается количество минут (целое число) актуальности фотографии.  При попытке прикрепить фотографию к вопросу документа / документу/задаче, система проверяет дату и время создания файла изображения.   Если период времени прошедший с момента создания изображения до момента начала создания /начала редактирования документа/задачи превышает период, указанный в константе, при попытке прикрепить фотографию к документу выводится сообщение, предупреждающее пользователя, о том, что выбранные фотографии не корректны.  Не корректные фотографии к документу не прикрепляются.  Если период времени прошедший с момента начала создания документа/задачи  до момента создания изображения превышает период, указанный в константе, при попытке прикрепить фотографию к документу выводится сообщение, предупреждающее пользователя, о том, что выбранные фотографии не корректны. Не корректные фотографии к документу не прикрепляются.  Если установлено значение константы \"0\", пользователь не может прикрепить фотографию к вопросу документа /документу/ задаче, используя стандартный диалог выбора файлов.";
                C.id = 825; C.idDistr = 0; C.idGroup = 633; C.IsLocal = true; C.MTCode = 167; C.Type = "Int";
                // FirstOrDefault takes the first row for idRight 167. Any duplicates after it are
                // ignored.
                var f = mt2db.Rights.Where(i => i.idRight == 167).FirstOrDefault();
                // When the right is absent, the row is still added, with an empty Value and a
                // debug log entry. It is not dropped.
                if (f == null) { C.Value = ""; Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("caldeVex", "ActualPhotoPeriodWarning", true)); } else { C.Value = f.Allow.ToString(); }
                // verstamp is reset to 0 on each new row. AddConstsRow is the step that actually
                // places the row in res.Consts, and each block ends the same way.
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            // Each constant has its own guard and its own local C, so a skipped block does not
            // affect the next one. The fixed order matters because every row added here is already
            // in place when the Rights loop checks MTCode.
            if (mt2db.Rights.Count > 0)
            {
                // This constant is emitted only when right 65 exists. The lookup runs twice, so
                // the second FirstOrDefault can never return null here.
                if (mt2db.Rights.Where(i => i.idRight == 65).FirstOrDefault() != null)
                {
                    Mt3.ConstsRow C;
                    C = res.Consts.NewConstsRow();
                    C.CodeKey = "BuypointDebtsCount"; C.Deleted = false; C.Description = "История взаиморасчетов";
                    C.Details = "Возможность вывода информации о задолженности торговой точки, либо владельца ТТ при создании документа «Сбор заказа». При этом задолженность определяется информацией о непогашенных документах «Отгрузка товара».  Константа также используется при формировании отчета «Задолженности покупателей».  Заполняется и редактируется из выпадающего списка значений:  «В разрезе владельцев» — выводится задолженность владельца ТТ;  «В разрезе торговых точек» — выводится задолженность торговой точки.  ";
                    C.id = 17; C.idDistr = 0; C.idGroup = 630; C.IsLocal = true; C.MTCode = 65; C.Type = "enBuyersHistory";
                    // Allow 0 maps to enum value "2", and any other Allow, negatives included,
                    // maps to "1". For example, Allow 0 gives "2" and Allow 1 gives "1".
                    C.Value = mt2db.Rights.Where(i => i.idRight == 65).FirstOrDefault().Allow == 0 ? "2" : "1";
                    C.verstamp = 0; res.Consts.AddConstsRow(C);
                }
            }
            // The value comes from the first DDR row only. Extra DDR rows are ignored.
            if (mt2db.DDR.Count > 0)
            {
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                // Without DDR rows, BuypointRetailSale, RouteWeekCount and YearsBeginDate are all
                // absent, and none of these three cases writes a log entry.
                C.CodeKey = "BuypointRetailSale"; C.Deleted = false; C.Description = "Торговая точка частного лица";
                C.Details = "Наименование торговой точки, которая будет использоваться для оформления продаж на обезличенного покупателя (например, для розничной продажи).  Например, если документ был оформлен на КПК на частное лицо (допустим, ТТ еще не внесена в систему), то в «ST – Чикаго» при формировании такого документа вместо частного лица подставляется ТТ, указанная в константе.  ";
                // This row uses idDistributor as its scope, while the right-based rows use 0.
                C.id = 22; C.idDistr = idDistributor; C.idGroup = 632; C.IsLocal = true; C.MTCode = 0; C.Type = "refBuypoints";
                // PrivatePers is copied as a reference id without checking that such a buypoint
                // exists in res.
                C.Value = mt2db.DDR[0].PrivatePers.ToString();
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            if (mt2db.Rights.Count > 0)
            {
                // Right 64 gives its Allow as plain text, so Allow 5 is stored as "5". When right
                // 64 is missing, no CountDayToPayLastInvoice row is added at all, and nothing is
                // logged.
                if (mt2db.Rights.Where(i => i.idRight == 64).FirstOrDefault() != null)
                {
                    Mt3.ConstsRow C;
                    C = res.Consts.NewConstsRow();

                    C.CodeKey = "CountDayToPayLastInvoice"; C.Deleted = false; C.Description = "Количество дней до оплаты последней непогашенной накладной, когда выводится предупреждение";
                    C.Details = "Количество дней до истечения срока оплаты самой ранней непогашенной накладной, после которого начнется вывод соответствующего предупреждения.  Если установлено значение 0, то предупреждение не выводится.  ";
                    C.id = 16; C.idDistr = 0; C.idGroup = 632; C.IsLocal = true; C.MTCode = 64; C.Type = "Int";
                    // The same Where and FirstOrDefault search runs again to read Allow. Because
                    // the check above found a row, this call returns that same first row.
                    C.Value = mt2db.Rights.Where(i => i.idRight == 64).FirstOrDefault().Allow.ToString();
                    C.verstamp = 0; res.Consts.AddConstsRow(C);
                }
            }
            if (mt2db.Rights.Count > 0)
            {
                // Rights 11 and 12 give the digits used for prices and sums. Both copy Allow
                // unchanged, so a right 11 with Allow 2 is stored as "2".
                if (mt2db.Rights.Where(i => i.idRight == 11).FirstOrDefault() != null)
                {
                    Mt3.ConstsRow C;
                    C = res.Consts.NewConstsRow();
                    C.CodeKey = "CountFiguresRoundPDAPrice"; C.Deleted = false; C.Description = "Число знаков округления цен";
                    C.Details = "Число знаков после запятой при отображении цен в документах на КПК и в «ST - Чикаго»";
                    C.id = 19; C.idDistr = 0; C.idGroup = 630; C.IsLocal = true; C.MTCode = 11; C.Type = "Int";
                    C.Value = mt2db.Rights.Where(i => i.idRight == 11).FirstOrDefault().Allow.ToString();
                    C.verstamp = 0; res.Consts.AddConstsRow(C);
                }
            }
            if (mt2db.Rights.Count > 0)
            {
                if (mt2db.Rights.Where(i => i.idRight == 12).FirstOrDefault() != null)
                {
                    // As in the price block above, there is no range check here, so a negative
                    // Allow is stored as its negative text.
                    Mt3.ConstsRow C;
                    C = res.Consts.NewConstsRow();
                    C.CodeKey = "CountFiguresRoundPDASums"; C.Deleted = false; C.Description = "Число знаков округления сумм";
                    C.Details = "Число знаков после запятой при отображении суммы в документах на КПК и в «ST - Чикаго»";
                    C.id = 20; C.idDistr = 0; C.idGroup = 630; C.IsLocal = true; C.MTCode = 12; C.Type = "Int";
                    C.Value = mt2db.Rights.Where(i => i.idRight == 12).FirstOrDefault().Allow.ToString();
                    C.verstamp = 0; res.Consts.AddConstsRow(C);
                }
            }
            if (mt2db.Rights.Count > 0)
            {
                // Right 75 gives the digits for goods quantities, using the same pattern as rights
                // 11 and 12.
                if (mt2db.Rights.Where(i => i.idRight == 75).FirstOrDefault() != null)
                {
                    Mt3.ConstsRow C;
                    C = res.Consts.NewConstsRow();
                    C.CodeKey = "CountFiguresRoundNumberGood"; C.Deleted = false; C.Description = "Число знаков округления количества товара";
                    C.Details = "Число знаков после запятой при отображении количества товаров в документах на КПК и в «ST - Чикаго»";
                    // The group 63 here differs from the 630, 632 and 633 used by the other rows.
                    C.id = 18; C.idDistr = 0; C.idGroup = 63; C.IsLocal = true; C.MTCode = 75; C.Type = "Int";
                    C.Value = mt2db.Rights.Where(i => i.idRight == 75).FirstOrDefault().Allow.ToString();
                    C.verstamp = 0; res.Consts.AddConstsRow(C);
                }
            }
            // RRe is declared outside the block but is used only inside it.
            Mt2.RightsRow RRe = null;
            if (mt2db.Rights.Count > 0)
            {
                // Only the first right 142 is read. RRe keeps it for the Value calculation below,
                // so this block searches once instead of twice.
                RRe = mt2db.Rights.Where(i => i.idRight == 142).FirstOrDefault();
                if (RRe  != null)
                {
                    Mt3.ConstsRow C;
                    C = res.Consts.NewConstsRow();
                    C.CodeKey = "DefaultDayDelivery"; C.Deleted = false; C.Description = "Срок доставки заказа, дней";
                    C.Details = "Рекомендуемый срок доставки заказа.  При создании документа «Сбор заказа» на КПК дата доставки будет назначена с учетом значения данной константы.  Если значение равно 0, то доставка назначена в тот же день.  ";
                    C.id = 110; C.idDistr = 0; C.idGroup = 633; C.IsLocal = true; C.MTCode = 142; C.Type = "int";
                    // The legacy value is an enum position, while the new one is a day count, so
                    // it is shifted down by one. For example, Allow 3 gives "2" and Allow 1 gives
                    // "0". Allow 0 or below gives "1".
                    C.Value = (RRe.Allow > 0 ? RRe.Allow - 1 : 1).ToString(); // т.к. это Number, а стало Enum
                    // Value is computed from RRe only after the null test above, so Allow is never
                    // read from a null row.
                    C.verstamp = 0; res.Consts.AddConstsRow(C);
                }
            }
            if (mt2db.Rights.Count > 0)
            {
                // DefaultPayType stores right 34's Allow as the refPayTypes id exactly as it
                // stands. Without right 34, no row is added.
                if (mt2db.Rights.Where(i => i.idRight == 34).FirstOrDefault() != null)
                {
                    Mt3.ConstsRow C;
                    C = res.Consts.NewConstsRow();
                    C.CodeKey = "DefaultPayType"; C.Deleted = false; C.Description = "Вид оплаты по умолчанию в ЭД «Сбор заказа»";
                    C.Details = "Вид оплаты, используемый по умолчанию на КПК в документе «Сбор заказа».   Выбранное значение будет отображаться в новых документах «Сбор заказа» (поле «Вид оплаты» на закладке «Шапка»).   ";
                    C.id = 74; C.idDistr = 0; C.idGroup = 633; C.IsLocal = true; C.MTCode = 34; C.Type = "refPayTypes";
                    C.Value = mt2db.Rights.Where(i => i.idRight == 34).FirstOrDefault().Allow.ToString();
                    C.verstamp = 0; res.Consts.AddConstsRow(C);
                }
            }
            // DefaultPriceType is always added when Rights is non-empty. A missing right 32 gives
            // "0" plus a debug log entry.
            if (mt2db.Rights.Count > 0)
            {
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                C.CodeKey = "DefaultPriceType"; C.Deleted = false; C.Description = "Тип прайс-листа по умолчанию";
                C.Details = "Тип цены для прайс-листов владельцев ТТ, у которых не заполнено поле «Тип цены» на форме элемента справочника «Владельцы».";
                C.id = 14; C.idDistr = 0; C.idGroup = 632; C.IsLocal = true; C.MTCode = 32; C.Type = "refPriceTypes";
                // Ra is used only for the null test. The else branch repeats the search, which
                // returns the same first right 32.
                var Ra = mt2db.Rights.Where(i => i.idRight == 32).FirstOrDefault();
                if (Ra == null) { C.Value = "0"; Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("caldeVex", "DefaultPriceTypeWarning", true)); } else { C.Value = mt2db.Rights.Where(i => i.idRight == 32).FirstOrDefault().Allow.ToString(); }
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            if (mt2db.Rights.Count > 0)
            {
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                C.CodeKey = "GMT"; C.Deleted = false; C.Description = "Часовой пояс дистрибьютора";
                C.Details = "Часовой пояс дистрибьютора. Используется для корректного формирования документов в случае, если местное время отличается от этого пояса. Заполняется и редактируется из выпадающего списка, значениями которого являются наименования часовых поясов с указанием отклонения времени от гринвичского (GMT).  ";
                C.id = 203; C.idDistr = 0; C.idGroup = 630; C.IsLocal = true; C.MTCode = 160; C.Type = "enTimeZones";
                // RowR is the first right 160, or null. The lookup below reads res.enTimeZones, so
                // if that table has no rows yet, no zone matches and Value is empty.
                var RowR = mt2db.Rights.Where(j => j.idRight == 160).FirstOrDefault();
                // The legacy Allow is matched against enTimeZones.Value, and the stored Value is
                // that row's id. A missing right is treated as Allow 0. If no zone matches, Value
                // is an empty string.
                var s = res.enTimeZones.Where(i => i.Value == (RowR != null ? RowR.Allow : 0)).FirstOrDefault();
                // For example, if right 160 has Allow 3 and a time-zone row has Value 3 and id 12,
                // the stored Value is "12".
                C.Value = s != null ? s.id.ToString() : "";
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            if (mt2db.Rights.Count > 0)
            {
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                C.CodeKey = "GPSAccessCode"; C.Deleted = false; C.Description = "Код доступа к настройкам GPS";
                C.Details = "Код доступа к изменению настроек GPS на КПК. Код указывается пользователем в «ST – Мобильная торговля» в настройках на закладке «GPS». Если установлено значение 0, то код доступа не используется, т. е. доступ к настройкам выполняется без указания кода.  ";
                // GPSAccessCode is in group 690 with the GPS log rows, but unlike them it keeps
                // IsLocal true and is added even without its right.
                C.id = 221; C.idDistr = 0; C.idGroup = 690; C.IsLocal = true; C.MTCode = 152; C.Type = "Int";
                var RowR = mt2db.Rights.Where(i => i.idRight == 152).FirstOrDefault();
                // A missing right 152 gives an empty Value. Rows that require an existing right
                // are skipped instead.
                C.Value = RowR != null ? RowR.Allow.ToString() : "";
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            if (mt2db.Rights.Count > 0)
            {
                // Right 125 acts as a bit flag, and Allow is copied as text, so Allow 1 gives "1"
                // and Allow 0 gives "0".
                if (mt2db.Rights.Where(i => i.idRight == 125).FirstOrDefault() != null)
                {
                    Mt3.ConstsRow C;
                    C = res.Consts.NewConstsRow();
                    C.CodeKey = "GPSLogEnableOnBuypointOnly"; C.Deleted = false; C.Description = "Ведение GPS-лога только во время работы с ТТ";
                    C.Details = "Возможность записи показаний GPS в лог на КПК только во время работы с ТТ (т. е. с момента нажатия на кнопку «Начать» до момента нажатия на кнопку «Посетил»).  Если флаг установлен, то GPS-лог ведется только во время работы с ТТ. В остальное время лог не ведется.  Если флаг не установлен, то GPS-лог ведется все время.  Внимание! Если флаг установлен, то в GPS-лог попадет только информация о посещении торговой точки без информации о перемещении. В связи с этим будет невозможно отображение траектории агента на карте в ПО «Сервер обмена данными ПЛЮС». При возникновении такой ситуации рекомендуется снять флаг для данной константы.  ";
                    // IsLocal is false here, as it is for the other GPS log rows and UseAAC.
                    C.id = 102; C.idDistr = 0; C.idGroup = 690; C.IsLocal = false; C.MTCode = 125; C.Type = "bit";
                    C.Value = mt2db.Rights.Where(i => i.idRight == 125).FirstOrDefault().Allow.ToString();
                    C.verstamp = 0; res.Consts.AddConstsRow(C);
                }
            }
            if (mt2db.Rights.Count > 0)
            {
                if (mt2db.Rights.Where(i => i.idRight == 55).FirstOrDefault() != null)
                {
                    Mt3.ConstsRow C;
                    C = res.Consts.NewConstsRow();
                    // The description's minimum of 5 seconds is not enforced here. Allow is copied
                    // as is.
                    C.CodeKey = "GPSLogTimeInterval"; C.Deleted = false; C.Description = "Временной интервал записи данных в GPS-лог, с (не менее 5)";
                    C.Details = "Интервал в секундах между показаниями, которые записываются в GPS-лог.  Увеличение интервала предоставляет меньшее количество показаний, но уменьшает размер GPS-лога.  Рекомендуется устанавливать интервал не менее 5 секунд. Если установлено меньшее значение, то интервал будет приравнен к 5 секундам.  ";
                    C.id = 103; C.idDistr = 0; C.idGroup = 690; C.IsLocal = false; C.MTCode = 55; C.Type = "int";
                    // For example, Allow 10 gives "10" and Allow 3 gives "3", even though the
                    // description asks for at least 5.
                    C.Value = mt2db.Rights.Where(i => i.idRight == 55).FirstOrDefault().Allow.ToString();
                    C.verstamp = 0; res.Consts.AddConstsRow(C);
                }
            }
            {
                // These bare braces only limit the scope of C. With no guard, LastSalesDepth is
                // added on every call, even when all legacy tables are empty. The same holds for
                // LastSalesPeriod, MainCurrency and UseLastSalesOrOrders.
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                C.CodeKey = "LastSalesDepth"; C.Deleted = false; C.Description = "Глубина выгрузки истории последних продаж";
                C.Details = "Количество последних по дате документов «Отгрузка товара», на основании которых в КПК выгружается информация о последних продажах.  Если установлено значение 0, то используются все документы.  ";
                // MTCode 0 ties no legacy right to this row. Several rows share 0, and the Rights
                // switch has no case 0, so no right can replace it.
                C.id = 42; C.idDistr = 0; C.idGroup = 630; C.IsLocal = true; C.MTCode = 0; C.Type = "int";
                C.Value = "0";
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            {
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                C.CodeKey = "LastSalesPeriod"; C.Deleted = false; C.Description = "Количество дней в периоде последних продаж";
                C.Details = "Количество дней, за которые информация о последних продажах выгружается в КПК.";
                // LastSalesPeriod also gets a fixed "0" with no legacy source, in group 633
                // instead of 630.
                C.id = 47; C.idDistr = 0; C.idGroup = 633; C.IsLocal = true; C.MTCode = 0; C.Type = "int";
                C.Value = "0";
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            {
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                C.CodeKey = "MainCurrency"; C.Deleted = false; C.Description = "Основная валюта предприятия";
                C.Details = "Наименование основной валюты, используемой для расчетов по договорам, хранения задолженностей и т. п.";
                // MTCode 67 blocks case 67 in the Rights loop. As a result, MainCurrency always
                // stays "1", even when right 67 exists.
                C.id = 8; C.idDistr = idDistributor; C.idGroup = 630; C.IsLocal = true; C.MTCode = 67; C.Type = "refCurrencies";
                // The fixed "1" is written as a refCurrencies id and is not looked up in res.
                C.Value = "1";
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            // RouteWeekCount is matched by the Enums row whose CodeKey contains
            // "ConstType_RouteWeekCount" and whose MTCode equals MultyWeekCount of the first DDR
            // row.
            if (mt2db.DDR.Count > 0)
            {
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                C.CodeKey = "RouteWeekCount"; C.Deleted = false; C.Description = "Количество недель в многонедельном маршруте";
                C.Details = "Количество недель в многонедельном маршруте агента. Константа определяет цикличность посещения тех или иных торговых точек в определенные дни недели.  В зависимости от установленного значения меняется нумерация недель в календаре в справочнике «Маршруты».  Например, если установлено значение «Три недели», то недели месяца будут нумероваться 1, 2, 3, 1 и т.д.  Заполняется и редактируется из выпадающего списка значений:  «Одна неделя» — посещения торговой точки устанавливаются в определенные дни одной недели, а затем такая последовательность повторяется каждую неделю;  «Две недели» — посещения торговой точки устанавливаются в определенные дни для каждой из двух недель, а затем такие последовательности повторяются каждую первую и вторую недели;  «Три недели» — посещения торговой точки устанавливаются в определенные дни для каждой из трех недель, а затем такие последовательности повторяются каждую первую, вторую и третью недели;  «Четыре недели» — посещения торговой точки устанавливаются в определенные дни для каждой из четырех недель, а затем такие последовательности повторяются каждую первую, вторую, третью и четвертую недели.";
                // RouteWeekCount, like YearsBeginDate, BuypointRetailSale and MainCurrency, is
                // scoped to the idDistributor field instead of 0.
                C.id = 49; C.idDistr = idDistributor; C.idGroup = 0; C.IsLocal = true; C.MTCode = 0; C.Type = "Enums";
                // Contains is a substring match, so any enum whose CodeKey includes that text can
                // qualify. Among those, the first with MTCode equal to MultyWeekCount wins. For
                // example, MultyWeekCount 3 picks the first such enum with MTCode 3, and if its id
                // is 57, Value becomes "57".
                var E = res.Enums.Where(i => i.CodeKey.Contains("ConstType_RouteWeekCount")).Where(i => i.MTCode == mt2db.DDR[0].MultyWeekCount).FirstOrDefault();
                // If no enum matches, the row is never added. An error is logged instead. The
                // orphan row created by NewConstsRow is simply discarded.
                if (E != null)
                {
                    C.Value = E.id.ToString();
                    C.verstamp = 0; res.Consts.AddConstsRow(C);
                }
                else
                {
                    // Rights that are missing are logged at Debug level or not at all. This miss
                    // is logged at Error level and leaves res without a RouteWeekCount row.
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RouteWeekCountError", true));
                }
            }
            if (mt2db.Distributor.Count > 0)
            {
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                C.CodeKey = "PreorderRestsStorageType"; C.Deleted = false; C.Description = "Складские остатки для документа \"Сбор заказа\" в КПК";
                C.Details = "Склад, который будет использоваться при получении информации о складских остатках для КПК, а также резервирования товара на КПК (в документе «Сбор заказа»).  Заполняется и редактируется из выпадающего списка значений:  «Склад резервирования для сбора заказа» — будет использоваться склад, указанный в значении константы «Склад резервирования сбора заказа»;  «Наземный склад агента» — будет использоваться склад агента, который осуществляет операцию резервирования и (или) получения остатков со склада для КПК;  «По всем складам» — остатки будут получены с учетом всех складов, а резервирование будет осуществляться на складе, указанном в константе «Склад резервирования сбора заказа».  Если установлено значение «Наземный склад агента», то константа «Склад резервирования сбора заказа» не имеет силы.  ";
                // Both Distributor blocks read the row for the idDistributor field, not the first
                // row. Distributor.Count only shows that some row exists.
                C.id = 67; C.idDistr = 0; C.idGroup = 633; C.IsLocal = true; C.MTCode = 0; C.Type = "Enums";
                // FirstOrDefault here assumes Distributor holds a row for idDistributor. Otherwise
                // the call throws NullReferenceException. idStore 0 selects enum 342, and any
                // other store selects 340.
                C.Value = mt2db.Distributor.Where(i => i.idDistributor == idDistributor).FirstOrDefault().idStore == 0 ? "342" : "340";
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            if (mt2db.Distributor.Count > 0)
            {
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                C.CodeKey = "PreorderStore"; C.Deleted = false; C.Description = "Склад резервирования сбора заказа";
                C.Details = "Наименование склада, на котором по умолчанию резервируются товары по документам «Сбор заказа».  Константа не имеет силы, если для константы «Складские остатки для документа \"Сбор заказа\"» установлено значение «Наземный склад агента».  ";
                // PreorderStore and PreorderRestsStorageType come from the same idStore, so they
                // agree. For example, idStore 5 gives "340" above and "5" here.
                C.id = 23; C.idDistr = 0; C.idGroup = 630; C.IsLocal = true; C.MTCode = 0; C.Type = "refStores";
                // This reads the same distributor row as above. With idStore 0, the stored Value
                // is "0".
                C.Value = mt2db.Distributor.Where(i => i.idDistributor == idDistributor).FirstOrDefault().idStore.ToString();
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            if (mt2db.Rights.Count > 0)
            {
                // UseAAC copies right 74's Allow, so Allow 1 gives "1". Without right 74, no row
                // is added.
                if (mt2db.Rights.Where(i => i.idRight == 74).FirstOrDefault() != null)
                {
                    Mt3.ConstsRow C;
                    C = res.Consts.NewConstsRow();
                    C.CodeKey = "UseAAC"; C.Deleted = false; C.Description = "Включить \"Контроль деятельности агента\"";
                    C.Details = "Возможность использования режима «Контроль деятельности агента» на КПК (последовательная цепочка создания документов в «ST – Мобильная торговля», а также запрет создания некоторых документов).  Формирование цепочек документов (и запрет создания) в «ST – Чикаго» осуществляется в справочнике «Сценарии работы агента».  Если флаг установлен, то режим «Контроль деятельности агента» используется на КПК, в противном случае — нет.  ";
                    C.id = 52; C.idDistr = 0; C.idGroup = 633; C.IsLocal = false; C.MTCode = 74; C.Type = "Bit";
                    C.Value = mt2db.Rights.Where(i => i.idRight == 74).FirstOrDefault().Allow.ToString();
                    C.verstamp = 0; res.Consts.AddConstsRow(C);
                }
            }
            {
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                C.CodeKey = "UseLastSalesOrOrders"; C.Deleted = false; C.Description = "Формирование для КПК последних продаж (заказов)";
                C.Details = "Информация на КПК о последних продажах товара, которая формируется на основании либо документа «Сбор заказа», либо «Отгрузка товара».  Заполняется и редактируется из выпадающего списка значений:  «только по сборам заказов» — формируется информация только о последних предварительных заказах;  «только по продажам» — формируется информация только о последних продажах.  ";
                C.id = 79; C.idDistr = 0; C.idGroup = 632; C.IsLocal = true; C.MTCode = 0; C.Type = "Enums";
                // This is a fixed enum id. No legacy right feeds it.
                C.Value = "346";
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            if (mt2db.DDR.Count > 0)
            {
                Mt3.ConstsRow C;
                C = res.Consts.NewConstsRow();
                // As with the other DDR-based rows, only DDR[0] is read. BeginPoint supplies the
                // date part of Value.
                C.CodeKey = "YearsBeginDate"; C.Deleted = false; C.Description = "Дата отсчета недель";
                C.Details = "Дата первого понедельника года, от которого отсчитываются недели многонедельного маршрута.";
                C.id = 9; C.idDistr = idDistributor; C.idGroup = 0; C.IsLocal = true; C.MTCode = 0; C.Type = "datetime";
                // The date is formatted with a fixed dd.MM.yyyy pattern and midnight appended, so
                // the stored text does not follow the current culture. For example, 5 Jan gives
                // "05.01.yyyy 0:00:00".
                C.Value = mt2db.DDR[0].BeginPoint.ToString("dd.MM.yyyy") + " 0:00:00";
                C.verstamp = 0; res.Consts.AddConstsRow(C);
            }
            // This tracks whether right 57 produced EditPricePDAMode. When it did not, a default
            // row is added after the loop.
            bool hasEditPrice = false;
            {
                // R exists only inside these braces, so it does not clash with the Saler variables
                // named R that are declared later.
                Mt3.ConstsRow R = null;
                // The loop removes any existing MTCode 57 rows so that case 57 below is not
                // skipped by the duplicate check. It assumes Delete takes the row out of the LINQ
                // view. A row in Added state is removed outright by Delete, so the loop ends.
                while ( (R = res.Consts.Where(i => i.MTCode == 57).FirstOrDefault()) != null ) { R.Delete(); }
            }
            // res is reassigned from every AddMt3ConstsRow call. Each later iteration runs its
            // duplicate check against all rows added so far, including rows added earlier in this
            // loop.
            foreach (Mt2.RightsRow r in mt2db.Rights.Rows)
            {
                // A right is mapped only if no row with that MTCode exists yet. This covers rows
                // built earlier in this method and a repeated idRight in Rights, so the first
                // occurrence wins.
                if (res.Consts.Where(i => i.MTCode == r.idRight).FirstOrDefault() == null)
                {
                    // idRights without a case here produce no constant.
                    switch (r.idRight)
                    {
                        case 3:
                            // Each call passes the new constant id first and the legacy code
                            // second, matching the id and MTCode pairs of the rows above. Case 67,
                            // for instance, repeats MainCurrency's 8 and 67. Bit-typed rights pass
                            // Allow as it stands, so Allow 1 becomes 1.
                            res = AddMt3ConstsRow(res, 59, 3, "VATinPrice", "В цену включен НДС", "bit", r.Allow);
                            break;
                        case 7:
                            res = AddMt3ConstsRow(res, 211, 7, "OwnGoodsExist", "Наличие собственного товара", "bit", r.Allow);
                            break;
                        case 8:
                            res = AddMt3ConstsRow(res, 212, 8, "CommissionGoodsExist", "Наличие комиссионного товара", "bit", r.Allow);
                            break;
                        case 39:
                            // FirmWholeSale and FirmRetailSale, from cases 39 and 40, also have
                            // Saler-based fallbacks after the loop. Those run only when these
                            // cases added nothing.
                            res = AddMt3ConstsRow(res, 24, 39, "FirmWholeSale", "Фирма для оформления оптовых продаж", "refFirms", r.Allow);
                            break;
                        case 40:
                            res = AddMt3ConstsRow(res, 25, 40, "FirmRetailSale", "Фирма для оформления розничных продаж", "refFirms", r.Allow);
                            break;
                        case 46:
                            res = AddMt3ConstsRow(res, 38, 46, "PreOrderReserve", "Резервирование сбора заказа", "bit", r.Allow);
                            break;
                        case 48:
                            res = AddMt3ConstsRow(res, 29, 48, "ExtendedPreorderMode", "Использовать режим «Расширенный сбор заказа»", "bit", r.Allow);
                            break;
                        case 51:
                            res = AddMt3ConstsRow(res, 26, 51, "EnablePacketMode", "Использовать пакетную выгрузку", "bit", r.Allow);
                            break;
                        case 52:
                            res = AddMt3ConstsRow(res, 27, 52, "AutoMarkUnloadDocsToServer", "Автоматическая пометка документов для выгрузки на сервер", "bit", r.Allow);
                            break;
                        case 54:
                            // GPSLogEnable maps Allow 0 to 2180 and Allow 1 to 2181. Any other
                            // value, such as 2 or -1, maps to 2182.
                            res = AddMt3ConstsRow(res, 101, 54, "GPSLogEnable", "Включение GPS-лога в \"ST – Мобильная торговля\"", "Enums",
                                r.Allow == 0 ? 2180 : r.Allow == 1 ? 2181 : 2182);
                            break;
                        case 57:
                            // The flag is set as soon as case 57 is reached. After the earlier
                            // removal, that happens for the first right 57 in Rights, and the flag
                            // stops the default row from being added after the loop.
                            hasEditPrice = true;
                            // A positive Allow maps to 336, and zero or negative maps to 335.
                            res = AddMt3ConstsRow(res, 53, 57, "EditPricePDAMode", "Режим редактирования цены", "Enums", r.Allow > 0 ? 336 : 335);
                            break;
                        case 59:
                            // Unlike cases 54, 57 and 165, this Enums row gets Allow unchanged.
                            // Cases 85, 116, 151 and 159 also pass the raw Allow for Enums types.
                            res = AddMt3ConstsRow(res, 213, 59, "ShemRetailSale", "Схема продаж в розницу", "Enums", r.Allow);
                            break;
                        case 61:
                            res = AddMt3ConstsRow(res, 82, 61, "UseScaner", "Использовать сканер штрихкодов", "bit", r.Allow);
                            break;
                        case 63:
                            // Int-typed counts here and in cases 86, 147 and 148 take Allow as a
                            // number with no range check.
                            res = AddMt3ConstsRow(res, 15, 63, "CountDayToEndBPWork", "Количество дней до окончания работы с торговой точкой, когда выводится предупреждение", "Int", r.Allow);
                            break;
                        case 67:
                            res = AddMt3ConstsRow(res, 8, 67, "MainCurrency", "Основная валюта предприятия", "refCurrencies", r.Allow);
                            break;
                        case 68:
                            res = AddMt3ConstsRow(res, 6, 68, "ForeignCurrency", "Основная иностранная валюта", "refCurrencies", r.Allow);
                            break;
                        case 69:
                            res = AddMt3ConstsRow(res, 496, 69, "AllowRetail", "Разрешить продавать в розницу", "bit", r.Allow);
                            break;
                        case 70:
                            res = AddMt3ConstsRow(res, 30, 70, "DefaultRetailSale", "Розничная продажа по умолчанию", "bit", r.Allow);
                            break;
                        case 71:
                            res = AddMt3ConstsRow(res, 31, 71, "CreatePreorderShippingMerh", "Сбор заказа/отгрузка товара на основании мерчандайзинга", "bit", r.Allow);
                            break;
                        case 73:
                            // Type strings are passed as written, and their casing varies between
                            // rows, such as "Bit" here and "bit" elsewhere.
                            res = AddMt3ConstsRow(res, 842, 73, "AllowChangeRests", "Движение остатков в документах РПТО и ДРПТО", "Bit", r.Allow);
                            break;
                        case 78:
                            // The meaning is inverted. Allow above 0 stores 0, and 0 or below
                            // stores 1. The same inversion is used for 79, 121, 123, 127, 132 and
                            // 145.
                            res = AddMt3ConstsRow(res, 32, 78, "ShowTotalsByGroup", "Отображение итогов по группам", "bit", r.Allow > 0 ? 0 : 1);
                            break;
                        case 79:
                            // For example, Allow 2 also stores 0, because only a value of zero or
                            // below gives 1.
                            res = AddMt3ConstsRow(res, 69, 79, "ChangeRefuseReport", "Вывод предупреждения при отказе от расчета сдачи", "bit", r.Allow > 0 ? 0 : 1);
                            break;
                        case 80:
                            res = AddMt3ConstsRow(res, 33, 80, "AutoCreateOrderForShipping", "Автоматическое создание заказа на базе отгрузки", "bit", r.Allow);
                            break;
                        case 85:
                            res = AddMt3ConstsRow(res, 209, 85, "UseDocList", "Использовать списки договоров в ЭД \"Сбор заказа\" и \"Отгрузка товара\"", "Enums", r.Allow);
                            break;
                        case 86:
                            res = AddMt3ConstsRow(res, 34, 86, "CountDaysPreorderDelayDefault", "Количество дней отсрочки в сборе заказа по умолчанию", "int", r.Allow);
                            break;
                        case 94:
                            res = AddMt3ConstsRow(res, 109, 94, "SumFacingRest", "Суммировать при вводе фейсинг с остатками товара в ТТ", "bit", r.Allow);
                            break;
                        case 96:
                            res = AddMt3ConstsRow(res, 680, 96, "UseFilterInStock", "Использовать фильтр «В наличии» в документе", "bit", r.Allow);
                            break;
                        case 99:
                            res = AddMt3ConstsRow(res, 723, 99, "InputAddAttrubuteForEmptyGoods", "Разрешить ввод дополнительных атрибутов для товаров без количества", "Bit", r.Allow);
                            break;
                        case 104:
                            res = AddMt3ConstsRow(res, 51, 104, "UseMultiselect", "Использовать множественный выбор в документах", "bit", r.Allow);
                            break;
                        case 107:
                            res = AddMt3ConstsRow(res, 722, 107, "DefReason", "Обязательный выбор исхода посещения торговой точки", "Bit", r.Allow);
                            break;
                        case 116:
                            res = AddMt3ConstsRow(res, 846, 116, "RemoveAllBeforeUploadDB", "Удалять старую базу данных после загрузки новой", "Enums", r.Allow);
                            break;
                        case 118:
                            // RestsShowType uses the enRestsShowType type and gets Allow with no
                            // mapping applied.
                            res = AddMt3ConstsRow(res, 40, 118, "RestsShowType", "Способ отображения остатков товара", "enRestsShowType", r.Allow);
                            break;
                        case 120:
                            res = AddMt3ConstsRow(res, 853, 120, "DefaultPayTypeSales", "Вид оплаты по умолчанию в ЭД «Отгрузка товара»", "refPayTypes", r.Allow);
                            break;
                        case 121: 
                            res = AddMt3ConstsRow(res, 92, 121, "ShowZeroPriceError", "Отображение ошибок нулевой цены", "bit", r.Allow > 0 ? 0 : 1);
                            break;
                        case 122:
                            res = AddMt3ConstsRow(res, 667, 122, "UseMainCurrencyOnly", "Работать только с основной валютой", "bit", r.Allow);
                            break;
                        case 123:
                            res = AddMt3ConstsRow(res, 75, 123, "ShowPrevRests", "Заполнять новый документ \"Мерчандайзинг\" последними остатками товаров в ТТ", "bit", r.Allow > 0 ? 0 : 1);
                            break;
                        case 124:
                            res = AddMt3ConstsRow(res, 121, 124, "GPSLogCheckGPS", "Выводить запрос о начале работы с ТТ при отсутствии GPS-данных", "bit", r.Allow);
                            break;
                        case 126:
                            res = AddMt3ConstsRow(res, 86, 126, "UseSendingDocAddInfo", "Выгрузка дополнительных данных при пакетном обмене данными", "bit", r.Allow);
                            break;
                        case 127:
                            res = AddMt3ConstsRow(res, 87, 127, "UseSendingDocAddInfo_AskQuesting", "Вывод запроса об упаковке дополнительных данных при выгрузке на сервер", "bit", r.Allow > 0 ? 0 : 1);
                            break;
                        case 132:
                            res = AddMt3ConstsRow(res, 85, 132, "UseCaсhe", "Использовать кешированиe часто используемых таблиц", "bit", r.Allow > 0 ? 0 : 1);
                            break;
                        case 133:
                            res = AddMt3ConstsRow(res, 88, 133, "UseBaseSKUUnitPrice", "Отображение цен за базовую единицу в списке цен за товар", "bit", r.Allow);
                            break;
                        case 136:
                            res = AddMt3ConstsRow(res, 681, 136, "NoApplyDiscountForDoc", "Не применять скидку/наценку на документ к товарам с измененной ценой", "bit", r.Allow);
                            break;
                        case 140:
                            res = AddMt3ConstsRow(res, 117, 140, "SurveyShowLastAnswer", "Отображение последнего значения при вводе ответа в документе «Опросный лист»", "bit", r.Allow);
                            break;
                        case 141:
                            res = AddMt3ConstsRow(res, 116, 141, "SurveyMoveNextQuestion", "Автоматический переход по вопросам в документе «Опросный лист»", "bit", r.Allow);
                            break;
                        case 144:
                            res = AddMt3ConstsRow(res, 112, 144, "UseMerchPreorder", "Использовать ввод количества заказанного товара в документе “Мерчандайзинг”", "bit", r.Allow);
                            break;
                        case 145:
                            res = AddMt3ConstsRow(res, 114, 145, "StartBuypointToEditDoc", "Начинать работу с торговой точкой для редактирования документа", "bit", r.Allow > 0 ? 0 : 1);
                            break;
                        case 146:
                            res = AddMt3ConstsRow(res, 118, 146, "ShowColumnWithRecommendedQuantity", "Отображение колонки с рекомендованным количеством заказа", "bit", r.Allow);
                            break;
                        case 147:
                            // According to its description, this value is in seconds. Allow is
                            // used as that count unchanged.
                            res = AddMt3ConstsRow(res, 841, 147, "WaitTimeAnswerFromSOD", "Время ожидания ответа при обращении к СОД, с", "Int", r.Allow);
                            break;
                        case 148:
                            res = AddMt3ConstsRow(res, 805, 148, "ConnectRepeatCount", "Количество обращений по резервному адресу подключения", "Int", r.Allow);
                            break;
                        case 151:
                            res = AddMt3ConstsRow(res, 227, 151, "PPCLogDataExchange", "Логирование процесса обмена данными", "Enums", r.Allow);
                            break;
                        case 154:
                            res = AddMt3ConstsRow(res, 810, 154, "FillCountSaleGoods", "Заполнение количества заказываемого / отгружаемого товара через документ \"Мерчандайзинг\"", "Bit", r.Allow);
                            break;
                        case 155:
                            res = AddMt3ConstsRow(res, 670, 155, "UseSendedEDForLimits", "Не учитывать в лимитах заказа и задолженности документы, отправленные в учетную систему", "bit", r.Allow);
                            break;
                        case 156:
                            res = AddMt3ConstsRow(res, 666, 156, "MeasureMTExecutionTime", "Логирование длительности операций на КПК", "bit", r.Allow);
                            break;
                        case 157:
                            res = AddMt3ConstsRow(res, 710, 157, "ControlRestInAdvert", "Контроль остатков в ЭД «Отгрузка рекламного оборудования»", "bit", r.Allow);
                            break;
                        case 159:
                            res = AddMt3ConstsRow(res, 701, 159, "DateTimeSynchronisation", "Синхронизация даты и времени на КПК", "Enums", r.Allow);
                            break;
                        case 161:
                            res = AddMt3ConstsRow(res, 700, 161, "TransitionToSummertime", "Переход на летнее время", "bit", r.Allow);
                            break;
                        case 164:
                            res = AddMt3ConstsRow(res, 721, 164, "UpdatePDAInfo", "Формировать и выгружать из КПК информацию о системе", "Bit", r.Allow);
                            break;
                        case 165:
                            // The legacy template value is mapped to an enum id by
                            // GetBuypointNameTemplateEnumID.
                            res = AddMt3ConstsRow(res, 37, 165, "BypointName", "Название торговой точки в списке торговых точек", "Enums", GetBuypointNameTemplateEnumID(res, r.Allow));
                            break;
                    }
                }
            }
            // hasEditPrice is false only when no right 57 reached the switch. The default 335 then
            // matches what case 57 gives for Allow 0.
            if (!hasEditPrice)
                res = AddMt3ConstsRow(res, 53, 57, "EditPricePDAMode", "Режим редактирования цены", "Enums", 335);
            if (mt2db.Saler.Count > 0)
            {
                // This is a fallback only when right 39 did not create FirmWholeSale. It is not
                // applied when Saler is empty.
                if (res.Consts.Where(i => i.MTCode == 39).FirstOrDefault() == null)
                {
                    int v = 0;
                    // The first Saler with Niger 0 is used. If there is none, the value stays 0
                    // and a debug warning is logged.
                    Mt2.SalerRow R = mt2db.Saler.Where(i => i.Niger == 0).FirstOrDefault();
                    // The warning text is fetched by key through ResourcesManager and logged at
                    // Debug level. The firm row is still added below with v equal to 0.
                    if (R == null) { Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("caldeVex", "FirmWholeSaleWarning", true)); } else { v = R.idSaler; }
                    // Using id 24 and code 39, the same as case 39, makes this row match the one
                    // the loop would have added.
                    res = AddMt3ConstsRow(res, 24, 39, "FirmWholeSale", "Фирма для оформления оптовых продаж", "refFirms", v);
                }
            }
            if (mt2db.Saler.Count > 0)
            {
                // This applies the same fallback to FirmRetailSale and picks the same Saler row as
                // the wholesale firm.
                if (res.Consts.Where(i => i.MTCode == 40).FirstOrDefault() == null)
                {
                    int v = 0;
                    Mt2.SalerRow R = mt2db.Saler.Where(i => i.Niger == 0).FirstOrDefault();
                    // Only the log key differs from the wholesale branch. If every Saler row has a
                    // nonzero Niger, both firm constants get the value 0.
                    if (R == null) { Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("caldeVex", "FirmRetailSaleWarning", true)); } else { v = R.idSaler; }
                    // For example, if rights 39 and 40 are absent and the first Saler with Niger 0
                    // has idSaler 12, both FirmWholeSale and FirmRetailSale get 12.
                    res = AddMt3ConstsRow(res, 25, 40, "FirmRetailSale", "Фирма для оформления розничных продаж", "refFirms", v);
                }
            }



            // res is the same DataSet that was passed in, now holding the added rows and the
            // deleted MTCode 57 rows. No AcceptChanges is called here.
            return res;
        }

        #endregion
    }
}
