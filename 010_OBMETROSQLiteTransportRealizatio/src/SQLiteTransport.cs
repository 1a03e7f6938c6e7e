/*
 * Implements a host plugin that moves data between SQLite client databases and other transport
 * plugins, reacting to requests that the host publishes as attribute bags. Init attaches the
 * object to the host publisher. After that, each Update reads the publisher's current state and
 * acts only when DstName equals this plugin's name; it then runs every branch whose attribute is
 * present and answers through ResponseMessage. A SetVersionProtocol request must come first,
 * because it creates the version object that owns the database and the input and output paths, and
 * most later branches reach the database through that object. Values held by the source side and
 * all log entries travel through the same publisher, with this plugin's name as SrcName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;
using System.Windows.Forms;
using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;

namespace OBMETRO.SQLiteTransport.Realization
{
    /// <summary>
    /// Derives from MarshalByRefObject, so a host in another application domain works with it
    /// through a proxy rather than a copy. All mutable state belongs to the instance: the host
    /// reference, the version object created on initialisation, the current transfer mode, and
    /// three values cached after their first request to the source side. The class implements
    /// several host interfaces, and the Update method is where the host's requests arrive.
    /// </summary>
    public class SQLiteTransport : MarshalByRefObject, IPlugin, IObserver, ITransport, IObmetroDbTransport
    {
        /// <summary>
        /// Set only by Init. Every path that publishes a reply, requests a value or writes a log
        /// entry dereferences it, so Init must run before any of them.
        /// </summary>
        private IHostEnviroment _hostEnviroment;

        /// <summary>
        /// Read once, when the type is first used. Name returns this value, so the DstName filter
        /// in Update and the SrcName of every outgoing request and log entry are both the
        /// assembly's simple name.
        /// </summary>
        public static readonly string AssemblyName = Assembly.GetAssembly(typeof (SQLiteTransport)).GetName().Name;

        /// <summary>
        /// Maps a lower-cased target table name to an ordered script. Element zero is a SQL line
        /// comment naming the group (tasks or messages). The statements that follow drop and
        /// recreate temporary tables and fill them, then empty the target table, and end with a
        /// SELECT whose columns follow the target table, with id and ReplicationVerstamp fixed at
        /// 0. Order matters: each insert reads a temp table created just before it. A new
        /// dictionary and new arrays are built on every read, so a caller that changes the result
        /// does not affect later reads.
        /// </summary>
        public Dictionary<string, string[]> compatBackwardTables
        {
            // In the zone and message-buypoint scripts, a set-row field of 0 means "any". The CASE
            // then returns the buypoint's own value, so the comparison matches itself. For
            // example, a set with idBuypointType 0 and idClassifier3 7 selects every main,
            // undeleted buypoint whose idClassifier3 is 7, whatever its type. IsNetworkSet becomes
            // 1 when any network or network-classifier field is above 0. Such candidates are kept
            // only when the buypoint's own network row passes the same zero-means-any checks
            // against the set's network fields.
            get
            {
                // Candidates without a network filter go into the second temp table first. The
                // network-filtered insert skips pairs already present, because that table's
                // primary key is (id, idBuypoint) and a repeated pair would fail the insert. The
                // route and agent scripts use three union branches: an explicit position; position
                // 0 with a named distributor; and both 0, where positions of every undeleted
                // distributor are matched by classifier. A route row's verstamp is the largest of
                // the pair, task and route values (7, 9 and 4 give 9), or 0 when a NULL defeats
                // every CASE branch.
                return new Dictionary<string, string[]>
                {
                    { "refscheduleobjectzones".ToLower(CultureInfo.InvariantCulture),

                        new[] { "--tasks",
                                "drop table if exists tbn;",

                                "create temp table if not exists tbn (id integer, idBuypoint integer, idNetwork integer, idBpSet integer, \r\n                                   IsNetworkSet integer, verstamp integer, primary key (id, idBuypoint, idBpSet));",

                                @"insert into tbn (id, idBuypoint, idNetwork, idBpSet, IsNetworkSet, verstamp)
	                            SELECT 
		                            at.id, bp.id as idBuypoint, bp.idNetwork, sb.id as idBpSet,
		                            max(
		                            case when -- сразу определим, нужно ли фильтровать по сетям
			                             sb.idNetwork     > 0 or
			                             sb.idNetworkClassifier1 > 0 or sb.idNetworkClassifier2 > 0 or sb.idNetworkClassifier3 > 0 or sb.idNetworkClassifier4 > 0 or sb.idNetworkClassifier5 > 0 or
			                             sb.idNetworkClassifier6 > 0 or sb.idNetworkClassifier7 > 0 or sb.idNetworkClassifier8 > 0 or sb.idNetworkClassifier9 > 0 or sb.idNetworkClassifier10 > 0
			                             then 1
		                            else 0 end) IsNetworkSet, -- надо ли фильтровать по сетям
		                            max(sb.verstamp) verstamp
	                            FROM refAgentTasks   as at
	                            join refSets         as st on at.id = st.idItem and st.deleted = 0 --and st.TableName = 'refBuypointSets'
	                            join refBuypointSets as sb on st.id = sb.idSet and sb.deleted = 0 
	                            join refBuypoints    as bp on
		                                                  bp.id             = case when sb.idBuypoint     = 0 then bp.id             else sb.idBuypoint     end
		                                                  and bp.idBuypointType = case when sb.idBuypointType = 0 then bp.idBuypointType else sb.idBuypointType end
		                                                  and bp.idClassifier1  = case when sb.idClassifier1  = 0 then bp.idClassifier1  else sb.idClassifier1  end
		                                                  and bp.idClassifier2  = case when sb.idClassifier2  = 0 then bp.idClassifier2  else sb.idClassifier2  end
		                                                  and bp.idClassifier3  = case when sb.idClassifier3  = 0 then bp.idClassifier3  else sb.idClassifier3  end
		                                                  and bp.idClassifier4  = case when sb.idClassifier4  = 0 then bp.idClassifier4  else sb.idClassifier4  end
		                                                  and bp.idClassifier5  = case when sb.idClassifier5  = 0 then bp.idClassifier5  else sb.idClassifier5  end
		                                                  and bp.idClassifier6  = case when sb.idClassifier6  = 0 then bp.idClassifier6  else sb.idClassifier6  end
		                                                  and bp.idClassifier7  = case when sb.idClassifier7  = 0 then bp.idClassifier7  else sb.idClassifier7  end
		                                                  and bp.idClassifier8  = case when sb.idClassifier8  = 0 then bp.idClassifier8  else sb.idClassifier8  end
		                                                  and bp.idClassifier9  = case when sb.idClassifier9  = 0 then bp.idClassifier9  else sb.idClassifier9  end
		                                                  and bp.idClassifier10 = case when sb.idClassifier10 = 0 then bp.idClassifier10 else sb.idClassifier10 end
		                                                  and bp.id = bp.idMain and bp.deleted = 0
	                            where 1 = 1 -- тут надо отфильтровать refBuypoints и refAgentTasks, чтобы выгружались только новые ?
	                            GROUP BY at.id, bp.id, bp.idNetwork, sb.id;",

                                "drop table if exists tb;",

                                @"create temp table if not exists tb (id integer, idBuypoint integer, verstamp integer, primary key (id, idBuypoint));",

                                @"-- для ТТ которые подходят по критериям подбора, для которых не указан фильтр по сетям
	                            insert into tb (id, idBuypoint, verstamp)
	                            select tbn.id, tbn.idBuypoint, max(tbn.verstamp)
	                            from tbn
	                            where tbn.IsNetworkSet = 0 
	                            group by tbn.id, tbn.idBuypoint;",

                                @"-- для ТТ которые подходят по критериям подбора, есть фиьтр по сетям, фильтруем по сетям
	                            insert into tb (id, idBuypoint, verstamp)
	                            select tbn.id, tbn.idBuypoint, max(tbn.verstamp)
	                            from tbn
	                            join refBuypointSets as sb on sb.id = tbn.idBpSet
	                            join refNetworks     as nt on nt.deleted = 0 
		                                -- если для ТТ задана региональная сеть в подборы она может попасть по родительской
		                                and tbn.idNetwork in (nt.id, nt.idParent)
		                                and (tbn.idNetwork = nt.id /*or (nt.IsRegional = 1 and tbn.idNetwork > 0)*/)
		                                -- проверим на случай если сеть задана явно
		                                and nt.id = case when IfNull(sb.idNetwork, 0) = 0  then nt.id  else sb.idNetwork  end
		                                -- проверим классификаторы сети
		                                and nt.idClassifier1 = case when IfNull(sb.idNetworkClassifier1, 0) = 0  then nt.idClassifier1  else sb.idNetworkClassifier1  end
		                                and nt.idClassifier2 = case when IfNull(sb.idNetworkClassifier2, 0) = 0  then nt.idClassifier2  else sb.idNetworkClassifier2  end
		                                and nt.idClassifier3 = case when IfNull(sb.idNetworkClassifier3, 0) = 0  then nt.idClassifier3  else sb.idNetworkClassifier3  end
		                                and nt.idClassifier4 = case when IfNull(sb.idNetworkClassifier4, 0) = 0  then nt.idClassifier4  else sb.idNetworkClassifier4  end
		                                and nt.idClassifier5 = case when IfNull(sb.idNetworkClassifier5, 0) = 0  then nt.idClassifier5  else sb.idNetworkClassifier5  end
		                                and nt.idClassifier6 = case when IfNull(sb.idNetworkClassifier6, 0) = 0  then nt.idClassifier6  else sb.idNetworkClassifier6  end
		                                and nt.idClassifier7 = case when IfNull(sb.idNetworkClassifier7, 0) = 0  then nt.idClassifier7  else sb.idNetworkClassifier7  end
		                                and nt.idClassifier8 = case when IfNull(sb.idNetworkClassifier8, 0) = 0  then nt.idClassifier8  else sb.idNetworkClassifier8  end
		                                and nt.idClassifier9 = case when IfNull(sb.idNetworkClassifier9, 0) = 0  then nt.idClassifier9  else sb.idNetworkClassifier9  end
		                                and nt.idClassifier10= case when IfNull(sb.idNetworkClassifier10,0) = 0  then nt.idClassifier10 else sb.idNetworkClassifier10 end
	                            where tbn.IsNetworkSet = 1
	                            -- чтоб не дублировать
	                            and not exists (select t.id from tb as t where t.id = tbn.id and t.idBuypoint = tbn.idBuypoint)
	                            group by tbn.id, tbn.idBuypoint;",

                                "delete from refScheduleObjectZones",

                                @"select 
                                    0 as id,
		                            at.id as idScheduleObject, 
		                            bp.idBuypointType as idBuypointType,
                                    bp.id as idBuypoint, 
	                                0 as idClassifier,
		                            0 as deleted,
		                            tb.verstamp,
                                    0 as ReplicationVerstamp
	                            from tb
	                            join refAgentTasks   as at on at.id = tb.id
	                            join refBuypoints    as bp on bp.id = tb.idBuypoint;" } },

                    { "refscheduleobjectroutes".ToLower(CultureInfo.InvariantCulture),

                        new[] { "--tasks",

                                @"-- тут нам надо отфильтровать 1) задачи по времени создания и 2) по маршруту
                                  drop table if exists tps;",

                                @"create temp table if not exists tps (
                                  idScheduleObject integer not null default 0,
                                  idRoute integer not null default 0,
                                  verstamp integer not null default 0
                                );",

                                @"insert into tps (idScheduleObject,idRoute,verstamp)
                                select at.id as idScheduleObject, rt.id as idRoute, 
		                                sp.verstamp
                                from refAgentTasks      as at
                                join refSets            as stp on at.id = stp.idItem and stp.deleted = 0 and stp.TableName = 'refPositionSets'
                                join refSets            as std on at.id = std.idItem and std.deleted = 0 and std.TableName = 'refDistributorSets'
                                join refDistributorSets as sd  on std.id = sd.idSet  and sd.deleted  = 0 
                                join refPositionSets    as sp  on stp.id = sp.idSet  and sp.deleted  = 0 and sp.idPosition <> 0
                                join refDistributors    as ds  on ds.id = case when sd.idDistributor = 0 then ds.id else sd.idDistributor end and ds.deleted = 0
                                join refPositions       as ps  on ps.idDistributor = ds.id and ps.id = sp.idPosition
					                                                    and ps.deleted = 0 and ps.id > 0
                                join refRoutes          as rt  on ps.id = rt.idPosition
                                --where rt.id in (select idRoute from chGetId limit 1)

                                union all

                                select at.id as idScheduleObject, rt.id as idRoute, 
		                                sp.verstamp
                                from refAgentTasks      as at
                                join refSets            as stp on at.id = stp.idItem and stp.deleted = 0 and stp.TableName = 'refPositionSets'
                                join refSets            as std on at.id = std.idItem and std.deleted = 0 and std.TableName = 'refDistributorSets'
                                join refDistributorSets as sd  on std.id = sd.idSet  and sd.deleted  = 0 and sd.idDistributor <> 0
                                join refPositionSets    as sp  on stp.id = sp.idSet  and sp.deleted  = 0 and sp.idPosition = 0
                                join refDistributors    as ds  on ds.id = sd.idDistributor and ds.deleted = 0
                                join refPositions       as ps  on ps.idDistributor = ds.id
		                                                and ps.idClassifier1  = case when sp.idClassifier1  = 0 then ps.idClassifier1  else sp.idClassifier1  end
					                                                and ps.idClassifier2  = case when sp.idClassifier2  = 0 then ps.idClassifier2  else sp.idClassifier2  end
					                                                and ps.idClassifier3  = case when sp.idClassifier3  = 0 then ps.idClassifier3  else sp.idClassifier3  end
					                                                and ps.idClassifier4  = case when sp.idClassifier4  = 0 then ps.idClassifier4  else sp.idClassifier4  end
					                                                and ps.idClassifier5  = case when sp.idClassifier5  = 0 then ps.idClassifier5  else sp.idClassifier5  end
					                                                and ps.idClassifier6  = case when sp.idClassifier6  = 0 then ps.idClassifier6  else sp.idClassifier6  end
					                                                and ps.idClassifier7  = case when sp.idClassifier7  = 0 then ps.idClassifier7  else sp.idClassifier7  end
					                                                and ps.idClassifier8  = case when sp.idClassifier8  = 0 then ps.idClassifier8  else sp.idClassifier8  end
					                                                and ps.idClassifier9  = case when sp.idClassifier9  = 0 then ps.idClassifier9  else sp.idClassifier9  end
					                                                and ps.idClassifier10 = case when sp.idClassifier10 = 0 then ps.idClassifier10 else sp.idClassifier10 end
					                                                and ps.deleted = 0 and ps.id > 0
                                join refRoutes          as rt  on ps.id = rt.idPosition
                                --where rt.id in (select idRoute from chGetId limit 1)

                                union all

                                select at.id as idScheduleObject, rt.id as idRoute, 
		                                sp.verstamp
                                from refAgentTasks      as at
                                join refSets            as stp on at.id = stp.idItem and stp.deleted = 0 and stp.TableName = 'refPositionSets'
                                join refSets            as std on at.id = std.idItem and std.deleted = 0 and std.TableName = 'refDistributorSets'
                                join refDistributorSets as sd  on std.id = sd.idSet  and sd.deleted  = 0 and sd.idDistributor = 0
                                join refPositionSets    as sp  on stp.id = sp.idSet  and sp.deleted  = 0 and sp.idPosition = 0
                                join refDistributors    as ds  on ds.deleted = 0
                                join refPositions       as ps  on ps.idDistributor = ds.id
		                                                and ps.idClassifier1  = case when sp.idClassifier1  = 0 then ps.idClassifier1  else sp.idClassifier1  end
					                                                and ps.idClassifier2  = case when sp.idClassifier2  = 0 then ps.idClassifier2  else sp.idClassifier2  end
					                                                and ps.idClassifier3  = case when sp.idClassifier3  = 0 then ps.idClassifier3  else sp.idClassifier3  end
					                                                and ps.idClassifier4  = case when sp.idClassifier4  = 0 then ps.idClassifier4  else sp.idClassifier4  end
					                                                and ps.idClassifier5  = case when sp.idClassifier5  = 0 then ps.idClassifier5  else sp.idClassifier5  end
					                                                and ps.idClassifier6  = case when sp.idClassifier6  = 0 then ps.idClassifier6  else sp.idClassifier6  end
					                                                and ps.idClassifier7  = case when sp.idClassifier7  = 0 then ps.idClassifier7  else sp.idClassifier7  end
					                                                and ps.idClassifier8  = case when sp.idClassifier8  = 0 then ps.idClassifier8  else sp.idClassifier8  end
					                                                and ps.idClassifier9  = case when sp.idClassifier9  = 0 then ps.idClassifier9  else sp.idClassifier9  end
					                                                and ps.idClassifier10 = case when sp.idClassifier10 = 0 then ps.idClassifier10 else sp.idClassifier10 end
					                                                and ps.deleted = 0 and ps.id > 0
                                join refRoutes          as rt  on ps.id = rt.idPosition
                                --where rt.id in (select idRoute from chGetId limit 1)
                                ;",

                                "delete from refScheduleObjectRoutes;",

                                @"select 
                         		        0 as id, 
		                                s.idScheduleObject, 
		                                s.idRoute, 
		                                0 as deleted,
                                        rt.idPosition, 
		                                ifnull(case 
			                                when s.verstamp >= at.verstamp and s.verstamp >= rt.verstamp then s.verstamp
			                                when at.verstamp >= s.verstamp and at.verstamp >= rt.verstamp then at.verstamp
			                                when rt.verstamp > s.verstamp and rt.verstamp > at.verstamp then rt.verstamp
		                                end,0) as verstamp,
                                    0 as ReplicationVerstamp

                                from 
                                (
		                                select tps.idScheduleObject, tps.idRoute, max(tps.verstamp) as verstamp
		                                from tps
		                                group by tps.idScheduleObject, tps.idRoute
                                ) as s
                                join refAgentTasks as at on at.id = s.idScheduleObject
                                join refRoutes     as rt on rt.id = s.idRoute;" } },

                    { "refmessageagents".ToLower(CultureInfo.InvariantCulture),

                        new[] { "--messages",

                                "drop table if exists mps;",

                                @"create temp table if not exists mps (
                                idMessage integer not null, 
                                idRoute integer not null,
                                verstamp smallint not null
                            );",

                                @"insert into mps(idMessage,idRoute,verstamp)		
		                    select ms.id as idMessage, rt.id as idRoute, 
		                    sp.verstamp
		                    from refMessages        as ms  
		                    join refSets            as stp  on ms.id = stp.idItem and stp.deleted = 0 and stp.TableName = 'refPositionSets'
		                    join refSets            as std  on ms.id = std.idItem and std.deleted = 0 and std.TableName = 'refDistributorSets'
		                    join refDistributorSets as sd   on std.id = sd.idSet  and sd.deleted  = 0 
		                    join refPositionSets    as sp   on stp.id = sp.idSet  and sp.deleted  = 0 and sp.idPosition <> 0
		                    join refDistributors    as ds   on ds.id = case when sd.idDistributor = 0 then ds.id else sd.idDistributor end and ds.deleted = 0
		                    join refPositions       as ps   on ps.idDistributor = ds.id and ps.id = sp.idPosition
								                                      and ps.deleted = 0 and ps.id > 0
		                    join refRoutes          as rt   on ps.id = rt.idPosition
		                    where ms.deleted = 0

		                    union all

		                    select ms.id as idMessage, rt.id as idRoute, 
		                    sp.verstamp
		                    from refMessages        as ms  
		                    join refSets            as stp  on ms.id = stp.idItem and stp.deleted = 0 and stp.TableName = 'refPositionSets'
		                    join refSets            as std  on ms.id = std.idItem and std.deleted = 0 and std.TableName = 'refDistributorSets'
		                    join refDistributorSets as sd   on std.id = sd.idSet  and sd.deleted  = 0 and sd.idDistributor <> 0
		                    join refPositionSets    as sp   on stp.id = sp.idSet  and sp.deleted  = 0 and sp.idPosition = 0
		                    join refDistributors    as ds   on ds.id = sd.idDistributor and ds.deleted = 0
		                    join refPositions       as ps   on ps.idDistributor = ds.id
								                                      and ps.idClassifier1  = case when sp.idClassifier1  = 0 then ps.idClassifier1  else sp.idClassifier1  end
								                                      and ps.idClassifier2  = case when sp.idClassifier2  = 0 then ps.idClassifier2  else sp.idClassifier2  end
								                                      and ps.idClassifier3  = case when sp.idClassifier3  = 0 then ps.idClassifier3  else sp.idClassifier3  end
								                                      and ps.idClassifier4  = case when sp.idClassifier4  = 0 then ps.idClassifier4  else sp.idClassifier4  end
								                                      and ps.idClassifier5  = case when sp.idClassifier5  = 0 then ps.idClassifier5  else sp.idClassifier5  end
								                                      and ps.idClassifier6  = case when sp.idClassifier6  = 0 then ps.idClassifier6  else sp.idClassifier6  end
								                                      and ps.idClassifier7  = case when sp.idClassifier7  = 0 then ps.idClassifier7  else sp.idClassifier7  end
								                                      and ps.idClassifier8  = case when sp.idClassifier8  = 0 then ps.idClassifier8  else sp.idClassifier8  end
								                                      and ps.idClassifier9  = case when sp.idClassifier9  = 0 then ps.idClassifier9  else sp.idClassifier9  end
								                                      and ps.idClassifier10 = case when sp.idClassifier10 = 0 then ps.idClassifier10 else sp.idClassifier10 end
								                                      and ps.deleted = 0 and ps.id > 0
		                    join refRoutes          as rt   on ps.id = rt.idPosition 
		                    where ms.deleted = 0

		                    union all

		                    select ms.id as idMessage, rt.id as idRoute, 
		                    sp.verstamp
		                    from refMessages        as ms  
		                    join refSets            as stp  on ms.id = stp.idItem and stp.deleted = 0 and stp.TableName = 'refPositionSets'
		                    join refSets            as std  on ms.id = std.idItem and std.deleted = 0 and std.TableName = 'refDistributorSets'
		                    join refDistributorSets as sd   on std.id = sd.idSet  and sd.deleted  = 0 and sd.idDistributor = 0
		                    join refPositionSets    as sp   on stp.id = sp.idSet  and sp.deleted  = 0 and sp.idPosition = 0
		                    join refDistributors    as ds   on ds.deleted = 0
		                    join refPositions       as ps   on ps.idDistributor = ds.id
								                                      and ps.idClassifier1  = case when sp.idClassifier1  = 0 then ps.idClassifier1  else sp.idClassifier1  end
								                                      and ps.idClassifier2  = case when sp.idClassifier2  = 0 then ps.idClassifier2  else sp.idClassifier2  end
								                                      and ps.idClassifier3  = case when sp.idClassifier3  = 0 then ps.idClassifier3  else sp.idClassifier3  end
								                                      and ps.idClassifier4  = case when sp.idClassifier4  = 0 then ps.idClassifier4  else sp.idClassifier4  end
								                                      and ps.idClassifier5  = case when sp.idClassifier5  = 0 then ps.idClassifier5  else sp.idClassifier5  end
								                                      and ps.idClassifier6  = case when sp.idClassifier6  = 0 then ps.idClassifier6  else sp.idClassifier6  end
								                                      and ps.idClassifier7  = case when sp.idClassifier7  = 0 then ps.idClassifier7  else sp.idClassifier7  end
								                                      and ps.idClassifier8  = case when sp.idClassifier8  = 0 then ps.idClassifier8  else sp.idClassifier8  end
								                                      and ps.idClassifier9  = case when sp.idClassifier9  = 0 then ps.idClassifier9  else sp.idClassifier9  end
								                                      and ps.idClassifier10 = case when sp.idClassifier10 = 0 then ps.idClassifier10 else sp.idClassifier10 end
								                                      and ps.deleted = 0 and ps.id > 0
		                    join refRoutes          as rt   on ps.id = rt.idPosition
		                    where ms.deleted = 0;",

                                "delete from refMessageAgents;",

                                @"select 
		                            0 AS id,
		                            s.idMessage, 
		                            s.idRoute,
                                    0 as idPosition, 
		                            0  as deleted,
                                    0 as verstamp,
                                    0 as ReplicationVerstamp
	                            from 
	                            (
		                            select mps.idMessage, mps.idRoute, max(mps.verstamp) verstamp
		                            from mps
		                            group by mps.idMessage, mps.idRoute
	                            ) as s
	                            join refMessages ms  on ms.id = s.idMessage
	                            join refRoutes   rt  on rt.id = s.idRoute;" } },

                    { "refmessagebuypoints".ToLower(CultureInfo.InvariantCulture),

                        new[] { "--messages",

                                "drop table if exists mbn;",

                                @"create temp table if not exists mbn (
                                id integer, 
                                idBuypoint integer, 
                                idNetwork integer, 
                                idBpSet integer, 
                                IsNetworkSet smallint, 
                                verstamp integer, 
                                primary key (id, idBuypoint, idBpSet));",

                                @"insert into mbn (id, idBuypoint, idNetwork, idBpSet, IsNetworkSet, verstamp)
                            SELECT 
                            ms.id, bp.id idBuypoint, bp.idNetwork, sb.id idBpSet,
                            max(
                            case when -- сразу определим, нужно ли фильтровать по сетям
			                            sb.idNetwork     > 0 or
			                            sb.idNetworkClassifier1 > 0 or sb.idNetworkClassifier2 > 0 or sb.idNetworkClassifier3 > 0 or sb.idNetworkClassifier4 > 0 or sb.idNetworkClassifier5 > 0 or
			                            sb.idNetworkClassifier6 > 0 or sb.idNetworkClassifier7 > 0 or sb.idNetworkClassifier8 > 0 or sb.idNetworkClassifier9 > 0 or sb.idNetworkClassifier10 > 0
		                            then 1
                            else 0 end) as IsNetworkSet, -- надо ли фильтровать по сетям
                            max(sb.verstamp) as verstamp
                            FROM refMessages     as ms 
                            join refSets         as st  on ms.id = st.idItem and st.deleted = 0 and st.TableName = 'refBuyPointSets'
                            join refBuypointSets as sb  on st.id = sb.idSet and sb.deleted = 0 
                            join refBuypoints    as bp  on
						                            bp.id             = case when sb.idBuypoint     = 0 then bp.id             else sb.idBuypoint     end
					                            and bp.idBuypointType = case when sb.idBuypointType = 0 then bp.idBuypointType else sb.idBuypointType end
					                            and bp.idClassifier1  = case when sb.idClassifier1  = 0 then bp.idClassifier1  else sb.idClassifier1  end
					                            and bp.idClassifier2  = case when sb.idClassifier2  = 0 then bp.idClassifier2  else sb.idClassifier2  end
					                            and bp.idClassifier3  = case when sb.idClassifier3  = 0 then bp.idClassifier3  else sb.idClassifier3  end
					                            and bp.idClassifier4  = case when sb.idClassifier4  = 0 then bp.idClassifier4  else sb.idClassifier4  end
					                            and bp.idClassifier5  = case when sb.idClassifier5  = 0 then bp.idClassifier5  else sb.idClassifier5  end
					                            and bp.idClassifier6  = case when sb.idClassifier6  = 0 then bp.idClassifier6  else sb.idClassifier6  end
					                            and bp.idClassifier7  = case when sb.idClassifier7  = 0 then bp.idClassifier7  else sb.idClassifier7  end
					                            and bp.idClassifier8  = case when sb.idClassifier8  = 0 then bp.idClassifier8  else sb.idClassifier8  end
					                            and bp.idClassifier9  = case when sb.idClassifier9  = 0 then bp.idClassifier9  else sb.idClassifier9  end
					                            and bp.idClassifier10 = case when sb.idClassifier10 = 0 then bp.idClassifier10 else sb.idClassifier10 end
					                            and bp.id = bp.idMain and bp.deleted = 0			  
                            where ms.deleted = 0
                            GROUP BY ms.id, bp.id, bp.idNetwork, sb.id;",

                                "drop table if exists mb;",

                                @"create temp table if not exists mb (
                                id integer, 
                                idBuypoint integer, 
                                verstamp integer, 
                                primary key (id, idBuypoint));",

                                @"-- для ТТ которые подходят по критериям подбора, для которых не указан фильтр по сетям
	                        insert into mb (id, idBuypoint, verstamp)
	                        select mbn.id, mbn.idBuypoint, max(mbn.verstamp)
	                        from mbn
	                        where mbn.IsNetworkSet = 0 
	                        group by mbn.id, mbn.idBuypoint;",

                                @"-- для ТТ которые подходят по критериям подбора, есть фиьтр по сетям, фильтруем по сетям
                            insert into mb (id, idBuypoint, verstamp)
                            select mbn.id, mbn.idBuypoint, max(mbn.verstamp)
                            from mbn
                            join refBuypointSets as sb  on sb.id = mbn.idBpSet
                            join refNetworks     as nt  on nt.deleted = 0 
		                            -- если для ТТ задана региональная сеть в подборы она может попасть по родительской
		                            and mbn.idNetwork in (nt.id, nt.idParent)
		                            and (mbn.idNetwork = nt.id /*or (nt.IsRegional = 1 and mb.idNetwork > 0)*/)
		                            -- проверим на случай если сеть задана явно
		                            and nt.id = case when IfNull(sb.idNetwork, 0) = 0  then nt.id  else sb.idNetwork  end
		                            -- проверим классификаторы сети
		                            and nt.idClassifier1 = case when IfNull(sb.idNetworkClassifier1, 0) = 0  then nt.idClassifier1  else sb.idNetworkClassifier1  end
		                            and nt.idClassifier2 = case when IfNull(sb.idNetworkClassifier2, 0) = 0  then nt.idClassifier2  else sb.idNetworkClassifier2  end
		                            and nt.idClassifier3 = case when IfNull(sb.idNetworkClassifier3, 0) = 0  then nt.idClassifier3  else sb.idNetworkClassifier3  end
		                            and nt.idClassifier4 = case when IfNull(sb.idNetworkClassifier4, 0) = 0  then nt.idClassifier4  else sb.idNetworkClassifier4  end
		                            and nt.idClassifier5 = case when IfNull(sb.idNetworkClassifier5, 0) = 0  then nt.idClassifier5  else sb.idNetworkClassifier5  end
		                            and nt.idClassifier6 = case when IfNull(sb.idNetworkClassifier6, 0) = 0  then nt.idClassifier6  else sb.idNetworkClassifier6  end
		                            and nt.idClassifier7 = case when IfNull(sb.idNetworkClassifier7, 0) = 0  then nt.idClassifier7  else sb.idNetworkClassifier7  end
		                            and nt.idClassifier8 = case when IfNull(sb.idNetworkClassifier8, 0) = 0  then nt.idClassifier8  else sb.idNetworkClassifier8  end
		                            and nt.idClassifier9 = case when IfNull(sb.idNetworkClassifier9, 0) = 0  then nt.idClassifier9  else sb.idNetworkClassifier9  end
		                            and nt.idClassifier10= case when IfNull(sb.idNetworkClassifier10,0) = 0  then nt.idClassifier10 else sb.idNetworkClassifier10 end
                            where mbn.IsNetworkSet = 1 
                            -- чтоб не дублировать
                            and not exists (select m.id from mb as m where m.id = mbn.id and m.idBuypoint = mbn.idBuypoint)
                            group by mbn.id, mbn.idBuypoint;",

                                "delete from refMessageBuypoints;",

                                @"select 
		                            0 as id, 
		                            ms.id as idMessage, 
		                            bp.id as idBuypoint, 
		                            0 as deleted,
		                            mb.verstamp as verstamp,
                                    0 as ReplicationVerstamp	 
	                            from mb
	                            join refMessages     as ms  on ms.id = mb.id
	                            join refBuypoints    as bp  on bp.id = mb.idBuypoint;" } }
                };
            }
        }

        #region Data
        /// <summary>
        /// Forwards to the version object without a null check. Any Update branch that touches it
        /// therefore needs an earlier SetVersionProtocol, RequestSearchRouteContext or
        /// RequestCheckMtLicense request to have created that object; otherwise it throws
        /// NullReferenceException.
        /// </summary>
        private DataBase Database
        {
            get { return _mtVersion.Database; }
        }

        /// <summary>
        /// Cache for CompanyId. It stays empty until the first read of CompanyId fetches a value
        /// from the source side.
        /// </summary>
        private string _companyId = string.Empty;

        /// <summary>
        /// Cache for MtMarkingPhotosOnPda. It stays empty until the first read of that property
        /// fetches a value, and it is fetched again whenever the cached value is still empty.
        /// </summary>
        private string _mtMarkingPhotosOnPda = string.Empty;
        /// <summary>
        /// Handlers receive the mode that was just assigned, not the previous one.
        /// </summary>
        public delegate void TransferModeChanged(SqliteTransferMode newMode);

        /// <summary>
        /// Created while handling SetVersionProtocol, or in package mode by the context-search and
        /// license-check requests when none exists. It owns the database, the schema, the paths and
        /// the initialisation flag, and every SetVersionProtocol request replaces it with a fresh
        /// instance.
        /// </summary>
        private AbstractVersion _mtVersion;
        /// <summary>
        /// Backing delegate for OnTransferModeChanged; it is null while no handler is subscribed.
        /// </summary>
        private event TransferModeChanged onTransferModeChanged;
        private SqliteTransferMode _transferMode;
        /// <summary>
        /// The explicit add and remove accessors forward to the private event, so outside code can
        /// subscribe but only the TransferMode setter can raise it.
        /// </summary>
        public event TransferModeChanged OnTransferModeChanged// подписка на событие изменения transfermode
        {
            add
            { onTransferModeChanged += value; }
            remove
            { onTransferModeChanged -= value; }
        }
        /// <summary>
        /// Holds the direction of the current exchange. BOSets uses it to choose the task table
        /// name, and most Update branches use it to decide whether they may act.
        /// </summary>
        public SqliteTransferMode TransferMode
        {
            get
            { return _transferMode; }
            // The setter is private, so only SetVersionProtocol and ChangeDataMode in Update
            // change the mode.
            private set
            {
                // The field is written before handlers run, so a handler that reads TransferMode
                // already sees the new value.
                _transferMode = value;
                // The event is raised on every assignment, even when the value has not changed.
                // Handlers run synchronously on the calling thread, before Update continues with
                // its next branch.
                if (onTransferModeChanged != null)
                    onTransferModeChanged(value);
            }
        }

        /// <summary>
        /// Before initialisation both paths read as an empty string instead of throwing. The
        /// session and context branches combine the database file name with InputPath, which then
        /// yields just the bare file name.
        /// </summary>
        public string OutputPath
        {
            get { return _mtVersion != null ? _mtVersion.OutputPath : string.Empty; }
        }

        public string InputPath
        {
            get { return _mtVersion != null ? _mtVersion.InputPath : string.Empty; }
        }

        /// <summary>
        /// Set names received from the source side; null until ChicagoBOSets is first read.
        /// </summary>
        private List<string> _chicagoBOSets;
        public List<string> ChicagoBOSets
        {
            get
            {
                // Asks again whenever the cache is null or empty. A null reply is stored as an
                // empty list, so a source that has no sets is asked again on every read.
                if (_chicagoBOSets == null || _chicagoBOSets.Count == 0)
                {
                    #region Передача запроса о получении названий наборов с БД источника
                    // The request is addressed to the MSSQL transport plugin by name, and the flag
                    // attribute tells it which value to return. The reply is read straight from
                    // GetResult.
                    var requestState = new SubjectState();
                    requestState.SetAttribute("SrcName", Name);
                    requestState.SetAttribute("DstName", "obmetro_MSSQLTransport");
                    requestState.SetAttribute("RequestBOSets", true);
                    // The reply must be a List<string> or null; any other type makes this cast
                    // throw InvalidCastException.
                    _chicagoBOSets = (List<string>)_hostEnviroment.publisher.GetResult(requestState) ?? new List<string>();
                    #endregion
                }
                return _chicagoBOSets;
            }
        }

        // Параметр CompanyID доступен только при наличии лицензии, поэтому, чтобы однократно получить его, используем геттер
        public string CompanyId
        {
            get
            {
                // An empty or null reply is not treated as cached, so every later read repeats the
                // request until a non-empty value arrives.
                if (String.IsNullOrEmpty(_companyId))
                {
                    #region Передача запроса о получении CompanyId с БД источника
                    var requestState = new SubjectState();
                    requestState.SetAttribute("SrcName", Name);
                    requestState.SetAttribute("DstName", "obmetro_MSSQLTransport");
                    requestState.SetAttribute("RequestCompanyId", true);
                    // The reply must be a string or null; a value of another type makes the cast
                    // throw.
                    _companyId = (string)_hostEnviroment.publisher.GetResult(requestState);
                    #endregion
                }
                return _companyId;
            }
        }

        // Параметр ISSysMarkingPhotos
        public string MtMarkingPhotosOnPda
        {
            get
            {
                // As with CompanyId, an empty reply leaves the cache empty and the next read asks
                // the source again.
                if (String.IsNullOrEmpty(_mtMarkingPhotosOnPda))
                {
                    #region Передача запроса о получении MtMarkingPhotosOnPda с БД источника
                    var requestState = new SubjectState();
                    requestState.SetAttribute("SrcName", Name);
                    requestState.SetAttribute("DstName", "obmetro_MSSQLTransport");
                    requestState.SetAttribute("RequestMtMarkingPhotosOnPda", true);
                    // The reply is cast to string, so the source must send text or null.
                    _mtMarkingPhotosOnPda = (string)_hostEnviroment.publisher.GetResult(requestState);
                    #endregion
                }

                return _mtMarkingPhotosOnPda;
            }
        }

        public List<string> GetNotReplicatedFieldsSync(string tableName)
        {
            return null;
        }

        /// <summary>
        /// Получение списка названий наборов
        /// </summary>
        public List<string> BOSets
        {
            get
            {
                // agentworkflows is always in the list. The other names depend on the protocol
                // version that SetVersionProtocol stored in the database object.
                var bosList = new List<string>();
                    bosList.Add("agentworkflows");
                    Version dbVersion;
                    if (Database.DBVersion != null)
                    {
                        dbVersion = Database.DBVersion;
                    }
                    else
                    {
                        // With no parsed protocol version, for example when the version text
                        // failed to parse, only agentworkflows is returned.
                        return bosList;
                    }
                    // Рабочие процессы начинают выгружаться начиная с протокола 4.1.0.0
                    if (dbVersion.Build >= 40 || dbVersion >= new Version("4.1.0.0"))  
                    {
                        // отличается название таблицы с задачами
                        if (_transferMode == SqliteTransferMode.Chicago_To_Mt3Client|| _transferMode == SqliteTransferMode.Mt3Client_To_Chicago)
                        {
                            // The two client-exchange modes use the set name agenttasks; every
                            // other mode falls through to tasks.
                            bosList.Add("agenttasks");
                        }
                        else
                        {
                            bosList.Add("tasks");
                        }
                        // messages, goodsfilters and zones are added for every mode once the
                        // version test has passed.
                        bosList.Add("messages");
                        bosList.Add("goodsfilters");  // refGoodsFilterRows, refGoodsFilterValues
                        bosList.Add("zones");  // docScheduleObjectZones, refScheduleObjectZones
                    }
                    return bosList;
            }
        }

        /// <summary>
        /// Доступ к свойствам класса DataBase.cs
        /// </summary>
        public ObmetroDataBase DataBase
        {
            get { return _mtVersion != null ? _mtVersion.Database : null; }
        }

        /// <summary>
        /// устанавливает значение в атрибуте refFilterPointMain.UseGpsCoords (режим работы фильтрации ТТ с координатами и без на МТ) и выдает это значение на источник в переменную MTFiltersGPSCoords
        /// значение 0 говорит  о том, что на МТ отключена фильтрация ТТ с координатами и без и мы имеем лишние записи об ограничениях ТТ по коодинатам - они будут удалены с источника
        /// значение 1 сообщает об обратном и лишние записи затирать на источнике не нужно
        /// не даем обновлять если версия 3.0.26 меньше, чем 3.0.27 для постоплаты всегда затираем!!!
        /// </summary>
        public bool MTFiltersGPSCoords
        {
            get
            {
                Version dbVersion;
                if (Database.DBVersion != null)
                {
                    dbVersion = Database.DBVersion;
                }
                else
                {
                    // A missing protocol version is treated like a newer client, so the property
                    // yields true.
                    return true; //не даем  обновлять 
                }
                // Strictly greater than 3.0.26: version 3.0.27 yields true and 3.0.25 yields
                // false.
                return dbVersion > new Version("3.0.26");
            }
        }

        public object GetData(object bos)
        {
            // The argument must be an ArrayList of set names, because any other non-null type
            // throws on the cast. The version object must already exist.
            return _mtVersion.GetData((ArrayList)bos);
        }

        public bool SendData(object buffer)
        {
            // Passes the buffer unchanged to the version object and returns whatever that object
            // reports.
            return _mtVersion.SendData(buffer);
        }
        #endregion
        #region Methods Public
        /// <summary>
        /// Внешний запрос на выполнения обновления
        /// </summary>
        public void Update()
        {
            // Takes one snapshot of the published state. Every branch below reads its attributes
            // from this same object.
            var state = _hostEnviroment.publisher.GetState();
            
            // States addressed to other plugins are ignored. DstName is compared as text with this
            // plugin's name.
            if (state.GetAttribute("DstName") != null && state.GetAttribute("DstName").ToString() == Name)
            {
                #region Инициализация MT
                if (state.GetAttribute("SetVersionProtocol") != null)
                {
                    // The mode is assigned, and its change event raised, before anything else. It
                    // therefore stays changed even if the local-storage check below throws.
                    TransferMode =
                        (SqliteTransferMode) state.GetAttribute("DataMode");
                    var isPackageMode = Convert.ToBoolean(state.GetAttribute("IsPackageMode"));
                    if (isPackageMode)
                    {
                        // In package mode, the two local-storage directions need an existing
                        // storage for the agent. Without one, initialisation stops before a new
                        // version object is created, and any previous one is kept.
                        if (TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage || TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client)
                        {
                            if (!UpdateLocalStorage.ContainsStorageForAgent())
                            {
                                throw new InitPluginException(
                                    ResourcesManager.Instance()
                                        .GetMember("obmetro_SQLiteTransport", "ErrorLocalStorageNotExists", true));
                            }
                        }
                    }
                    // A fresh version object replaces the previous one on every SetVersionProtocol
                    // request. From here on, Database, InputPath and OutputPath all follow the new
                    // object.
                    _mtVersion = new Version_3_0(this, isPackageMode);

                    var versionProtocol = state.GetAttribute("SetVersionProtocol").ToString();
                    if (!String.IsNullOrEmpty(versionProtocol))
                    {
                        // CheckMtVersions runs before DBVersion is assigned below. Its flag is
                        // true for the two local-storage modes and for Mt3Client_To_AccountSystem.
                        Database.CheckMtVersions(versionProtocol,
                            TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage || TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client ||
                            TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem);
                    }

                    Version protocolVersion;
                    // If parsing fails, for example on an empty or non-numeric string,
                    // protocolVersion is null and DBVersion becomes null. BOSets then returns only
                    // agentworkflows and MTFiltersGPSCoords returns true.
                    System.Version.TryParse(versionProtocol, out protocolVersion);
                    Database.DBVersion = protocolVersion;

                    // A missing InPath or OutPath attribute becomes an empty string before Init
                    // receives it.
                    var inPath = string.Empty;
                    if (state.GetAttribute("InPath") != null)
                        inPath = state.GetAttribute("InPath").ToString();

                    var outPath = string.Empty;
                    if (state.GetAttribute("OutPath") != null)
                        outPath = state.GetAttribute("OutPath").ToString();

                    // Init runs last, after the mode, the version check and DBVersion are in
                    // place, so it can rely on all of them.
                    _mtVersion.Init(inPath, outPath);
                }
                #endregion

                #region Устанавливает флаг для синхронизации схемы БД MT_XXX
                // Answers with the whole schema and returns at once, so no later branch runs for
                // this state. A failure is logged rather than thrown, and in that case no reply is
                // sent.
                if (state.GetAttribute("RequestAllTables") != null)
                {
                    try
                    {
                        // The log line reports the table count, or 0 when the schema is null. The
                        // reply below is still sent in that case, carrying null.
                        Log(LogLevel.Info,
                            string.Format(
                                ResourcesManager.Instance()
                                    .GetMember("obmetro_SQLiteTransport", "SendDataSetTo", true),
                                state.GetAttribute("SrcName"),
                                _mtVersion.DbSchema != null
                                    ? _mtVersion.DbSchema.Tables.Count.ToString(CultureInfo.InvariantCulture)
                                    : "0"));
                        _hostEnviroment.publisher.ResponseMessage(_mtVersion.DbSchema);
                    }
                    catch (Exception ex)
                    {
                        Log(LogLevel.Error,
                            ResourcesManager.Instance()
                                .GetMember("obmetro_SQLiteTransport", "ErrorGettingAllTablesFromDatabase", true),
                            ex);
                    }
                    return;
                }
                #endregion

                // Запрос новых значений ключа для таблицы at
                if (state.GetAttribute("RequestNewIdsForMT") != null)
                {
                    // Only the four modes that touch local storage or the account system may
                    // generate keys; in other modes no reply is sent.
                    if (TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage || TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client ||
                        TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem || TransferMode == SqliteTransferMode.Mt3FlashDrive_To_AccountSystem)
                    {
                        // Count must be a boxed int; a boxed long or a string throws on this
                        // unboxing cast.
                        var count = (int)state.GetAttribute("Count");
                        // Keys are drawn for the database's distributor id through the local
                        // connection. A null result means nothing is sent back.
                        var newIds = NewIdGenerator.Instance.GetNewId(Database.DistrId, count, Database.DbCommands.ConnectionToLocal);
                        if (newIds != null)
                            _hostEnviroment.publisher.ResponseMessage(newIds);
                    }
                }
                #region Запросить/Добавить значения SQL к источнику

                if (state.GetAttribute("RequestSQLValue") != null)
                {
                    if (TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage || TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client||
                        TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem || TransferMode == SqliteTransferMode.Mt3FlashDrive_To_AccountSystem)
                    {
                        // Without PDARouteCode, the branch looks values up in the table named by
                        // the request. With PDARouteCode, it maps document ids to their route
                        // codes instead.
                        if (state.GetAttribute("PDARouteCode") == null)
                        {
                            var tableName = (string) state.GetAttribute("TableName");
                            var searchCol = (string) state.GetAttribute("SearchCol");
                            var resCol = (string) state.GetAttribute("ResCol");
                            var genNew = false;
                            // GenNew defaults to false when absent. When present, it must be a
                            // boxed bool.
                            if (state.GetAttribute("GenNew") != null)
                                genNew = (bool) state.GetAttribute("GenNew");

                            var searchValue = (state.GetAttribute("SearchValue") as DataTable);
                            // SearchValue must be a DataTable. A missing value, or one of another
                            // type, ends the request with an exception that carries a localised
                            // message.
                            if (searchValue == null)
                                throw new Exception(
                                    ResourcesManager.Instance()
                                        .GetMember("obmetro_SQLiteTransport", "RequestSQLValueSearchValue", true));
                            // A null result means no reply is sent for this request.
                            var result = Database.GetSqlMultiValues(tableName, resCol, searchCol, searchValue, genNew);
                            if (result != null)
                                _hostEnviroment.publisher.ResponseMessage(result);
                        } else
                        {
                            // #(пошаговое воспроизведение)
                            var searchValue = (state.GetAttribute("SearchValue") as DataTable);
                            var searchCol = (string) state.GetAttribute("SearchCol");

                            // вставляем id во временную таблицу для дальнейших запросов
                            ((ObmetroDataBase)Database).InsertIDsIntoTempTable(searchValue, searchCol);
                            // The ids must already be in Temp_obmetroIDs, inserted on the line
                            // before, because this join reads them from there. The reply has one
                            // row per matching journal entry, with its route code.
                            var joinedQuery = "SELECT dj.id, rr.Code FROM DocJournal dj INNER JOIN refRoutes rr ON dj.idRoute = rr.id WHERE dj.id IN (SELECT id FROM Temp_obmetroIDs)";

                            var dt = Database.DbCommands.GetTableForQuery(joinedQuery);
                            _hostEnviroment.publisher.ResponseMessage(dt);
                        }
                    }
                }

                #endregion

                #region Запрос наличия колонки в таблице MT
                if (state.GetAttribute("RequestIfTableHasColumn") != null)
                {
                    if (TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage || TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client ||
                        TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem || TransferMode == SqliteTransferMode.Mt3FlashDrive_To_AccountSystem)
                    {
                        var tableName = (string)state.GetAttribute("TableName");
                        var columnName = (string)state.GetAttribute("ColumnName");
                        var correctSchema = Database.DbSchema;
                        var hasColumn = false;
                        // A missing table gives false instead of throwing. The answer is always
                        // sent back as a boolean.
                        if (correctSchema.Tables.Contains(tableName))
                            hasColumn = correctSchema.Tables[tableName].Columns.Contains(columnName);
                        _hostEnviroment.publisher.ResponseMessage(hasColumn);
                    }
                }
                #endregion

                #region Запрос sysConstants к источнику
                if (state.GetAttribute("RequestConstant") != null)
                {
                    if (TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage || TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client||
                        TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem || TransferMode == SqliteTransferMode.Mt3FlashDrive_To_AccountSystem)
                    {
                        var codeKey = (string) state.GetAttribute("CodeKey");
                        // Type must be a System.Type instance; GetConstant uses it to return the
                        // constant in that type.
                        var type = (Type) state.GetAttribute("Type");
                        _hostEnviroment.publisher.ResponseMessage(Database.GetConstant(codeKey, type));
                    }
                }
                #endregion

                #region Обновить текушую сессию для MT
                if (state.GetAttribute("UpdateCurrentSession") != null)
                {
                    // Three paths lead to a reply. An initialised object in a storage or account
                    // mode updates the session, commits, and replies with the result and a null
                    // session. An initialised object in any other mode replies true with the
                    // client's session. The Mt3Client_To_Chicago mode without initialisation reads
                    // the session from the database file under InputPath.
                    if (_mtVersion.IsInitialized)
                    {
                        if (TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage || TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client ||
                            TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem || TransferMode == SqliteTransferMode.Mt3FlashDrive_To_AccountSystem)
                        {
                            var result = Database.UpdateCurrentSession();
                            // Committing right after the update makes the new session persist,
                            // even if a later request rolls back.
                            Database.DbCommands.CommitTrans();
                            _hostEnviroment.publisher.ResponseMessage(
                                new ListDictionary { { "ResponseUpdateCurrentSession", result }, { "MTSession", null } });
                        }
                        else
                            _hostEnviroment.publisher.ResponseMessage(new ListDictionary
                            {
                                {"ResponseUpdateCurrentSession", true},
                                {"MTSession", Database.GetSessionNumberFromMT()}
                            });
                    }
                    else //для смарта
                        if (TransferMode == SqliteTransferMode.Mt3Client_To_Chicago)
                            _hostEnviroment.publisher.ResponseMessage(new ListDictionary
                            {
                                {"ResponseUpdateCurrentSession", true},
                                {
                                    "MTSession",
                                    Database.GetSessionNumberFromMT(Path.Combine(InputPath,
                                        SQLiteTransportSettings.Instance.DestDBName +
                                        SQLiteTransportSettings.Instance.DestDBExtension))
                                }
                            });

                }
                #endregion

                #region Запрос команды обработки DocOutercode на MT
                if (state.GetAttribute("RequestCommandFromMT") != null)
                {
                    if (TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage || TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client ||
                        TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem || TransferMode == SqliteTransferMode.Mt3FlashDrive_To_AccountSystem)
                    {
                        _hostEnviroment.publisher.ResponseMessage(Database.GetCurrentCommand());
                    }
                }
                #endregion

                #region Отправить номер сессии с бэкофиса в МТ
                if (state.GetAttribute("SendSessionNumberToMT") != null)
                {
                    // The sent data is checked even when the version object is not initialised;
                    // only the session transfer itself requires initialisation.
                    _mtVersion.CheckSendedData();
                    if (_mtVersion.IsInitialized)
                    {
                        // The two local-storage modes send the current session themselves. Other
                        // modes send the row carried in MTSession, which must be a DataRow.
                        if (TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage || TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client)
                        {
                            Database.SendCurrentSessionToMT();
                        }
                        else
                            Database.SendCurrentSessionToMT((DataRow) state.GetAttribute("MTSession"));
                    }
                }
                #endregion

                #region Закрыть соединение и сохранить все внесенные данные
                if (state.GetAttribute("SaveDataAndCloseConnnections") != null)
                {
                    // Both checks keep this request harmless before initialisation. The pending
                    // transaction is committed before the connection closes.
                    if (_mtVersion != null && Database != null)
                    {
                        Database.DbCommands.CommitTrans();
                        Database.DbCommands.CloseConnection();
                    }
                }
                #endregion

                #region Закрыть соединение и откатить все внесенные данные
                if (state.GetAttribute("CloseConnnections") != null)
                {
                    // Same guard as the save request, but the pending transaction is rolled back,
                    // so all unsaved changes are discarded.
                    if (_mtVersion != null && Database != null)
                    {
                        Database.DbCommands.RollbackTrans();
                        Database.DbCommands.CloseConnection();
                    }
                }
                #endregion

                #region Выполняем обновление выгрузок lastId агенту
                if (state.GetAttribute("SaveAgentLastId") != null)
                {
                    if (_mtVersion.IsInitialized)
                    {
                        // From the client to the account system, the last ids are copied from the
                        // destination connection into the local one. For Mt3Client_To_Chicago, the
                        // route's last-id row is sent back instead.
                        if (TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem)
                        {
                            Database.AddAgentLastId(Database.DbCommands.ConnectionToDest, Database.DbCommands.ConnectionToLocal);
                        } else
                        if (TransferMode == SqliteTransferMode.Mt3Client_To_Chicago)
                        {
                            _hostEnviroment.publisher.ResponseMessage(Database.GetRouteLastIdRow(Database.DbCommands.ConnectionToDest)); 
                        } 
                    }
                }
                #endregion

                #region Отправляем lastId агенту
                if (state.GetAttribute("SendAgentLastId") != null)
                {
                    if (_mtVersion.IsInitialized)
                    {
                        // For LocalStorage_To_Mt3Client, the copy runs in the opposite direction,
                        // from local into destination. Other modes save the rows carried by the
                        // attribute itself, but only when it is a non-empty DataTable; otherwise
                        // nothing happens.
                        if (TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client)
                        {
                            Database.AddAgentLastId(Database.DbCommands.ConnectionToLocal, Database.DbCommands.ConnectionToDest);
                        }
                        else {
                            if (state.GetAttribute("SendAgentLastId") is DataTable && ((DataTable)state.GetAttribute("SendAgentLastId")).Rows.Count > 0)
                            Database.SaveAgentLastId(Database.DbCommands.ConnectionToDest, ((DataTable)state.GetAttribute("SendAgentLastId")).Rows);
                        }
                    }
                }
                #endregion

                #region Добавление Route и Distr для MT
                if (state.GetAttribute("InitRouteAndDistr") != null)
                {
                    // Runs only in the two local-storage modes and Mt3Client_To_AccountSystem.
                    if (TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage || TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client ||
                        TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem)
                    {
                        Database.InitRouteAndDistr();
                    }
                }
                #endregion

                #region Запрос размерности поля из таблицы outercodes MT
                // Returns early, like RequestAllTables. A missing refOutercodes table or outercode
                // column throws inside the try block and is logged, so no reply is sent.
                if (state.GetAttribute("RequestOutercodeLength") != null)
                {
                    try
                    {
                        _hostEnviroment.publisher.ResponseMessage(
                            Database.DbSchema.Tables["refOutercodes"].Columns["outercode"].MaxLength,
                            "RequestOutercodeLength");
                    }
                    catch (Exception ex)
                    {
                        Log(LogLevel.Error,
                            ResourcesManager.Instance()
                                .GetMember("obmetro_SQLiteTransport", "ErrorGettingOutercodeLength", true), ex);
                    }
                    return;
                }
                #endregion

                #region Часть логики до переноса в ClientLogic --- ERROR CodeKey
                if (state.GetAttribute("enumCKey") != null)
                {
                    var result = 0;
                    var enumCKey = (string) state.GetAttribute("enumCKey");
                    var query = "SELECT id FROM enums WHERE CodeKey = @codeKey";
                    // The code key is bound as a parameter. When no enums row matches, the reply
                    // stays 0; otherwise the id is converted to int.
                    var queryResult = Database.DbCommands.ExecuteScalarQuery(query, true,
                        new DbParameter[] { new SQLiteParameter("@codeKey", enumCKey) });
                    if (queryResult != null)
                    {
                        result = Convert.ToInt32(queryResult);
                    }
                    _hostEnviroment.publisher.ResponseMessage(result);
                }
                #endregion
                
                #region Запрос наличия свящзанности маршрута из смарта с источником (обработка контекстов)
                if (state.GetAttribute("RequestIfRouteExists") != null)
                {
                    // Only the two local-storage modes answer. The route is looked up twice: once
                    // to log a missing route, and once to build the boolean reply.
                    if (TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage || TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client)
                    {
                        if (Database.GetCurrentRouteByContext() == 0)
                        {
                            Log(LogLevel.Error, ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorRouteNotFoundInLocalStorage", true));
                        }
                        _hostEnviroment.publisher.ResponseMessage(Database.GetCurrentRouteByContext() != 0, "RequestIfRouteExists");
                    }
                }
                #endregion 

                #region Синхронизация SetFullDataRead
                // The attribute must be a boxed bool. The flag is copied to the version object as
                // it is, in any mode.
                if (state.GetAttribute("SetFullDataRead") != null)
                    _mtVersion.IsFullDataRead = (bool)state.GetAttribute("SetFullDataRead");
                #endregion

                #region Выполняем импорт  CompanyId на МТ
                if (state.GetAttribute("SendCompanyId") != null)
                {
                    try
                    {
                        // Failures are logged as warnings with only the exception message, so this
                        // request never interrupts the remaining branches.
                        if (_mtVersion.IsInitialized)
                        {
                        Database.SendMTCompanyIdentifier();
                    }
                    }
                    catch (Exception ex)
                    {
                        Log(LogLevel.Warn, ex.Message);
                    }
                }
                #endregion

                #region Выполняем импорт  SendMtMarkingPhotosOnPda на МТ
                if (state.GetAttribute("SendMtMarkingPhotosOnPda") != null)
                {
                    try
                    {
                        // As with CompanyId, nothing is sent before initialisation, and errors
                        // become warnings.
                        if (_mtVersion.IsInitialized)
                        {
                            Database.SendMtMarkingPhotosOnPda();
                        }
                    }
                    catch (Exception ex )
                    {
                        Log(LogLevel.Warn, ex.Message);
                    }
                }
                #endregion

                #region Очистка таблиц enumConstants
                if (state.GetAttribute("ClearEnumsAndConstsTable") != null)
                {
                        // The clearing does not run now. It is attached to the version object's
                        // init-complete event and runs when that event fires. Each such request
                        // adds one more handler to the current object.
                        _mtVersion.OnSendInitComplete += () =>
                        {
                        Database.ClearEnumsAndConstsTable();
                    };
                }
                #endregion

                #region Создание стабов в таблице exchange для mt2
                if (state.GetAttribute("MakeStubsForMT2") != null)
                {
                    // Unlike most branches, this has no mode or initialisation check, so it needs
                    // an existing version object.
                    Database.CreateExchangeStatusStub();
                }
                #endregion

                // Поиск контекстов
                if (state.GetAttribute("RequestSearchRouteContext") != null)
                {
                    // The attribute carries the storage folder. A package-mode version object is
                    // created only when none exists, so that Database is available for the search.
                    var mtStoragePath = state.GetAttribute("RequestSearchRouteContext").ToString();
                    if (_mtVersion == null)
                    {
                        _mtVersion = new Version_3_0(this, true);
                    }
                    _hostEnviroment.publisher.ResponseMessage(Database.SeachRouteContextInDB(Path.Combine(mtStoragePath, SQLiteTransportSettings.Instance.DestDBName + SQLiteTransportSettings.Instance.DestDBExtension)));
                }

                // Поиск корректной папки со съемным диском
                if (state.GetAttribute("RequestScanForMTClientDb") != null)
                {
                    // The first removable drive whose root holds the configured folder and
                    // database file wins. The reply is that drive root plus the folder, without
                    // the file name, or an empty string when no drive matches.
                    var removableDriveInfos = new List<DriveInfo>(DriveInfo.GetDrives()).FindAll(d => d.DriveType == DriveType.Removable);
                    var result = string.Empty;
                    if (removableDriveInfos.Count > 0)
                    {
                        var dbPath = Path.Combine(SQLiteTransportSettings.Instance.MTClientDBPath, SQLiteTransportSettings.Instance.DestDBName + SQLiteTransportSettings.Instance.DestDBExtension);
                        foreach (var directory in removableDriveInfos.Where(dr => File.Exists(Path.Combine(dr.Name, dbPath).ToString(CultureInfo.InvariantCulture))))
                        {
                            result = Path.Combine(directory.Name, SQLiteTransportSettings.Instance.MTClientDBPath);
                            break;
                        }
                    }
                    _hostEnviroment.publisher.ResponseMessage(result);
                }

                // Проверка лицензии на МТ
                if (state.GetAttribute("RequestCheckMtLicense") != null)
                {
                    // As with the context search, a package-mode version object is created only
                    // when none exists. The license is read from the database file inside the
                    // given folder.
                    var mtStoragePath = state.GetAttribute("RequestCheckMtLicense").ToString();
                    if (_mtVersion == null)
                    {
                        _mtVersion = new Version_3_0(this, true);
                    }
                    _hostEnviroment.publisher.ResponseMessage(Database.CheckMtLicense(Path.Combine(mtStoragePath, SQLiteTransportSettings.Instance.DestDBName + SQLiteTransportSettings.Instance.DestDBExtension)));
                }

                // Обновить состояние локального хранилища если обновления не выгружаются сразу через сокеты
                if (state.GetAttribute("UpdateMTLocalStorage") != null)
                {
                    // Runs a fresh UpdateLocalStorage instance, with no mode or initialisation
                    // check.
                    new UpdateLocalStorage().Execute();
                }

                if (state.GetAttribute("UpdateMtExtensions") != null)
                {
                    // Replies with whatever the extensions updater returns.
                    _hostEnviroment.publisher.ResponseMessage(MtExtensionsUpdater.Update());
                }

                if (state.GetAttribute("CheckMtCompanyId") != null)
                {
                    // Replies true exactly when the local settings hold a non-empty CompanyID.
                    _hostEnviroment.publisher.ResponseMessage(!String.IsNullOrEmpty(SQLiteTransportSettings.Instance.CompanyID));
                }

                if (state.GetAttribute("DropEmptyTablesFromDestDb") != null)
                {
                    // The pending transaction is committed first, and the work done by the drop is
                    // committed after it, so the drop is not mixed with earlier uncommitted
                    // changes.
                    Database.DbCommands.CommitTrans();
                    Database.DropEmptyTablesInDest();
                    Database.DbCommands.CommitTrans();
                }

                // откат любых данных в случае неудачи
                if (state.GetAttribute("RemoveBrokenData") != null)
                {
                    // On failure, rolls back, closes the connection and clears the output folder,
                    // in that order. The folder is cleared only after the database work has been
                    // discarded.
                    if (_mtVersion != null && Database != null)
                {
                        Database.DbCommands.RollbackTrans();
                        Database.DbCommands.CloseConnection();
                        _mtVersion.TryClearOutputFolder();
                }
                }

                // OBMETRO: проверка целостности документа.
                if (state.GetAttribute("RequestCheckRowHasDoubleInOutercodesForDocs") != null)
                {
                    // Both attributes are required; a missing one throws on ToString before any
                    // query runs.
                    var docOutercode = state.GetAttribute("docOutercode").ToString();
                    var docName = state.GetAttribute("docName").ToString();

                    _hostEnviroment.publisher.ResponseMessage(Database.CheckRowHasDoubleInOutercodesForDocs(docOutercode, docName));
                }


                // Проверка на количество одинаковых инночкодов на мт 
                if (state.GetAttribute("RequestCheckInnercodeInDb") != null)
                {
                    // innercode and tableName are required in the same way; the reply is whatever
                    // the count check returns.
                    var innercode = state.GetAttribute("innercode").ToString();
                    var tableName = state.GetAttribute("tableName").ToString();

                    _hostEnviroment.publisher.ResponseMessage(Database.CheckInnercodeInDb(innercode, tableName));
                }

                if (state.GetAttribute("RequestMTBOSets") != null)
                {
                    // Sends the list that the BOSets property builds for the current mode and
                    // protocol version.
                    _hostEnviroment.publisher.ResponseMessage(BOSets);
                }

                if (state.GetAttribute("RequestMTFiltersGPSCoords") != null)
                {
                    // Sends the value computed from the stored protocol version.
                    _hostEnviroment.publisher.ResponseMessage(MTFiltersGPSCoords);
                }

                if (state.GetAttribute("RequestCheckDataForContext") != null)
                {
                    // IdRoute is passed as the raw attribute object. The check runs against the
                    // database file under InputPath, and a false answer is logged as an error
                    // before it is sent.
                    var hasData = Database.CheckDataForContext(state.GetAttribute("IdRoute"), Path.Combine(InputPath,
                                        SQLiteTransportSettings.Instance.DestDBName +
                                        SQLiteTransportSettings.Instance.DestDBExtension));
                    if (!hasData)
                    {
                        Log(LogLevel.Error, ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorRouteNotRelatedWithData", true));
                    }
                    _hostEnviroment.publisher.ResponseMessage(hasData);
                }

                // Смена DataMode
                if (state.GetAttribute("ChangeDataMode") != null)
                {
                    // Goes through the property setter, so OnTransferModeChanged subscribers are
                    // notified of the new mode.
                    TransferMode = (SqliteTransferMode)state.GetAttribute("ChangeDataMode");
                }

                // Обновление сессии RouteSession, MTSession, IsRouteActive
                if (state.GetAttribute("UpdateSession") != null)
                {
                    // Needs an existing version object, because Database is dereferenced without a
                    // check.
                    Database.UpdateCurrentVerstamp();
                }

                if (state.GetAttribute("RemoveOldDataFromLS") != null)
                {
                    // Works only when the agent has a local storage. Old data is removed, the
                    // transaction committed and the connection closed before the in-memory file
                    // state is cleared.
                    if (UpdateLocalStorage.ContainsStorageForAgent())
                    {
                        UpdateLocalStorage.RemoveOldDataFromLS(Database.DbCommands.ConnectionToLocal);
                        Database.DbCommands.CommitTrans();
                        Database.DbCommands.CloseConnection();
                        UpdateLocalStorage.ClearFileMemory();
                    }
                }

                if (state.GetAttribute("RequestIdExistsInTable") != null)
                {
                    // The attribute must be a KeyValuePair<long, string>: the id in Key and the
                    // table name in Value.
                    var rec    = (KeyValuePair<long, string>)state.GetAttribute("RequestIdExistsInTable");
                    var id     = rec.Key;
                    var table  = ((KeyValuePair<long, string>)state.GetAttribute("RequestIdExistsInTable")).Value;
                    // Every double quote inside the table name is doubled, so the whole name stays
                    // one quoted SQLite identifier, and a null name becomes an empty one. The id
                    // is bound as a parameter, and the reply is true when any row is found.
                    var result = Database.DbCommands.ExecuteScalarQuery(
                        string.Format("SELECT id FROM \"{0}\" WHERE id = @id", (table ?? string.Empty).Replace("\"", "\"\"")), true,
                        new DbParameter[] { new SQLiteParameter("@id", id) });

                    _hostEnviroment.publisher.ResponseMessage(result != null);
                }
                
            }
        }
        #endregion

        #region Interface Implementation

        /// <summary>
        /// Возвращает тип класса конфигурационного окна плагина
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public object Configure(object owner)
        {
            // Returns the form's type rather than an instance, so the caller creates the window;
            // the owner argument is not used.
            return typeof(ConfigForm);
        }

        /// <summary>
        /// Инициализация плагина
        /// </summary>
        /// <param name="host"></param>
        public void Init(IHostEnviroment host)
        {
            // Attaching registers this object with the host's publisher, so Update starts being
            // called; the host is stored right after.
            host.publisher.Attach(this);
            _hostEnviroment = host;
        }

        /// <summary>
        /// Возвращает название плагина
        /// </summary>
        public string Name
        {
            // Identical to the static AssemblyName, which lets requests address this plugin by its
            // assembly name.
            get { return AssemblyName; }
        }

        /// <summary>
        /// Возвращает тип плагина
        /// </summary>
        public string Type
        {
            // Returns the full name of the runtime type, namespace included.
            get { return GetType().ToString(); }
        }

        /// <summary>
        /// Метод вызовется при выгрузке библиотеки
        /// </summary>
        public void UnLoad()
        {
            // On unload, any pending transaction is rolled back, never committed, before the
            // connection is closed; without a version object or database it does nothing.
            if (_mtVersion != null && _mtVersion.Database != null)
            {
                _mtVersion.Database.DbCommands.RollbackTrans();
                _mtVersion.Database.DbCommands.CloseConnection();
            }
        }

        /// <summary>
        /// Возвращает версию плагина
        /// </summary>
        public object Version
        {
            // Reads the assembly version on every call; nothing is cached.
            get { return Assembly.GetAssembly(GetType()).GetName().Version; }
        }

        /// <summary>
        /// Метод записи сообщений в лог
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        public virtual void Log(LogLevel level, String message)
        {
            // Passes a null exception, so the entry is published without an Exception attribute.
            Log(level, message, null);
        }

        /// <summary>
        /// Метод записи сообщений в лог
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public virtual void Log(LogLevel level, String message, Exception ex)
        {
            // A log entry is itself a published state addressed to Log, carrying the source name,
            // level and message, plus the exception when one is given.
            var logState = new SubjectState();
            logState.SetAttribute("SrcName", Name);
            logState.SetAttribute("DstName", "Log");
            logState.SetAttribute("Level", level);
            logState.SetAttribute("Message", message);
            if (ex != null)
            {
                logState.SetAttribute("Exception", ex);
            }
            // Only the publisher is checked for null, so Init must already have stored the host
            // before anything is logged.
            if (_hostEnviroment.publisher != null)
            {
                _hostEnviroment.publisher.SetState(logState);
            }
        }

        /// <summary>
        /// Метод записи в лог с идентификатором плагина
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="errorCode"></param>
        public virtual void Log(LogLevel level, String message, ObmetroErrorCode errorCode)
        {
            // Delegates with a null exception, so only the error code is added to the plain entry.
            Log(level, message, null, errorCode);
        }

        /// <summary>
        /// Метод записи в лог с идентификатором плагина
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        /// <param name="errorCode"></param>
        public virtual void Log(LogLevel level, String message, Exception ex, ObmetroErrorCode errorCode)
        {
            // Builds the same state as the three-argument overload, plus an ObmetroErrorCode
            // attribute.
            var logState = new SubjectState();
            logState.SetAttribute("SrcName", Name);
            logState.SetAttribute("DstName", "Log");
            logState.SetAttribute("Level", level);
            logState.SetAttribute("Message", message);
            logState.SetAttribute("ObmetroErrorCode", errorCode);
            if (ex != null)
            {
                logState.SetAttribute("Exception", ex);
            }
            // When the host has no publisher, the entry is dropped silently instead of throwing.
            if (_hostEnviroment.publisher != null)
            {
                _hostEnviroment.publisher.SetState(logState);
            }
        }
        #endregion
    }
}
