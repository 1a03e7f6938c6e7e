/*
 * Fills the MT3 typed dataset from the MT2 typed dataset. ConvertFullMt2toMt3 calls a fixed
 * sequence of converters. Each converter takes _mt2db and the current _mt3db and returns an Mt3
 * that is stored back into _mt3db before the next call, so the call order is the order in which
 * MT3 tables are filled. The converters shown here share the lazily resolved idDistributor and the
 * MT3 Enums table. Most MT2 rights are mapped onto role rights for a single role.
 */
using System;
using LegacyMtMappingPlugin;
using System.Data;
using System.Linq;
using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.LegacyMtMappingPlugin.Realization
{
    public partial class LegacyMtMappingPlugin : MarshalByRefObject, IMappingPlugin
    {
        /// <summary>
        /// Конвертация базы МТ2 в активную базу МТ3.
        /// </summary>
        private void ConvertFullMt2toMt3()
        {
            #region Конвертация справочников
            // Needs _mt2db to be set through Mt2Db before this runs, because converters such as
            // ConvertRefRoles read idDistributor, and that reads _mt2db.DDR.
            _mt3db = ConvertChGetId(_mt2db, _mt3db);
            _mt3db = ConvertConsts(_mt2db, _mt3db);
            
            _mt3db = ConvertRefCurrencies(_mt2db, _mt3db);
            _mt3db = ConvertRefClassifierNames(_mt2db, _mt3db);
            _mt3db = ConvertRefClassifiers(_mt2db, _mt3db);
            _mt3db = ConvertRefDistributors(_mt2db, _mt3db);

            _mt3db = ConvertRefFirms(_mt2db, _mt3db);
            _mt3db = ConvertRefOwnJuridicalPersons(_mt2db, _mt3db);
            _mt3db = ConvertRefStores(_mt2db, _mt3db);
            _mt3db = ConvertRefCATreaties(_mt2db, _mt3db);

            _mt3db = ConvertRefPhysicalPersons(_mt2db, _mt3db);

            _mt3db = ConvertRefPositions(_mt2db, _mt3db);
            _mt3db = ConvertRefEmployeePositions(_mt2db, _mt3db);
            // ConvertRefRoles runs before the employee-role and role-rights converters because it
            // creates role id 1, and both of those converters refer to that role.
            _mt3db = ConvertRefRoles(_mt2db, _mt3db);
            _mt3db = ConvertRefEmployeesRoles(_mt2db, _mt3db);
            _mt3db = ConvertRefRoleRights(_mt2db, _mt3db);

            _mt3db = ConvertRefRoutes(_mt2db, _mt3db);
            _mt3db = ConvertRefBuyers(_mt2db, _mt3db);
            _mt3db = ConvertRefCounteragentsEx(_mt2db, _mt3db);
            _mt3db = ConvertRefBuyerCAgents(_mt2db, _mt3db);
            _mt3db = ConvertRefBuypoyintTypes(_mt2db, _mt3db);
            _mt3db = ConvertRefBuypoyints(_mt2db, _mt3db);
            _mt3db = ConvertRefRouteTerritory(_mt2db, _mt3db);
            _mt3db = ConvertRefRouteVisits(_mt2db, _mt3db);

            _mt3db = ConvertRefCountries(_mt2db, _mt3db);
            _mt3db = ConvertRefGoodsGroups(_mt2db, _mt3db);
            _mt3db = ConvertRefGoodsUnits(_mt2db, _mt3db);
            _mt3db = ConvertRefUnits(_mt2db, _mt3db);
            _mt3db = ConvertRefVatRates(_mt2db, _mt3db);

            _mt3db = ConvertRefGoods(_mt2db, _mt3db);
            _mt3db = ConvertRefPayTypes(_mt2db, _mt3db);
            _mt3db = ConvertRefPriceTypes(_mt2db, _mt3db);
            _mt3db = ConvertRefPricelist(_mt2db, _mt3db);
            _mt3db = ConvertRefPriceTypesClients(_mt2db, _mt3db);

            _mt3db = ConvertRgBuyers(_mt2db, _mt3db);
            _mt3db = ConvertRgRests(_mt2db, _mt3db);
            _mt3db = ConvertNmDocNumbers(_mt2db, _mt3db);

            // Only changes task type id 1 if that row is already in refTaskTypes when this call is
            // reached; otherwise the odometer flag is silently not set.
            _mt3db = ConvertRefAgentTasks(_mt2db, _mt3db);
            _mt3db = ConvertRefMessages(_mt2db, _mt3db);

            // Runs after every converter so that it sees the tables in their final filled state.
            _mt3db = DropEmptyTables(_mt3db);
            #endregion
        }

        /// <summary>
        /// Получение и установка канонического типизированного набора данных для МТ2.
        /// </summary>
        public Mt2 Mt2Db
        {
            get
            {
                // Returns the same field that ConvertFullMt2toMt3 and the converters read as their
                // source.
                return _mt2db;
            }

            set
            {
                _mt2db = value;
            }
        }

        /// <summary>
        /// Получение и установка канонического типизированного набора данных для МТ3.
        /// </summary>
        public Mt3 Mt3Db
        {
            get
            {
                // After ConvertFullMt2toMt3, this returns the dataset produced by the last call in
                // its sequence.
                return _mt3db;
            }

            set
            {
                // Replacing the dataset here changes what the next conversion starts from, because
                // the first converter receives _mt3db as its target.
                _mt3db = value;
            }
        }

        /// <summary>
        /// Resolved only once and then cached, and only when not in package mode; in package mode
        /// it always returns _idDistributor as it currently stands. Example: DDR[0].idDistributor
        /// is null, and the Distributor rows are {id 5, isPrimary 0} and {id 7, isPrimary 1}. The
        /// ordering puts id 7 first, so the result is 7. With no distributor rows at all, the
        /// fallback result is 1.
        /// </summary>
        private int idDistributor
        {
            get
            {
                // Requires at least one DDR row, because row 0 is indexed directly.
                if (!isPackageMode && !_isDistributorDefined)
                {
                    if (_mt2db.DDR[0].IsidDistributorNull() == false)
                    {
                        _idDistributor = _mt2db.DDR[0].idDistributor;
                    }
                    // Only consults the Distributor table when DDR did not supply a non-zero id.
                    if (_idDistributor == 0 && _mt2db.Distributor.Count() > 0)
                    {
                        _idDistributor = _mt2db.Distributor.OrderByDescending(i => i.isPrimary).First().idDistributor;
                        // The row with the highest isPrimary can itself carry id 0; in that case
                        // the first row in table order is tried instead.
                        if (_idDistributor == 0)
                        {
                            _idDistributor = _mt2db.Distributor.First().idDistributor;
                        }
                    }
                    // Final fallback, so converters never receive 0 as a distributor id.
                    if (_idDistributor == 0)
                    {
                        _idDistributor = 1;
                    }
                    // Later reads skip the lookup, so changes to DDR or Distributor after the
                    // first read are not picked up.
                    _isDistributorDefined = true;
                }
                return _idDistributor;
            }
        }

        #region Конвертация справочников
        
        private Mt3 ConvertNmDocNumbers(Mt2 mt2db, Mt3 res)
        {
            // Passes the MT3 set through unchanged and adds no rows.
            return res;
        }

        private Mt3 ConvertRefAgentTasks(Mt2 mt2db, Mt3 res)
        {
            // The same MT2 right 45 also becomes the BeginWorkPDAWithAgentWorkDayDoc role right in
            // ConvertRefRoleRights.
            var odometrRight = mt2db.Rights.FirstOrDefault(i => i.idRight == 45);
            bool allow_odometr = odometrRight != null && odometrRight.Allow == 1;
            // Only an Allow value of exactly 1 enables the odometer; a missing right or any other
            // value leaves task type 1 as it is.
            if (allow_odometr)
            {
                var tasktype = res.refTaskTypes.FindByid(1L);
                if (tasktype != null)
                {
                    tasktype.UseOdometr = true;
                    // Commits the edit on this row, so the row's state does not show it as a
                    // pending modification.
                    tasktype.AcceptChanges();
                }
            }
            return res;
        }

        /// <summary>
        /// Maps ten MT2 rights, identified by idRight, onto role-rights rows for role 1, which
        /// ConvertRefRoles creates. Each right found adds one row; each right missing logs a
        /// warning. If the MT2 Rights table is empty, nothing is added and no warnings are logged.
        /// </summary>
        private Mt3 ConvertRefRoleRights(Mt2 mt2db, Mt3 res)
        {
            // Row ids are given out only for rows actually added, so they stay consecutive from 1.
            // Example: if right 9 is present, right 150 is missing and right 45 is present, the
            // rows get ids 1 and 2, and a warning is logged for 150.
            int r = 1;
            if (mt2db.Rights.Count > 0)
            {
                #region OrgStructure_Right_AllowChangeRoute
                if (mt2db.Rights.FirstOrDefault(i => i.idRight == 9) != null)
                {
                    // idObject differs per right: 44, 45 or 46. Several rights share the same
                    // object.
                    Mt3.refRoleRightsRow dr = res.refRoleRights.NewrefRoleRightsRow();
                    dr.id = r;
                    dr.idRole = 1;
                    dr.idObject = 45L;
                    // Requires res.Enums to already hold a row with this CodeKey, because the
                    // lookup result is dereferenced directly.
                    dr.idRight = res.Enums.FirstOrDefault(i => i.CodeKey == "OrgStructure_Right_AllowChangeRoute").id;
                    // The raw MT2 Allow value is stored as text, so an Allow of 1 becomes "1".
                    dr.Value = mt2db.Rights.FirstOrDefault(i => i.idRight == 9).Allow.ToString();
                    dr.deleted = false;
                    dr.verstamp = 0;
                    // Marks the value as a bit-type right, matching the 0/1-style text stored in
                    // Value.
                    dr.idType = res.Enums.FirstOrDefault(i => i.CodeKey == "Right_Type_Bit").id;
                    res.refRoleRights.AddrefRoleRightsRow(dr);
                    r++;
                }
                else
                {
                    // A missing right is logged at warning level and conversion continues with the
                    // next right.
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("caldeVex", "AllowChangeRouteError", true));
                }
                #endregion
                #region OrgStructure_Right_AllowSaveLimitOutDoc
                if (mt2db.Rights.FirstOrDefault(i => i.idRight == 150) != null)
                {
                    Mt3.refRoleRightsRow dr = res.refRoleRights.NewrefRoleRightsRow();
                    dr.id = r;
                    dr.idRole = 1;
                    dr.idObject = 44L;
                    dr.idRight = res.Enums.FirstOrDefault(i => i.CodeKey == "OrgStructure_Right_AllowSaveLimitOutDoc").id;
                    dr.Value = mt2db.Rights.FirstOrDefault(i => i.idRight == 150).Allow.ToString();
                    dr.deleted = false;
                    dr.verstamp = 0;
                    dr.idType = res.Enums.FirstOrDefault(i => i.CodeKey == "Right_Type_Bit").id;
                    res.refRoleRights.AddrefRoleRightsRow(dr);
                    r++;
                }
                else
                {
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("caldeVex", "AllowSaveLimitOutDocError", true));
                }
                #endregion
                #region OrgStructure_Right_BeginWorkPDAWithAgentWorkDayDoc
                if (mt2db.Rights.FirstOrDefault(i => i.idRight == 45) != null)
                {
                    Mt3.refRoleRightsRow dr = res.refRoleRights.NewrefRoleRightsRow();
                    dr.id = r;
                    dr.idRole = 1;
                    dr.idObject = 46L;
                    dr.idRight = res.Enums.FirstOrDefault(i => i.CodeKey == "OrgStructure_Right_BeginWorkPDAWithAgentWorkDayDoc").id;
                    dr.Value = mt2db.Rights.FirstOrDefault(i => i.idRight == 45).Allow.ToString();
                    dr.deleted = false;
                    dr.verstamp = 0;
                    dr.idType = res.Enums.FirstOrDefault(i => i.CodeKey == "Right_Type_Bit").id;
                    res.refRoleRights.AddrefRoleRightsRow(dr);
                    r++;
                }
                else
                {
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("caldeVex", "BeginWorkPDAWithAgentWorkDayDocError", true));
                }
                #endregion
                #region OrgStructure_Right_CheckPreOrderSumOnUpLimitDebt
                if (mt2db.Rights.FirstOrDefault(i => i.idRight == 98) != null)
                {
                    Mt3.refRoleRightsRow dr = res.refRoleRights.NewrefRoleRightsRow();
                    dr.id = r;
                    dr.idRole = 1;
                    dr.idObject = 44L;
                    dr.idRight = res.Enums.FirstOrDefault(i => i.CodeKey == "OrgStructure_Right_CheckPreOrderSumOnUpLimitDebt").id;
                    dr.Value = mt2db.Rights.FirstOrDefault(i => i.idRight == 98).Allow.ToString();
                    dr.deleted = false;
                    dr.verstamp = 0;
                    dr.idType = res.Enums.FirstOrDefault(i => i.CodeKey == "Right_Type_Bit").id;
                    res.refRoleRights.AddrefRoleRightsRow(dr);
                    r++;
                }
                else
                {
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("caldeVex", "CheckPreOrderSumOnUpLimitDebtError", true));
                }
                #endregion
                #region OrgStructure_Right_ForbidSavePreOrdWithUpLimitDebt
                if (mt2db.Rights.FirstOrDefault(i => i.idRight == 103) != null)
                {
                    Mt3.refRoleRightsRow dr = res.refRoleRights.NewrefRoleRightsRow();
                    dr.id = r;
                    dr.idRole = 1;
                    dr.idObject = 44L;
                    dr.idRight = res.Enums.FirstOrDefault(i => i.CodeKey == "OrgStructure_Right_ForbidSavePreOrdWithUpLimitDebt").id;
                    dr.Value = mt2db.Rights.FirstOrDefault(i => i.idRight == 103).Allow.ToString();
                    dr.deleted = false;
                    dr.verstamp = 0;
                    dr.idType = res.Enums.FirstOrDefault(i => i.CodeKey == "Right_Type_Bit").id;
                    res.refRoleRights.AddrefRoleRightsRow(dr);
                    r++;
                }
                else
                {
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("caldeVex", "ForbidSavePreOrdWithUpLimitDebtError", true));
                }
                #endregion
                #region OrgStructure_Right_LoadGoodAtExceedLimit
                if (mt2db.Rights.FirstOrDefault(i => i.idRight == 81) != null)
                {
                    Mt3.refRoleRightsRow dr = res.refRoleRights.NewrefRoleRightsRow();
                    dr.id = r;
                    dr.idRole = 1;
                    dr.idObject = 46L;
                    dr.idRight = res.Enums.FirstOrDefault(i => i.CodeKey == "OrgStructure_Right_LoadGoodAtExceedLimit").id;
                    dr.Value = mt2db.Rights.FirstOrDefault(i => i.idRight == 81).Allow.ToString();
                    dr.deleted = false;
                    dr.verstamp = 0;
                    dr.idType = res.Enums.FirstOrDefault(i => i.CodeKey == "Right_Type_Bit").id;
                    res.refRoleRights.AddrefRoleRightsRow(dr);
                    r++;
                }
                else
                {
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("caldeVex", "LoadGoodAtExceedLimitError", true));
                }
                #endregion
                #region OrgStructure_Right_ShowAllGoodsGroup
                if (mt2db.Rights.FirstOrDefault(i => i.idRight == 77) != null)
                {
                    Mt3.refRoleRightsRow dr = res.refRoleRights.NewrefRoleRightsRow();
                    dr.id = r;
                    dr.idRole = 1;
                    dr.idObject = 46L;
                    dr.idRight = res.Enums.FirstOrDefault(i => i.CodeKey == "OrgStructure_Right_ShowAllGoodsGroup").id;
                    dr.Value = mt2db.Rights.FirstOrDefault(i => i.idRight == 77).Allow.ToString();
                    dr.deleted = false;
                    dr.verstamp = 0;
                    dr.idType = res.Enums.FirstOrDefault(i => i.CodeKey == "Right_Type_Bit").id;
                    res.refRoleRights.AddrefRoleRightsRow(dr);
                    r++;
                }
                else
                {
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("caldeVex", "ShowAllGoodsGroupError", true));
                }
                #endregion
                #region OrgStructure_Right_StartBuyPointPDAUseStartButton
                if (mt2db.Rights.FirstOrDefault(i => i.idRight == 44) != null)
                {
                    Mt3.refRoleRightsRow dr = res.refRoleRights.NewrefRoleRightsRow();
                    dr.id = r;
                    dr.idRole = 1;
                    dr.idObject = 46L;
                    dr.idRight = res.Enums.FirstOrDefault(i => i.CodeKey == "OrgStructure_Right_StartBuyPointPDAUseStartButton").id;
                    dr.Value = mt2db.Rights.FirstOrDefault(i => i.idRight == 44).Allow.ToString();
                    dr.deleted = false;
                    dr.verstamp = 0;
                    dr.idType = res.Enums.FirstOrDefault(i => i.CodeKey == "Right_Type_Bit").id;
                    res.refRoleRights.AddrefRoleRightsRow(dr);
                    r++;
                }
                else
                {
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("caldeVex", "StartBuyPointPDAUseStartButtonError", true));
                }
                #endregion
                #region OrgStructure_Right_UseCamera
                if (mt2db.Rights.FirstOrDefault(i => i.idRight == 111) != null)
                {
                    Mt3.refRoleRightsRow dr = res.refRoleRights.NewrefRoleRightsRow();
                    dr.id = r;
                    dr.idRole = 1;
                    dr.idObject = 46L;
                    dr.idRight = res.Enums.FirstOrDefault(i => i.CodeKey == "OrgStructure_Right_UseCamera").id;
                    dr.Value = mt2db.Rights.FirstOrDefault(i => i.idRight == 111).Allow.ToString();
                    dr.deleted = false;
                    dr.verstamp = 0;
                    dr.idType = res.Enums.FirstOrDefault(i => i.CodeKey == "Right_Type_Bit").id;
                    res.refRoleRights.AddrefRoleRightsRow(dr);
                    r++;
                }
                else
                {
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("caldeVex", "UseCameraError", true));
                }
                #endregion
                #region OrgStructure_Right_WorkAddAttributes
                if (mt2db.Rights.FirstOrDefault(i => i.idRight == 76) != null)
                {
                    Mt3.refRoleRightsRow dr = res.refRoleRights.NewrefRoleRightsRow();
                    dr.id = r;
                    dr.idRole = 1;
                    dr.idObject = 45L;
                    dr.idRight = res.Enums.FirstOrDefault(i => i.CodeKey == "OrgStructure_Right_WorkAddAttributes").id;
                    // Unlike the other rights, Allow here is not stored directly. It selects a
                    // member of an enum family.
                    int WorkAddAttributes_Allow = mt2db.Rights.FirstOrDefault(i => i.idRight == 76).Allow;
                    // Finds the enum row whose CodeKey contains "RightType_WorkAddAttributes_" and
                    // whose MTCode equals Allow, and stores that row's id as text. Example: Allow
                    // 2 stores the id of the family member with MTCode 2.
                    dr.Value = res.Enums.FirstOrDefault(i => i.CodeKey.Contains("RightType_WorkAddAttributes_") && i.MTCode == WorkAddAttributes_Allow).id.ToString();
                    dr.deleted = false;
                    dr.verstamp = 0;
                    // Uses the enum right type instead of the bit type, because Value holds an
                    // enum id.
                    dr.idType = res.Enums.FirstOrDefault(i => i.CodeKey == "Right_Type_Enum").id;
                    res.refRoleRights.AddrefRoleRightsRow(dr);
                    r++;
                }
                else
                {
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("caldeVex", "WorkAddAttributesError", true));
                }
                #endregion
            }

            return res;
        }

        private Mt3 ConvertRefRoles(Mt2 mt2db, Mt3 res)
        {
            // Creates the only role. Its id 1 is hard-wired into every role-rights row and into
            // the employee-role link. Reading idDistributor here may trigger its one-time
            // resolution.
            res.refRoles.AddrefRolesRow(
                id: 1,
                Name: "Agent",
                deleted: false,
                otherDescriptions: "",
                verstamp: 0,
                idDistributor: (long)idDistributor,
                IsFirmDependent: 0
                );
            return res;
        }

        private Mt3 ConvertRefEmployeesRoles(Mt2 mt2db, Mt3 res)
        {
            // Links employee 1 to role 1 as the single employee-role row.
            res.refEmployeesRoles.AddrefEmployeesRolesRow(
                id: 1,
                idEmployee: 1,
                idRole: 1,
                Name: "",
                deleted: false,
                verstamp: 0);
            return res;
        }

        /// <summary>
        /// Converts MT2 storage rests into MT3 register rows. Each source item can yield two rows:
        /// a free-stock row with PSReserved false and a reserve row with PSReserved true. A row is
        /// added only when its quantity is greater than zero.
        /// </summary>
        private Mt3 ConvertRgRests(Mt2 mt2db, Mt3 res)
        {
            // Counts only rows actually added, so ids stay consecutive across both free and
            // reserve rows.
            int rid = 1;

            // Left join on idGoods: goods without a WeightGoods row come through with j set to
            // null. Goods with several WeightGoods rows produce one item per match, so their rests
            // are emitted once per match.
            var allrests = mt2db.StorageRests.GroupJoin(mt2db.WeightGoods,
                sr => sr.idGoods,
                wg => wg.idGoods,
                (sr, j) => new { sr, j }).SelectMany(i => i.j.DefaultIfEmpty(), (i, j) => new { i.sr, j });
            foreach (var item in allrests)
            {
                // A failure on one item is logged and that item is skipped. If the reserve part
                // fails, the free-stock row already added for the same item stays.
                try
                {
                    if (item.sr.RestsQuant > 0)
                    {
                        Mt3.rgRestsRow rri = res.rgRests.NewrgRestsRow();
                        rri.id = rid;
                        // Every rest is placed at the same fixed period, 1 January 1900.
                        rri.Period = new DateTime(1900, 1, 1);
                        // Divides by the weight coefficient, or by 1 if there is none. Example:
                        // RestsQuant 10 with WeightCoeff 0.5 gives 20. A coefficient of 0 throws,
                        // and the catch block below handles it.
                        rri.Quantity = (decimal)item.sr.RestsQuant / (decimal)((item.j != null) ? item.j.WeightCoeff : 1);
                        rri.idGoods = item.sr.idGoods;
                        // Only MT212 sources keep their own store; rests from any other source
                        // version go to idDefaultStore.
                        rri.idStore = (_srcMtVersion == MtVersion.MT212) ? item.sr.idStore : idDefaultStore;
                        // Rests are not tied to a firm; idFirm is always 0.
                        rri.idFirm = 0;
                        rri.PSReserved = false;
                        rri.deleted = false;
                        rri.idDistributor = idDistributor;
                        rri.verstamp = 0;
                        res.rgRests.AddrgRestsRow(rri);
                        rid++;
                    }
                    if (item.sr.ReserveQuant > 0)
                    {
                        Mt3.rgRestsRow rrr = res.rgRests.NewrgRestsRow();
                        rrr.id = rid;
                        rrr.Period = new DateTime(1900, 1, 1);
                        // The reserve quantity is scaled by the same weight coefficient as the
                        // free quantity.
                        rrr.Quantity = (decimal)item.sr.ReserveQuant / (decimal)((item.j != null) ? item.j.WeightCoeff : 1);
                        rrr.idGoods = item.sr.idGoods;
                        rrr.idStore = (_srcMtVersion == MtVersion.MT212) ? item.sr.idStore : idDefaultStore;
                        rrr.idFirm = 0;
                        // Distinguishes the reserve row from the free-stock row for the same goods
                        // and store.
                        rrr.PSReserved = true;
                        rrr.deleted = false;
                        rrr.idDistributor = idDistributor;
                        rrr.verstamp = 0;
                        res.rgRests.AddrgRestsRow(rrr);
                        rid++;
                    }
                }
                catch
                {
                    // Logged at error level rather than warning, and the loop continues with the
                    // next item.
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RgRestsError", true));
                }
            }
            return res;
        }

        private Mt3 ConvertRgBuyers(Mt2 mt2db, Mt3 res)
        {
            // Chooses the buyer-register conversion by source version: MT212 uses the v12 path,
            // and every other version uses the v11 path.
            if (_srcMtVersion == MtVersion.MT212)
            {
                return ConvertRgBuyersMT2v12(mt2db, res);
            }
            else
            {
                return ConvertRgBuyersMT2v11(mt2db, res);
            }
        }
        #endregion
    }
}
