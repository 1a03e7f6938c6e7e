/*
 * Turns filter-based selections into zone rows and turns zone rows back into filter selection
 * sets, inside a replication DataSet. PreProcess reads each non-deleted refFilters row into
 * refZones and refFilterZonesExt, then pulls the filters' buypoint and SKU set rows from the
 * database into refZonesBuypoints and refZonesGoods. ProcessASToChicago and ProcessASToMt go the
 * other way: they join refFilterZonesExt with the zone child tables and call
 * ObmetroDataHelper.AddSet plus the Add*Set helpers to build set rows. They then mark the filters'
 * existing database sets as deleted. Several steps rely on refFilterZonesExt first being copied
 * into a temporary table, which the SQL here reads as #refFilterZonesExt or
 * Temp_refFilterZonesExt.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using OBMETRO.SharedInterfaces.Realization;
using Wintellect.PowerCollections;

#endregion

namespace SharedInterfaces.Realization.DataProcessing
{
	public static class ZoneProcessing
	{
		/// <summary>
		/// Version threshold compared with dataBase.DBVersion. Below it, ProcessASToChicago takes
		/// the old zone path, and PreProcess only logs a warning. The field is public and not
		/// readonly, so assigning it changes every later comparison.
		/// </summary>
		public static Version FiltersFromVersion = new Version("2.9.2.0");

		/// <summary>
		/// Builds set rows from zones for databases at or above FiltersFromVersion and always
		/// returns true. The existing sets of the incoming filters are read first, so that both
		/// views can be handed to every Generate* step.
		/// </summary>
		private static bool ProcessASToChicagoNew(DataSet dataSet, ObmetroDataBase dataBase, IObmetroDbTransport transport, long oid)
		{
			DataTable refZones = dataSet.Tables["refZones"];
			DataTable refFilterZonesExt = dataSet.Tables["refFilterZonesExt"];
			DataTable refZonesBuypoints = dataSet.Tables["refZonesBuypoints"];
			DataTable refZonesGoods = dataSet.Tables["refZonesGoods"];
			// No zones means nothing to convert; a missing refZones table is handled the same way.
			if(refZones == null || refZones.Rows.Count == 0) return true;

			// When reached through ProcessASToChicago, this branch cannot be taken, because the
			// dispatcher already routes lower versions to the old path.
			if (dataBase.DBVersion < FiltersFromVersion)
			{
				LogAdapter.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_MSSQLTransport", "SRTWillBeProcessedIfDbAbove", true), FiltersFromVersion), "");
				return true;
			}

			// Must run before the next query, which selects through #refFilterZonesExt. The same
			// temporary table also scopes the UPDATEs in DeleteSets.
			dataBase.InsertDataFromDataTableToTempTable(refFilterZonesExt);

			// имеющиеся в базе выборки выбранных фильтров
			var existedSetData = dataBase.DbCommands.GetTableForQuery(@"SELECT s.* FROM refSets AS s WHERE idItem IN (SELECT idFilter FROM #refFilterZonesExt)", null, null, CommandType.Text);
			// Both views are sorted on idItem, TableName, Name, Field. DataView.Find on them can
			// then match all four columns in that order.
			var viewExistedSets = new DataView(existedSetData, null, "idItem, TableName, Name, Field", DataViewRowState.CurrentRows);
			var setView = new DataView(dataSet.Tables["refSets"], null, "idItem, TableName, Name, Field", DataViewRowState.CurrentRows);

			// Order matters. The set rows are built in the DataSet first, then DeleteSets marks
			// the filters' database sets deleted. Finally the four zone tables are cleared.
			GenerateBuypointSets(dataSet, dataBase, oid, viewExistedSets, setView, false);
			GenerateSkuSets(dataSet, dataBase, oid, viewExistedSets, setView);
			GenerateForAllDistributor(dataSet, dataBase, oid, viewExistedSets, setView);
			GenerateForAllPosition(dataSet, dataBase, oid, viewExistedSets, setView);
			DeleteSets(dataBase);
			ObmetroDataHelper.ClearTables(dataSet, refFilterZonesExt, refZones, refZonesBuypoints, refZonesGoods);

			return true;
		}

		/// <summary>
		/// Обработка данных для репликации из АС на Чикаго.Старый способ.
		/// </summary>
		private static bool ProcessASToChicagoOld(DataSet dataSet, ObmetroDataBase dataBase, IObmetroDbTransport transport, int refZonesObjType, int refZonesGoodsObjType, int refZonesBuypointsObjType, DataSet dbSchema)
		{
			// Used below FiltersFromVersion: stamps object types onto zones and their child rows
			// and checks each child row. It then hands the zone tables to
			// ObmetroDataHelper.ProcessReferencesChildElements.
			DataTable refZones = dataSet.Tables["refZones"];

			if (refZones == null || refZones.Rows.Count == 0)
				return true;
			foreach (DataRow row in refZones.Rows)
			{
				row["ObjectType"] = refZonesObjType;
				// Child rows are found with a DataTable.Select filter expression on idZone.
				// Missing values are set to 0 before the checks, so that the (long) casts below
				// see a number.
				foreach (DataRow childRow in dataSet.Tables["refZonesGoods"].Select("idZone = " + row["id"]))
				{
					childRow["ObjectType"] = refZonesGoodsObjType;
					if ((childRow["idGoods"] == DBNull.Value) || childRow["idGoods"] == null)
					{
						childRow["idGoods"] = 0;
					}
					if ((childRow["idGoodsGroup"] == DBNull.Value) || childRow["idGoodsGroup"] == null)
					{
						childRow["idGoodsGroup"] = 0;
					}
					if ((childRow["idClassifier"] == DBNull.Value) || childRow["idClassifier"] == null)
					{
						childRow["idClassifier"] = 0;
					}

					// Exactly one of idGoods, idClassifier and idGoodsGroup must be nonzero. For
					// example, idGoods=5 with the other two 0 passes, while idGoods=5 with
					// idClassifier=3 throws. All three being 0 also throws.
					if (!(((long)childRow["idGoods"] != 0 && (long)childRow["idClassifier"] == 0 && (long)childRow["idGoodsGroup"] == 0)
						 || ((long)childRow["idGoods"] == 0 && (long)childRow["idClassifier"] != 0 && (long)childRow["idGoodsGroup"] == 0)
						 || ((long)childRow["idGoods"] == 0 && (long)childRow["idClassifier"] == 0 && (long)childRow["idGoodsGroup"] != 0)))
					{
						throw new Exception(ResourcesManager.Instance().GetMember("obmetro_MSSQLTransport", "SpecifyEitherGoodsOrClassifier", true));
					}
				}
				foreach (DataRow childRow in dataSet.Tables["refZonesBuypoints"].Select("idZone = " + row["id"]))
				{
					childRow["ObjectType"] = refZonesBuypointsObjType;
					if ((childRow["idBuyPointType"] == DBNull.Value) || childRow["idBuyPointType"] == null)
						childRow["idBuyPointType"] = 0;

					if ((childRow["idBuyPoint"] == DBNull.Value) || childRow["idBuyPoint"] == null)
						childRow["idBuyPoint"] = 0;

					if ((childRow["idClassifier"] == DBNull.Value) || childRow["idClassifier"] == null)
						childRow["idClassifier"] = 0;

					// Same rule for buypoint rows: exactly one of idBuyPointType, idBuyPoint and
					// idClassifier may be nonzero, otherwise the whole call throws.
					if (!(((long)childRow["idBuyPointType"] == 0 && (long)childRow["idBuyPoint"] == 0 && (long)childRow["idClassifier"] != 0)
						 || ((long)childRow["idBuyPointType"] == 0 && (long)childRow["idBuyPoint"] != 0 && (long)childRow["idClassifier"] == 0)
						 || ((long)childRow["idBuyPointType"] != 0 && (long)childRow["idBuyPoint"] == 0 && (long)childRow["idClassifier"] == 0)))
					{
						throw new Exception(ResourcesManager.Instance().GetMember("obmetro_MSSQLTransport", "SpecifyEitherBPOrTypeOfBP", true));
					}
				}
			}

			// Each child table is mapped to the column list that identifies its rows: the zone id
			// plus the three alternative references.
			var relationFields = new Dictionary<string, string[]>();
			var zoneProductPrimaryKeys = new[] { "idZone", "idGoodsGroup", "idGoods", "idClassifier" };
			var zoneBuypointsPrimaryKeys = new[] { "idZone", "idBuyPoint", "idBuyPointType", "idClassifier" };

			relationFields.Add("refZonesGoods", zoneProductPrimaryKeys);
			relationFields.Add("refZonesBuypoints", zoneBuypointsPrimaryKeys);
			ObmetroDataHelper.ProcessReferencesChildElements(dataSet, "refZones", relationFields, null, dbSchema.Tables["refZones"].ChildRelations, dataBase, transport);

			return true;
		}

		public static bool ProcessASToChicago(DataSet dataSet, ObmetroDataBase dataBase, IObmetroDbTransport transport, int refZonesObjType, int refZonesGoodsObjType, int refZonesBuypointsObjType, int oid, DataSet dbSchema)
		{
			return dataBase.DBVersion >= FiltersFromVersion
					   ? ProcessASToChicagoNew(dataSet, dataBase, transport, oid)
					   : ProcessASToChicagoOld(dataSet, dataBase, transport, refZonesObjType, refZonesGoodsObjType, refZonesBuypointsObjType, dbSchema);
		}

		/// <summary>
		/// Предобработка данных для репликации из АС на Чикаго.
		/// </summary>
		public static void PreProcess(DataSet dataSet, ObmetroDataBase dataBase, IObmetroDbTransport transport)
		{
			// Must run before the zone-to-set processing. It rebuilds the zone tables from
			// refFilters and then drops refFilters from the DataSet.
			DataTable refZones = dataSet.Tables["refZones"];
			DataTable refFilterZonesExt = dataSet.Tables["refFilterZonesExt"];
			DataTable refZonesBuypoints = dataSet.Tables["refZonesBuypoints"];
			DataTable refZonesGoods = dataSet.Tables["refZonesGoods"];

			// With no filters there is nothing to rebuild, and the zone tables are left untouched.
			if (dataSet.Tables["refFilters"] == null || dataSet.Tables["refFilters"].Rows.Count == 0)
				return;

			if (dataBase.DBVersion < FiltersFromVersion)
			{
				LogAdapter.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_MSSQLTransport", "SRTWillBeProcessedIfDbAbove", true), FiltersFromVersion), "");
				return;
			}

			// Existing zone rows are cleared, so the tables hold only what is derived from the
			// filters.
			ObmetroDataHelper.ClearTables(dataSet, refZones, refFilterZonesExt, refZonesBuypoints, refZonesGoods);
			FillZones(dataSet);
			FillFilterZonesExt(dataSet);
			// The temporary table has to be filled after FillFilterZonesExt and before both
			// queries, whose EXISTS clauses read #refFilterZonesExt.
			dataBase.InsertDataFromDataTableToTempTable(refFilterZonesExt);
			BuypointPreProcess(dataSet, dataBase);
			GoodsPreProcess(dataSet, dataBase);
			// Removing the table after the pre-processing steps prevents refFilters from remaining
			// in the DataSet beyond this point.
			dataSet.Tables.Remove("refFilters");
		}

		/// <summary>
		/// Creates one zone per non-deleted filter and reuses the filter's id as the zone id. That
		/// is why later queries can match s.idItem, a filter id, against idZone.
		/// </summary>
		private static void FillZones(DataSet dataSet)
		{
			foreach (DataRow rowFilter in dataSet.Tables["refFilters"].Rows)
			{
				if (!Convert.ToBoolean(rowFilter["deleted"]))
				{
					DataRow rowZ = dataSet.Tables["refZones"].NewRow();
					rowZ.BeginEdit();
					rowZ["id"] = rowFilter["id"];
					rowZ["name"] = rowFilter["name"];
					rowZ["verstamp"] = rowFilter["verstamp"];
					rowZ["outercode"] = rowFilter["outercode"];
					rowZ["deleted"] = rowFilter["deleted"];
					rowZ.EndEdit();
					dataSet.Tables["refZones"].Rows.Add(rowZ);
				}
			}
		}

		/// <summary>
		/// Each link row has both id and idFilter set to the filter id. A zone therefore starts out
		/// linked one-to-one with the filter of the same id.
		/// </summary>
		private static void FillFilterZonesExt(DataSet dataSet)
		{
			foreach (DataRow rowFilter in dataSet.Tables["refFilters"].Rows)
			{
				if (!Convert.ToBoolean(rowFilter["deleted"]))
				{
					DataRow rowFilterZ = dataSet.Tables["refFilterZonesExt"].NewRow();
					rowFilterZ.BeginEdit();
					rowFilterZ["id"] = rowFilter["id"];
					rowFilterZ["idFilter"] = rowFilter["id"];
					rowFilterZ["verstamp"] = 0;
					rowFilterZ.EndEdit();
					dataSet.Tables["refFilterZonesExt"].Rows.Add(rowFilterZ);
				}
			}
		}

		private static void BuypointPreProcess(DataSet dataSet, ObmetroDataBase dataBase)
		{
			// The nested CASE picks the first positive value among idClassifier1 to
			// idClassifier10, or 0 if none is positive. Only sets and buypoint rows not marked
			// deleted, belonging to filters in the temporary table, are returned.
			string query = @"SELECT bps.idBuypoint, bps.idBuypointType, 
	                            CASE WHEN bps.idClassifier1 > 0 THEN bps.idClassifier1 ELSE
	                            CASE WHEN bps.idClassifier2 > 0 THEN bps.idClassifier2 ELSE
	                            CASE WHEN bps.idClassifier3 > 0 THEN bps.idClassifier3 ELSE
	                            CASE WHEN bps.idClassifier4 > 0 THEN bps.idClassifier4 ELSE
	                            CASE WHEN bps.idClassifier5 > 0 THEN bps.idClassifier5 ELSE
	                            CASE WHEN bps.idClassifier6 > 0 THEN bps.idClassifier6 ELSE
	                            CASE WHEN bps.idClassifier7 > 0 THEN bps.idClassifier7 ELSE
	                            CASE WHEN bps.idClassifier8 > 0 THEN bps.idClassifier8 ELSE
	                            CASE WHEN bps.idClassifier9 > 0 THEN bps.idClassifier9 ELSE
	                            CASE WHEN bps.idClassifier10 > 0 THEN bps.idClassifier10 ELSE 0
	                            END END END END END END END END END END AS idClassifier,
                                s.idItem
                            FROM refSets AS s
                            INNER JOIN refBuypointSets AS bps ON s.id = bps.idSet
                            WHERE EXISTS(SELECT * FROM #refFilterZonesExt AS f WHERE f.idFilter = s.idItem) AND s.deleted = 0 AND bps.deleted = 0";

			DataTable data = dataBase.DbCommands.GetTableForQuery(query, null, null, CommandType.Text);
			foreach (DataRow row in data.Rows)
			{
				DataRow newRow = dataSet.Tables["refZonesBuypoints"].NewRow();
				newRow.BeginEdit();
				// A separate database id request is made for every result row.
				newRow["id"] = dataBase.GetNewIDsFromDB(1, dataBase.IdDistributor).Rows[0]["id"];
				newRow["idBuypoint"] = row["idBuypoint"];
				newRow["idBuyPointType"] = row["idBuyPointType"];
				// The set's idItem is the filter id, which FillZones also used as the zone id.
				newRow["idZone"] = row["idItem"];
				newRow["idClassifier"] = row["idClassifier"];
				newRow["verstamp"] = 0;
				newRow["deleted"] = false;
				newRow["ObjectType"] = 0;
				newRow.EndEdit();
				dataSet.Tables["refZonesBuypoints"].Rows.Add(newRow);
			}
		}

		private static void GoodsPreProcess(DataSet dataSet, ObmetroDataBase dataBase)
		{
			// Same classifier selection as the buypoint query, applied to refSkuSets rows.
			string query = @"SELECT ss.idSku, 
	                            CASE WHEN ss.idClassifier1 > 0 THEN ss.idClassifier1 ELSE
	                            CASE WHEN ss.idClassifier2 > 0 THEN ss.idClassifier2 ELSE
	                            CASE WHEN ss.idClassifier3 > 0 THEN ss.idClassifier3 ELSE
	                            CASE WHEN ss.idClassifier4 > 0 THEN ss.idClassifier4 ELSE
	                            CASE WHEN ss.idClassifier5 > 0 THEN ss.idClassifier5 ELSE
	                            CASE WHEN ss.idClassifier6 > 0 THEN ss.idClassifier6 ELSE
	                            CASE WHEN ss.idClassifier7 > 0 THEN ss.idClassifier7 ELSE
	                            CASE WHEN ss.idClassifier8 > 0 THEN ss.idClassifier8 ELSE
	                            CASE WHEN ss.idClassifier9 > 0 THEN ss.idClassifier9 ELSE
	                            CASE WHEN ss.idClassifier10 > 0 THEN ss.idClassifier10 ELSE 0
	                            END END END END END END END END END END AS idClassifier,
                                s.idItem
                            FROM refSets AS s
                            INNER JOIN refSkuSets AS ss ON s.id = ss.idSet
                            WHERE EXISTS(SELECT * FROM #refFilterZonesExt AS f WHERE f.idFilter = s.idItem) AND s.deleted = 0 AND ss.deleted = 0";

			DataTable data = dataBase.DbCommands.GetTableForQuery(query, null, null, CommandType.Text);
			foreach (DataRow row in data.Rows)
			{
				DataRow newRow = dataSet.Tables["refZonesGoods"].NewRow();
				newRow.BeginEdit();
				// One new id is requested per SKU row.
				newRow["id"] = dataBase.GetNewIDsFromDB(1, dataBase.IdDistributor).Rows[0]["id"];
				newRow["idGoods"] = row["idSku"];
				// Goods groups are never produced here, so each goods row carries either a SKU, a
				// classifier or both.
				newRow["idGoodsGroup"] = 0;
				newRow["idZone"] = row["idItem"];
				newRow["idClassifier"] = row["idClassifier"];
				newRow["verstamp"] = 0;
				newRow["deleted"] = false;
				newRow["ObjectType"] = 0;
				newRow.EndEdit();
				dataSet.Tables["refZonesGoods"].Rows.Add(newRow);
			}
		}

		/// <summary>
		/// Обработки данных для репликации из АС на МТ.
		/// </summary>
		public static bool ProcessASToMt(DataSet dataSet, ObmetroDataBase dataBase, IObmetroDbTransport transport, long oid, bool srcHasSets, long verstamp)
		{
			// Without sets on the source side the call returns at once. Unlike the Chicago path,
			// refZones is assumed to exist here.
			if (!srcHasSets) return true;

			DataTable refZones = dataSet.Tables["refZones"];
			DataTable refFilterZonesExt = dataSet.Tables["refFilterZonesExt"];
			DataTable refZonesBuypoints = dataSet.Tables["refZonesBuypoints"];
			DataTable refZonesGoods = dataSet.Tables["refZonesGoods"];
			if (refZones.Rows.Count == 0) return true;

			// The filter-zone links go into Temp_refFilterZonesExt, which the following queries
			// and DeleteSetsMT read.
			dataBase.InsertDataFromDataTableToTempTable(refFilterZonesExt);

			// имеющиеся в базе выборки выбранных фильтров
			var existedSetData = dataBase.DbCommands.GetTableForQuery(@"SELECT s.* FROM refSets AS s WHERE idItem IN (SELECT idFilter FROM Temp_refFilterZonesExt)", null, null, CommandType.Text);
			var viewExistedSets = new DataView(existedSetData, null, "idItem, TableName, Name, Field", DataViewRowState.CurrentRows);

			// Информация о создаваемых выборках
			var setView = new DataView(dataSet.Tables["refSets"], null, "idItem, TableName, Name, Field", DataViewRowState.CurrentRows);

			var refFilters = dataSet.Tables["refFilters"];
			// A primary key on id lets refFilters.Rows.Find look up the incoming filter of each
			// link below.
			refFilters.PrimaryKey = new[] { refFilters.Columns["id"] };

			// The database filters of the linked filters are read into filtersExist and keyed by
			// id, to serve as the unchanged version of each filter.
			dataBase.InsertDataFromDataTableToTempTable(refFilters);
			var filtersExist = dataBase.DbCommands.GetTableForQuery(@"SELECT f.* FROM refFilters AS f WHERE f.id IN (SELECT DISTINCT idFilter FROM Temp_refFilterZonesExt)", null, null, CommandType.Text);
			filtersExist.PrimaryKey = new[] { filtersExist.Columns["id"] };

			// Sorting by idFilter then id puts all zones sharing a filter next to each other,
			// which the comparison with the previous row depends on.
			var viewFilters = new DataView(refFilterZonesExt, null, "idFilter, id", DataViewRowState.CurrentRows);
			// Sorted on outercode, so that Find can tell whether a filter with a given outercode
			// is already recorded.
			var viewOutercodes = new DataView(dataBase.DbCommands.GetTableForQuery(@"SELECT o.* FROM refOutercodes AS o WHERE o.TableName = 'refFilters'", null, null, CommandType.Text), null, "outercode", DataViewRowState.CurrentRows);
			// для проверки измененности фильтра сравниваем с предыдущей рассматриваемой зоной
			long prevFilterIDInZone = 0;
			// Together with prevFilterIDInZone, this holds the previous view row's filter id and
			// zone id. Both are updated on every iteration.
			long prevFilterIDInZoneFilters = 0;
			// Список выборок, которые нужно назначить фильтрам, созданным при репликации
			var changedSetsResults = new List<Pair<DataRow, DataRow>>();

			var deletedRows = new List<DataRow>();
			// Columns to copy from the stored filter into a split-off filter: everything except
			// id, name, outercode, verstamp and ReplicationVerstamp, limited to columns that also
			// exist in the database table.
			var columnsFilters = refFilters.Columns.Cast<DataColumn>().Where(column => !(column.ColumnName.Equals("id", StringComparison.OrdinalIgnoreCase)
						|| column.ColumnName.Equals("name", StringComparison.OrdinalIgnoreCase) || column.ColumnName.Equals("outercode", StringComparison.OrdinalIgnoreCase)
						|| column.ColumnName.Equals("verstamp", StringComparison.OrdinalIgnoreCase) || column.ColumnName.Equals("ReplicationVerstamp", StringComparison.OrdinalIgnoreCase))).Where(column => filtersExist.Columns.Contains(column.ColumnName)).ToList();

			foreach (DataRowView view in viewFilters)
			{
				// A DBNull value turns into an empty string and is read as 0.
				long viewIDFilter = string.IsNullOrEmpty(view["idFilter"].ToString()) ? 0 : Convert.ToInt64(view["idFilter"].ToString());
				long viewID = string.IsNullOrEmpty(view["id"].ToString()) ? 0 : Convert.ToInt64(view["id"].ToString());
				DataRow zoneRow = refZones.Rows.Find(viewID); //зона определенного фильтра
				DataRow filterRow = refFilters.Rows.Find(viewIDFilter);

				// Сохранение на будещее строк удаленных зон
				if (zoneRow != null && Convert.ToBoolean(zoneRow["deleted"]) && !deletedRows.Contains(view.Row))
				{
					// Links of deleted zones are only collected here, because removing rows while
					// the view is being enumerated would change the view.
					deletedRows.Add(view.Row);
				}
				// Сохранение на будущее удаленних фильтров
				if (filterRow != null && Convert.ToBoolean(filterRow["deleted"]) && !deletedRows.Contains(view.Row))
				{
					deletedRows.Add(view.Row);
				}

				// A zone that shares its filter with the previous row gets its own new filter. For
				// example, with rows (idFilter 7, id 7), (7, 12) and (7, 15), zones 12 and 15 each
				// get a new filter while zone 7 keeps filter 7. Zero ids on the previous row never
				// trigger this.
				if (prevFilterIDInZone.Equals(viewIDFilter) && !prevFilterIDInZoneFilters.Equals(viewID) && prevFilterIDInZone != 0 && prevFilterIDInZoneFilters != 0) // изменилась зона у последующей зоны с тем же фильтром
				{
					// создаем новый фильтр для измененной зоны

					DataRow existedFilterRow = filtersExist.Rows.Find(viewIDFilter); // неизмененный фильтр
					// The new filter's outercode is derived from the zone's outercode. The same
					// zone therefore produces the same filter outercode on every run.
					string outercode = StrInToMd5(zoneRow != null ? zoneRow["outercode"].ToString() : string.Empty);
					int outercodesViewIndex = viewOutercodes.Find(outercode);
					DataRow newFilterRow = refFilters.NewRow();
					// An outercode already recorded for refFilters reuses that filter id;
					// otherwise a new id is requested.
					newFilterRow["id"] = outercodesViewIndex >= 0 ? viewOutercodes[outercodesViewIndex]["idItem"] : dataBase.GetNewIDsFromDB(1, -1).Rows[0]["id"];
					newFilterRow["outercode"] = outercode;
					if (existedFilterRow != null)
						newFilterRow["name"] = existedFilterRow["name"];
					else
						newFilterRow["name"] = (filterRow != null ? filterRow["name"] : string.Empty);


					// Settings are copied only from the stored filter. A filter not yet in the
					// database contributes just its name.
					if (existedFilterRow != null)
					{
						foreach (DataColumn filtersColumns in columnsFilters)
						{
							newFilterRow[filtersColumns.ColumnName] = existedFilterRow[filtersColumns.ColumnName];
						}
					}

					// A deleted zone produces its new filter already marked as deleted.
					if (zoneRow != null && Convert.ToBoolean(zoneRow["deleted"]))
					{
						newFilterRow["deleted"] = true;
					}


					refFilters.Rows.Add(newFilterRow);
					// Pairs the new filter with the link row, to be re-pointed after the loop.
					changedSetsResults.Add(new Pair<DataRow, DataRow> { First = newFilterRow, Second = view.Row });
				}

				prevFilterIDInZone = string.IsNullOrEmpty(view["idFilter"].ToString()) ? 0 : Convert.ToInt64(view["idFilter"].ToString());
				prevFilterIDInZoneFilters = string.IsNullOrEmpty(view["id"].ToString()) ? 0 : Convert.ToInt64(view["id"].ToString());
			}

			// The reassignment waits until the loop ends. The view is sorted on idFilter, so
			// changing that column mid-loop would move rows within the view being enumerated.
			foreach (Pair<DataRow, DataRow> changedSetsResult in changedSetsResults)
			{
				changedSetsResult.Second["idFilter"] = changedSetsResult.First["id"];
			}

			// Удаляем удаленные зоны
			foreach (DataRow row in deletedRows)
			{
				// Links of deleted zones or filters are dropped, so no sets are generated for
				// them.
				refFilterZonesExt.Rows.Remove(row);
			}

			// Passing true adds a default buypoint set for filters that have no buypoint zones.
			GenerateBuypointSets(dataSet, dataBase, oid, viewExistedSets, setView, true);
			GenerateSkuSets(dataSet, dataBase, oid, viewExistedSets, setView);
			GenerateForAllDistributor(dataSet, dataBase, oid, viewExistedSets, setView);
			GenerateForAllPosition(dataSet, dataBase, oid, viewExistedSets, setView);

			// The temporary table is refilled so that DeleteSetsMT sees the re-pointed filter ids
			// and no longer sees removed links.
			dataBase.InsertDataFromDataTableToTempTable(refFilterZonesExt);
			DeleteSetsMT(dataBase, verstamp);
			// The zone tables are cleared only when the transport database's major version is 4 or
			// higher; otherwise they stay in the DataSet.
			if (transport.DataBase.DBVersion.Major >= 4)
			{
				ObmetroDataHelper.ClearTables(dataSet, refFilterZonesExt, refZones, refZonesBuypoints, refZonesGoods);
			}

			return true;
		}

		/// <summary>
		/// Возвращает таблицу с результатом выполнения последнего из переданных запросов.
		/// </summary>
		/// <param name="dataBase">База данных.</param>
		/// <param name="queries">Массив запросов.</param>
		/// <returns>Таблица результата последнего запроса.</returns>
		private static DataTable CreateDataTableByQueryArray(ObmetroDataBase dataBase, string[] queries)
		{
			// Runs every query except the last as a non-query and returns the last one's result
			// table. At least one query is required: an empty array makes the final index -1.
			for (int i = 0; i < queries.Length - 1; i++)
			{
				dataBase.DbCommands.ExecuteNonQuery(queries[i], null, CommandType.Text);
			}
			return dataBase.DbCommands.GetTableForQuery(queries[queries.Length - 1], null, null, CommandType.Text);
		}

		/// <summary>
		/// Builds one buypoint set per distinct filter, zone and reference combination. The kind of
		/// set is chosen by which of buypoint, buypoint type and classifier is nonzero.
		/// </summary>
		private static void GenerateBuypointSets(DataSet dataSet, ObmetroDataBase dataBase, long oid, DataView viewExistedSets, DataView setView, bool isMT)
		{
			DataTable refZonesFilters = dataSet.Tables["refFilterZonesExt"];
			DataTable refZonesBuypoints = dataSet.Tables["refZonesBuypoints"];
			// Links are joined to buypoint rows on link id = idZone. Distinct compares the
			// anonymous objects by value, and the result is ordered by filter then zone. The query
			// is lazy and is re-evaluated each time it is enumerated.
			var joined = refZonesFilters.Rows.Cast<DataRow>().Join(refZonesBuypoints.Rows.Cast<DataRow>(), row => row["id"], row => row["idZone"],
				(fz, zbp) => new
				{
					IdFilter = fz["idFilter"],
					IdZone = zbp["idZone"],
					IdBuypoint = zbp["idBuypoint"],
					IdBuypointType = zbp["idBuypointType"],
					IdClassifier = zbp["idClassifier"]
				}).Distinct().OrderBy(c => c.IdFilter).ThenBy(c => c.IdZone);
			// These hold the filter id and zone id of the last row that was processed; rows left
			// by continue do not update them.
			long prevFilterIDInZF = 0;
			long prevIDZoneInZBp = 0;
			foreach (var item in joined)
			{
				long itemIDFilter = string.IsNullOrEmpty(item.IdFilter.ToString()) ? 0 : Convert.ToInt64(item.IdFilter.ToString());
				long itemIDZone = string.IsNullOrEmpty(item.IdZone.ToString()) ? 0 : Convert.ToInt64(item.IdZone.ToString());
				long itemBuypoint = string.IsNullOrEmpty(item.IdBuypoint.ToString()) ? 0 : Convert.ToInt64(item.IdBuypoint.ToString());
				long itemIdBuypointType = string.IsNullOrEmpty(item.IdBuypointType.ToString()) ? 0 : Convert.ToInt64(item.IdBuypointType.ToString());
				long itemClassifier = string.IsNullOrEmpty(item.IdClassifier.ToString()) ? 0 : Convert.ToInt64(item.IdClassifier.ToString());
				// A row is processed when its filter differs from the last processed filter or its
				// zone equals the last processed zone. The first row always passes, because the
				// previous ids start at 0.
				if (!prevFilterIDInZF.Equals(itemIDFilter) || prevIDZoneInZBp.Equals(itemIDZone))
				{
					// Only a buypoint set gives a "BuyPoint" set. The AddSet call returns a row
					// whose id links the buypoint entry to that set.
					if (itemBuypoint > 0 && itemIdBuypointType == 0 && itemClassifier == 0)
					{
						long idSet = Convert.ToInt64(ObmetroDataHelper.AddSet(dataSet, itemIDFilter, "refBuyPointSets", ObmetroDataHelper.SetNames["refbuypointsets"]["BuyPoint"], dataBase, oid, "BuyPoint", true, viewExistedSets, setView, 0)["id"]);
						ObmetroDataHelper.AddBuypointSet(dataSet, idSet, itemBuypoint, itemIdBuypointType, dataBase, null);
					}
					else if (itemBuypoint == 0 && itemIdBuypointType > 0 && itemClassifier == 0)
					{
						long idSet = Convert.ToInt64(ObmetroDataHelper.AddSet(dataSet, itemIDFilter, "refBuyPointSets", ObmetroDataHelper.SetNames["refbuypointsets"]["BuyPointType"], dataBase, oid, "BuyPointType", true, viewExistedSets, setView, 0)["id"]);
						ObmetroDataHelper.AddBuypointSet(dataSet, idSet, itemBuypoint, itemIdBuypointType, dataBase, null);
					}
					else if (itemBuypoint == 0 && itemIdBuypointType == 0 && itemClassifier > 0)
					{
						// The classifier's numeric type names the column idClassifier{type}. A
						// classifier that has no type is skipped.
						int type = GetClassifierType(dataBase, itemClassifier);
						if (type == 0)
						{
							continue;
						}
						long idSet = Convert.ToInt64(ObmetroDataHelper.AddSet(dataSet, itemIDFilter, "refBuyPointSets", ObmetroDataHelper.SetNames["refbuypointsets"]["Classifier"], dataBase, oid, "Classifier", true, viewExistedSets, setView, 0)["id"]);
						var columns = new Dictionary<string, long> { { string.Format("idClassifier{0}", type), itemClassifier } };
						ObmetroDataHelper.AddBuypointSet(dataSet, idSet, itemBuypoint, itemIdBuypointType, dataBase, columns);
					}
					else
					{
						// The remaining rows combine several references and go into a generic set
						// with an empty name key. When the classifier has no type, they are added
						// without classifier columns.
						if (itemBuypoint == 0 && itemIdBuypointType == 0 && itemClassifier == 0)
						{
							continue;
						}
						int type = GetClassifierType(dataBase, itemClassifier);
						long idSet = Convert.ToInt64(ObmetroDataHelper.AddSet(dataSet, itemIDFilter, "refBuyPointSets", ObmetroDataHelper.SetNames["refbuypointsets"][""], dataBase, oid, "", false, viewExistedSets, setView, 0)["id"]);
						var columns = new Dictionary<string, long> { { string.Format("idClassifier{0}", type), itemClassifier } };
						ObmetroDataHelper.AddBuypointSet(dataSet, idSet, itemBuypoint, itemIdBuypointType, dataBase, type == 0 ? null : columns);
					}
					// Only processed rows update the comparison state.
					prevFilterIDInZF = string.IsNullOrEmpty(item.IdFilter.ToString()) ? 0 : Convert.ToInt64(item.IdFilter.ToString());
					prevIDZoneInZBp = string.IsNullOrEmpty(item.IdZone.ToString()) ? 0 : Convert.ToInt64(item.IdZone.ToString());
				}
			}

			// Filters whose zones have no buypoint rows still get a "BuyPoint" set, holding
			// buypoint 0 and no type.
			if (isMT)
			{
				// Если есть хоть одна зона, то создаем для каждого фильтра набор "Торговые точки с типом не указано и пустыми остальными полями",
				//  для тех фильтров, которые не попали в набор "Торговые точки с точкой/KS", созданные на предыдущем шаге
				foreach (System.Linq.IGrouping<object, DataRow> group in refZonesFilters.AsEnumerable().GroupBy(c => c["idFilter"]))
				{
					long idFilter = string.IsNullOrEmpty(group.Key.ToString()) ? 0 : Convert.ToInt64(group.Key.ToString());
					// The lazy join is enumerated again here against the current table contents.
					if (!joined.Any((zbp => zbp.IdFilter != DBNull.Value && (long)zbp.IdFilter == idFilter)))
					{
						long idSet = Convert.ToInt64(ObmetroDataHelper.AddSet(dataSet, idFilter, "refBuyPointSets", ObmetroDataHelper.SetNames["refbuypointsets"]["BuyPoint"], dataBase, oid, "BuyPoint", true, viewExistedSets, setView, 0)["id"]);
						ObmetroDataHelper.AddBuypointSet(dataSet, idSet, 0, null, dataBase, null);
					}
				}
			}

			// Marks every pending change in the whole DataSet as accepted, not just the buypoint
			// rows.
			dataSet.AcceptChanges();
		} 

		/// <summary>
		/// Same flow as GenerateBuypointSets for goods: each distinct filter, zone, SKU and
		/// classifier row becomes a "Sku", "Classifier" or generic set.
		/// </summary>
		private static void GenerateSkuSets(DataSet dataSet, ObmetroDataBase dataBase, long oid, DataView viewExistedSets, DataView setView)
		{
			DataTable refZonesFilters = dataSet.Tables["refFilterZonesExt"];
			DataTable refZonesGoods = dataSet.Tables["refZonesGoods"];
			// Goods rows are joined to links on link id = idZone. idGoodsGroup is not carried into
			// the result.
			var joined = refZonesFilters.Rows.Cast<DataRow>().Join(refZonesGoods.Rows.Cast<DataRow>(), row => row["id"], row => row["idZone"],
				(fz, zg) => new
				{
					IdFilter = fz["idFilter"],
					IdZone = zg["idZone"],
					IdSku = zg["idGoods"],
					IdClassifier = zg["idClassifier"]
				}).Distinct().OrderBy(c => c.IdFilter).ThenBy(c => c.IdZone);
			long prevFilterIDInZF = 0;
			long prevIDZoneInZg = 0;
			foreach (var item in joined)
			{
				long itemIDFilter = string.IsNullOrEmpty(item.IdFilter.ToString()) ? 0 : Convert.ToInt64(item.IdFilter.ToString());
				long itemIDZone = string.IsNullOrEmpty(item.IdZone.ToString()) ? 0 : Convert.ToInt64(item.IdZone.ToString());
				long itemIdSku = string.IsNullOrEmpty(item.IdSku.ToString()) ? 0 : Convert.ToInt64(item.IdSku.ToString());
				long itemIdClassifier = string.IsNullOrEmpty(item.IdClassifier.ToString()) ? 0 : Convert.ToInt64(item.IdClassifier.ToString());
				// Same row-selection rule as for buypoints, comparing with the last processed
				// filter and zone.
				if (!prevFilterIDInZF.Equals(itemIDFilter) || prevIDZoneInZg.Equals(itemIDZone))
				{
					// A SKU alone gives a "Sku" set; a SKU together with a classifier falls
					// through to the generic branch below.
					if (itemIdSku > 0 && itemIdClassifier == 0)
					{
						long idSet = Convert.ToInt64(ObmetroDataHelper.AddSet(dataSet, itemIDFilter, "refSkuSets", ObmetroDataHelper.SetNames["refskusets"]["Sku"], dataBase, oid, "Sku", true, viewExistedSets, setView, 0)["id"]);
						ObmetroDataHelper.AddSkuSet(dataSet, idSet, itemIdSku, dataBase, null);
					}
					else
					{
						if (itemIdSku == 0 && itemIdClassifier == 0)
						{
							continue;
						}

						// Classifier-only rows need a typed classifier and are skipped when the
						// type lookup returns 0.
						if (itemIdSku == 0 && itemIdClassifier > 0)
						{
							int type = GetClassifierType(dataBase, itemIdClassifier);
							if (type == 0)
							{
								continue;
							}
							var columns = new Dictionary<string, long> { { string.Format("idClassifier{0}", type), itemIdClassifier } };
							long idSet = Convert.ToInt64(ObmetroDataHelper.AddSet(dataSet, itemIDFilter, "refSkuSets", ObmetroDataHelper.SetNames["refskusets"]["Classifier"], dataBase, oid, "Classifier", true, viewExistedSets, setView, 0)["id"]);
							ObmetroDataHelper.AddSkuSet(dataSet, idSet, itemIdSku, dataBase, columns);
						}
						else
						{
							// Both SKU and classifier are set here; the classifier column is added
							// only when its type is known.
							int type = GetClassifierType(dataBase, itemIdClassifier);
							var columns = new Dictionary<string, long> { { string.Format("idClassifier{0}", type), itemIdClassifier } };
							long idSet = Convert.ToInt64(ObmetroDataHelper.AddSet(dataSet, itemIDFilter, "refSkuSets", ObmetroDataHelper.SetNames["refskusets"][""], dataBase, oid, "", false, viewExistedSets, setView, 0)["id"]);
							ObmetroDataHelper.AddSkuSet(dataSet, idSet, itemIdSku, dataBase, type == 0 ? null : columns);
						}
					}
					prevFilterIDInZF = string.IsNullOrEmpty(item.IdFilter.ToString()) ? 0 : Convert.ToInt64(item.IdFilter.ToString());
					prevIDZoneInZg = string.IsNullOrEmpty(item.IdZone.ToString()) ? 0 : Convert.ToInt64(item.IdZone.ToString());
				}
			}

			// As in GenerateBuypointSets, this accepts all pending changes in the DataSet.
			dataSet.AcceptChanges();
		}

		/// <summary>
		/// Returns the number at the end of the classifier's type CodeKey. When no row matches, or
		/// the type id is not positive, it returns 0.
		/// </summary>
		public static int GetClassifierType(ObmetroDataBase dataBase, long idClassifier)
		{
			object type = dataBase.DbCommands.ExecuteScalarQuery(string.Format(@"SELECT cn.CodeKey FROM refClassifiers AS c
                  INNER JOIN refClassifierNames AS cn ON c.idType = cn.id
                  WHERE c.id = {0} AND cn.id > 0", idClassifier), true, null, CommandType.Text);

			// A key ending in "10" keeps its last two characters and any other key keeps its last
			// one. For example, a key ending "10" gives 10 and one ending "7" gives 7. A final
			// character that is not a digit makes Convert.ToInt32 throw.
			var finishIndex = type == null ? 0 : type.ToString().EndsWith("10") ? 2 : 1;
			return type != null ? Convert.ToInt32(type.ToString().Substring(type.ToString().Length - finishIndex, finishIndex)) : 0;
		}

		/// <summary>
		/// For each distinct idFilter among the links, adds one "Distributor" set that holds
		/// distributor 0.
		/// </summary>
		private static void GenerateForAllDistributor(DataSet dataSet, ObmetroDataBase dataBase, long oid, DataView viewExistedSets, DataView setView)
		{
			// Если есть хоть одна зона, то создаем фильтров "Торговые предприятия с пустыми полями"
			foreach (System.Linq.IGrouping<object, DataRow> group in dataSet.Tables["refFilterZonesExt"].AsEnumerable().GroupBy(c => c["idFilter"]))
			{
				long idFilter = string.IsNullOrEmpty(group.Key.ToString()) ? 0 : Convert.ToInt64(group.Key.ToString());
				long idSet = Convert.ToInt64(ObmetroDataHelper.AddSet(dataSet, idFilter, "refDistributorSets", ObmetroDataHelper.SetNames["refdistributorsets"]["Distributor"], dataBase, oid, "Distributor", true, viewExistedSets, setView, 0)["id"]);
				ObmetroDataHelper.AddDistrSet(dataSet, idSet, 0, dataBase);
			}
		}

		/// <summary>
		/// For each distinct idFilter among the links, adds one "Position" set that holds position
		/// 0.
		/// </summary>
		private static void GenerateForAllPosition(DataSet dataSet, ObmetroDataBase dataBase, long oid, DataView viewExistedSets, DataView setView)
		{
			// Если есть хоть одна зона, то создаем фильтров "Торговые точки с пустыми полями"
			foreach (System.Linq.IGrouping<object, DataRow> group in dataSet.Tables["refFilterZonesExt"].AsEnumerable().GroupBy(c => c["idFilter"]))
			{
				long idFilter = string.IsNullOrEmpty(group.Key.ToString()) ? 0 : Convert.ToInt64(group.Key.ToString());
				long idSet = Convert.ToInt64(ObmetroDataHelper.AddSet(dataSet, idFilter, "refPositionSets", ObmetroDataHelper.SetNames["refpositionsets"]["Position"], dataBase, oid, "Position", true, viewExistedSets, setView, 0)["id"]);
				ObmetroDataHelper.AddPositionSet(dataSet, idSet, 0, dataBase);
			}
		}

		/// <summary>
		/// Marks as deleted, in the database, the refSets rows of every filter in
		/// #refFilterZonesExt and the rows of each existing set table linked to those sets.
		/// </summary>
		private static void DeleteSets(ObmetroDataBase dataBase)
		{
			string query = @"UPDATE refSets SET deleted = 1
                            FROM refSets AS s
                            WHERE EXISTS(SELECT * FROM #refFilterZonesExt AS fz WHERE fz.idFilter = s.idItem)";
			dataBase.DbCommands.ExecuteNonQuery(query, null, CommandType.Text);
			// Each key of ObmetroDataHelper.SetNames is used as a table name and is skipped when
			// the table does not exist.
			foreach (KeyValuePair<string, Dictionary<string, string>> pair in ObmetroDataHelper.SetNames)
			{
				if (dataBase.TableExists(pair.Key))
				{
					query = string.Format(@"UPDATE {0} SET deleted = 1
                                        FROM {0}
                                        INNER JOIN refSets AS s ON {0}.idSet = s.id
                                        WHERE EXISTS(SELECT * FROM #refFilterZonesExt AS fz WHERE fz.idFilter = s.idItem)", pair.Key);
					dataBase.DbCommands.ExecuteNonQuery(query, null, CommandType.Text);
				}
			}
		}

		/// <summary>
		/// Same marking as DeleteSets, but driven by Temp_refFilterZonesExt. It also stamps the
		/// given verstamp into ReplicationVerstamp on the set-table rows.
		/// </summary>
		private static void DeleteSetsMT(ObmetroDataBase dataBase, long verstamp)
		{
			// deleted = 1 для refSets и выборок выбранных в проверяемых отборах
			string query = @"UPDATE refSets SET deleted = 1 WHERE idItem IN (SELECT fz.idFilter FROM Temp_refFilterZonesExt AS fz)";
			dataBase.DbCommands.ExecuteNonQuery(query, null, CommandType.Text);
			foreach (KeyValuePair<string, Dictionary<string, string>> pair in ObmetroDataHelper.SetNames)
			{
				// The key comparison is ordinal and case-sensitive, so only the exact lower-case
				// key "refaddresssets" is left untouched.
				if (!pair.Key.Equals("refaddresssets"))
				{
					if (dataBase.TableExists(pair.Key))
					{
						// The set tables are matched through refSets joined to the filters. The
						// verstamp is formatted straight into the SQL text.
						query = string.Format(@"UPDATE {0} SET deleted = 1, ReplicationVerstamp = {1}
                                        WHERE idSet IN (SELECT s.id FROM Temp_refFilterZonesExt AS fz 
                                                        INNER JOIN refSets AS s ON fz.idFilter = s.idItem)", pair.Key, verstamp);
						dataBase.DbCommands.ExecuteNonQuery(query, null, CommandType.Text);
					}
				}
			}
		}

		/// <summary>
		/// Хэширование в MD5 строки
		/// </summary>
		/// <param name="str">Строка для хэширования</param>
		/// <returns>MD5-хэш</returns>
		private static string StrInToMd5(string str)
		{
			// Hashes the UTF-8 bytes of the string with HMACMD5 and returns the digest as Base64,
			// so equal inputs always give equal outercodes.
			byte[] hash;
			using (var md5Hasher = new HMACMD5(Encoding.UTF8.GetBytes("")))
			{
				hash = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(str));
			}
			return Convert.ToBase64String(hash);
		}

	}
}
