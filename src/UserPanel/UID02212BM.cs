/*
 * Business logic for one maintenance screen over PNPCDTM records, each keyed by PN_NET_CODE plus
 * PN_P_CODE, with a lookup into PNNCDTM for the network code and its name. Initialize must run
 * first: it copies the host's ZZLiveBlock, Trans and ZZLOGON_ID into the helper objects that every
 * other method uses. AddNew and Update run Verify before they write, and stop on any exception it
 * records. Search, Retrieves, AddNew, Update and Delete first check a document permission for
 * "UID02212B" and return with an exception if it fails. The query fields are shared and
 * overwritten by each method, so they only ever hold the most recent query.
 */
using Dot.StreamObject;
using Ixlelin.Entity;
using Ixlelin.Framework;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Util;
using System;
using System.Collections.Generic;
using System.Data;

namespace Ixlelin.UserPanel
{
    public class UID02212BM : BLogic
    {
        private const string ZFILE_NAME = "UID02212BM";
        private const string IXLELIN_EDITION = "MIN";

        /// <summary>
        /// Scratch query state shared by Verify, Default, Retrieves, AddNew, Update and Delete;
        /// each method rebuilds these before use rather than relying on earlier contents.
        /// </summary>
        private CriteriaRetrieve objRetrieveEntity;
        private List<EntityObject> objEntityContainer;
        private Condition objCondition;

        /// <summary>
        /// These helpers get no context here; Initialize supplies their ZZLiveBlock, Trans and
        /// logon ID, so calls made before it would use unset context.
        /// </summary>
        private ZZDefault objDefault = new ZZDefault();
        private ZZDataPermission _DataPermission = new ZZDataPermission();
        private ZZDocsPermission _DocsPermission = new ZZDocsPermission();
        private ZZSetting _Setting = new ZZSetting();
        private XConvert _Convert = new XConvert();

        /// <summary>
        /// Sets the screen code on the defaults helper so that later getDefault lookups are made
        /// for this screen.
        /// </summary>
        public UID02212BM()
        {
            objDefault.UID_CODE = "UID02212B";
        }

        /// <summary>
        /// Passes the transaction, live block and logon ID down to the helpers, then evaluates data
        /// access rights for PNPCDTM once up front. Other methods later switch
        /// _DataPermission.TABLE_NAME between PNPCDTM and PNNCDTM, so each one sets the table name
        /// again right before it builds a condition.
        /// </summary>
        public void Initialize()
        {
            objDefault.ZZLiveBlock = ZZLiveBlock;
            objDefault.Trans = Trans;
            objDefault.ZZLOGON_ID = ZZLOGON_ID;
            _Convert.ZZLiveBlock = ZZLiveBlock;
            _Convert.Trans = Trans;
            _DataPermission.ZZLiveBlock = ZZLiveBlock;
            _DataPermission.Trans = Trans;
            _DataPermission.TABLE_NAME = "PNPCDTM";
            _DataPermission.ZZLOGON_ID = ZZLOGON_ID;
            _DataPermission.DataAccessRight();
            _DocsPermission.ZZLiveBlock = ZZLiveBlock;
            _DocsPermission.Trans = Trans;
            _Setting.ZZLOGON_ID = ZZLOGON_ID;
            _Setting.Trans = Trans;
        }

        /// <summary>
        /// Checks one entity in place and returns the same object. Errors are added to
        /// _Entity.Exceptions and existing entries are never cleared, so callers test
        /// Exceptions.Count afterwards.
        /// </summary>
        public UID02212BE Verify(UID02212BE _Entity)
        {
            // Trim is called directly on both codes, so they must not be null here or a
            // NullReferenceException is thrown; trimming first means "  " counts as missing in the
            // checks that follow.
            _Entity.PN_NET_CODE = _Entity.PN_NET_CODE.Trim();
            _Entity.PN_P_CODE = _Entity.PN_P_CODE.Trim();
            if (Util.IsNullOrEmpty(_Entity.PN_P_CODE))
            {
                _Entity.Exceptions.Add(new LogisticException("PN_P_CODE", "DataMiss", ""));
            }
            if (Util.IsNullOrEmpty(_Entity.PN_P_NAME01))
            {
                _Entity.Exceptions.Add(new LogisticException("PN_P_NAME01", "DataMiss", ""));
            }
            if (Util.IsNullOrEmpty(_Entity.PN_P_CLASS))
            {
                _Entity.Exceptions.Add(new LogisticException("PN_P_CLASS", "DataMiss", ""));
            }

            // The network code is optional. When it is given, it must match a PNNCDTM row that the
            // current user is allowed to see.
            if (!Util.IsNullOrEmpty(_Entity.PN_NET_CODE))
            {
                objRetrieveEntity = new CriteriaRetrieve(typeof(PNNCDTMEntity));
                objRetrieveEntity.Top = 1;
                objCondition = objRetrieveEntity.NewCondition();
                objCondition.Equals("PN_NET_CODE", _Entity.PN_NET_CODE);
                // Sets the permission table to PNNCDTM and leaves it that way, which is why
                // callers reset it to PNPCDTM before their own permission checks.
                _DataPermission.TABLE_NAME = "PNNCDTM";
                _DataPermission.AccessCondition(objCondition);
                objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                // Both "no row" and "row not Verified" give the same DataNotFd error, with the
                // entered code as its detail.
                if (objEntityContainer.Count == 0)
                {
                    _Entity.Exceptions.Add(new LogisticException("PN_NET_CODE", "DataNotFd", _Entity.PN_NET_CODE));
                }
                else
                {
                    PNNCDTMEntity _PNNCDTMEntity = (PNNCDTMEntity)objEntityContainer[0];
                    // On a match, the stored code replaces the entered one, so the entity carries
                    // the code in the form the table holds it.
                    if (_PNNCDTMEntity.Verified)
                    {
                        _Entity.PN_NET_CODE = _PNNCDTMEntity.PN_NET_CODE;
                    }
                    else
                    {
                        _Entity.Exceptions.Add(new LogisticException("PN_NET_CODE", "DataNotFd", _Entity.PN_NET_CODE));
                    }
                }
            }
            return _Entity;
        }

        /// <summary>
        /// Batch form that runs the single Verify on each item in order. The new list holds the
        /// same entity objects as the input, each changed in place.
        /// </summary>
        public List<UID02212BE> Verify(List<UID02212BE> _Entitys)
        {
            List<UID02212BE> _Container = new List<UID02212BE>();
            foreach (UID02212BE _Entity in _Entitys)
            {
                _Container.Add(Verify(_Entity));
            }
            return _Container;
        }

        /// <summary>
        /// Runs each screen field through objDefault.getDefault, passing the current value along
        /// with the field name. PN_NET_CODE is not defaulted here; it only drives the lookup of
        /// PN_NET_NAME01 further down.
        /// </summary>
        public UID02212BE Default(UID02212BE _Entity)
        {
            _Entity.PN_NET_NAME01 = objDefault.getDefault("PN_NET_NAME01", _Entity.PN_NET_NAME01);
            _Entity.PN_P_CODE = objDefault.getDefault("PN_P_CODE", _Entity.PN_P_CODE);
            _Entity.PN_P_NAME01 = objDefault.getDefault("PN_P_NAME01", _Entity.PN_P_NAME01);
            _Entity.PN_P_CLASS = objDefault.getDefault("PN_P_CLASS", _Entity.PN_P_CLASS);
            _Entity.PN_P_RMKS = objDefault.getDefault("PN_P_RMKS", _Entity.PN_P_RMKS);

            // PN_NET_CODE(iuEntity:PNNCDTM): PN_NET_NAME01(iValue:PN_NET_NAME01)
            ZZTrace.Debug("UID02212BM", "_Entity.PN_NET_CODE=" + _Entity.PN_NET_CODE);

            // Fills PN_NET_NAME01 from PNNCDTM when a visible, Verified row matches. Unlike
            // Verify, a missing match adds no error and leaves the name as it was.
            if (!Util.IsNullOrEmpty(_Entity.PN_NET_CODE))
            {
                objRetrieveEntity = new CriteriaRetrieve(typeof(PNNCDTMEntity));
                objRetrieveEntity.Top = 1;
                objCondition = objRetrieveEntity.NewCondition();
                objCondition.Equals("PN_NET_CODE", _Entity.PN_NET_CODE);
                _DataPermission.TABLE_NAME = "PNNCDTM";
                _DataPermission.AccessCondition(objCondition);
                objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                ZZTrace.Debug("UID02212BM", "PNNCDTM" + objEntityContainer.Count);
                if (objEntityContainer.Count > 0)
                {
                    PNNCDTMEntity _PNNCDTMEntity = (PNNCDTMEntity)objEntityContainer[0];
                    if (_PNNCDTMEntity.Verified)
                    {
                        _Entity.PN_NET_CODE = _PNNCDTMEntity.PN_NET_CODE;
                        _Entity.PN_NET_NAME01 = _PNNCDTMEntity.PN_NET_NAME01;
                    }
                }

            }

            return _Entity;
        }

        /// <summary>
        /// Batch form of Default: it returns a new list holding the same entity objects, each
        /// filled in place.
        /// </summary>
        public List<UID02212BE> Default(List<UID02212BE> _Entitys)
        {
            List<UID02212BE> _Container = new List<UID02212BE>();
            foreach (UID02212BE _Entity in _Entitys)
            {
                _Container.Add(Default(_Entity));
            }
            return _Container;
        }


        /// <summary>
        /// Runs the predefined query QID02212B with up to three extra filters taken from the event
        /// data. The rows go into a Wxf table that is stored on _Entity.Wxf. Each row also gets an
        /// encoded primary-key string built from the columns flagged as key columns.
        /// </summary>
        public UID02212BE Search(XEventArgs objEventArgs, UID02212BE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02212B", ZZLOGON_ID, "ACCESS"))
            {
                // 錯誤訊息： 無檢視權限！
                _Entity.Exceptions.Add(new LogisticException("UID02212B", "NotAccessRight", ""));
                return _Entity;
            }
            ZZSQLStatement objSQLStatement = new ZZSQLStatement();
            objSQLStatement.Trans = Trans;
            objSQLStatement.UID_CODE = "UID02212B";
            objSQLStatement.ZZLiveBlock = ZZLiveBlock;
            // Asks for one row more than the caller's Top, for example Top 50 gives a limit of 51,
            // and the same limit is used when the rows are read.
            objSQLStatement.Restrict = objEventArgs.Top + 1;
            objSQLStatement.Process("QID02212B");
            ZZQLite oZZQLite = objSQLStatement.oZZQLite;

            // Each filter pairs event data key Tn with key Vn, for n from 1 to 3, and passes them
            // to AddXWhereClause; the clauses are added in this order before Make builds the final
            // SQL.
            oZZQLite.AddXWhereClause("", objEventArgs.Data["T1"], objEventArgs.Data["V1"]);
            oZZQLite.AddXWhereClause("", objEventArgs.Data["T2"], objEventArgs.Data["V2"]);
            oZZQLite.AddXWhereClause("", objEventArgs.Data["T3"], objEventArgs.Data["V3"]);
            oZZQLite.Make();

            QueryRows _QueryRows = new QueryRows(Trans);
            _QueryRows.CommandText = oZZQLite.SQLStatement;
            _QueryRows.Top = objSQLStatement.Restrict;
            _QueryRows.Open();
            Wxf _Wxf = new Wxf();
            _Wxf.XDeclareStart();
            // Declares one Wxf column for each attribute mapping, in mapping order; the row loop
            // below relies on that same order.
            foreach (AttributeMapping _AttributeMapping in oZZQLite.AttributeMappings)
            {
                _Wxf.XDeclare(_AttributeMapping);
            }
            _Wxf.XDeclareFinal();

            ZZCOLUMN oZZCOLUMN = new ZZCOLUMN();
            oZZCOLUMN.Trans = Trans;
            // The for header does its work after each row body runs: it stores the key string in
            // PK_DATA, commits the row with Update, and moves to the next result. The loop stops
            // when EOF is reached.
            for (string _PK = ""; !_QueryRows.EOF; _Wxf.PK_DATA = _PK, _Wxf.Update(), _QueryRows.MoveNext())
            {
                _PK = "";
                _Wxf.AddNew();
                int _Index = 0;
                foreach (AttributeMapping _AttributeMapping in oZZQLite.AttributeMappings)
                {
                    // Reads result columns by position, so the select list of the query must line
                    // up one-to-one with oZZQLite.AttributeMappings.
                    object _Value = _QueryRows[_Index];
                    _Wxf[_AttributeMapping.Name] = _Value;
                    // Looks up the column's metadata to find out whether it is part of the primary
                    // key; only those columns add to _PK.
                    oZZCOLUMN.getDefault(_AttributeMapping.TableName, _AttributeMapping.ColumnName);
                    if (oZZCOLUMN.PK_COLUMN_BIT)
                    {
                        if (_PK != "")
                        {
                            _PK += "|";
                        }
                        // Each key part is Base64 of "Column=Value", and parts are joined with
                        // "|". With key columns PN_NET_CODE=A and PN_P_CODE=B, for example, the
                        // result is Base64("PN_NET_CODE=A") + "|" + Base64("PN_P_CODE=B").
                        _PK += ZZGeneral.Base64Encoder(_AttributeMapping.ColumnName + "=" + _Value);
                    }
                    _Index++;
                }
            }
            _QueryRows.Close();
            _Entity.Wxf = _Wxf;
            return _Entity;
        }

     
        /// <summary>
        /// Fetches one PNPCDTM record for record navigation, chosen by UDEF_CODE, and copies it
        /// onto _Entity. Ordering is always by PN_P_CODE, with its direction taken from the
        /// ZZOrderByAsc setting. Only the first returned row is used.
        /// </summary>
        public UID02212BE Retrieves(XEventArgs objEventArgs, UID02212BE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02212B", ZZLOGON_ID, "ACCESS"))
            {
                // 錯誤訊息： 無檢視權限！
                _Entity.Exceptions.Add(new LogisticException("UID02212B", "NotAccessRight", ""));
                return _Entity;
            }
            CriteriaRetrieve _CriteriaRetrieve = new CriteriaRetrieve(typeof(PNPCDTMEntity));
            // Top comes from the caller, but only _Entitys[0] is read below, so ordering alone
            // decides which record is shown.
            _CriteriaRetrieve.Top = objEventArgs.Top;
            objCondition = _CriteriaRetrieve.NewCondition();

            // All directions below are relative to this flag. If it is false, "FIRST" sorts
            // descending and "NEXT" moves toward smaller codes.
            bool OrderByAsc = _Setting.getBoolean("ZZOrderByAsc", "YES");
            switch (objEventArgs.UDEF_CODE)
            {
                case "FIRST":
                    _CriteriaRetrieve.OrderBy("PN_P_CODE", OrderByAsc);
                    break;
                case "LAST":
                    _CriteriaRetrieve.OrderBy("PN_P_CODE", !OrderByAsc);
                    break;
                // Takes the nearest code past the current one. With codes A, B, C, ascending order
                // and current code B, the filter is > B sorted ascending, so C comes back first.
                case "NEXT":
                    // When P_DATA is set, it is the reference code instead of PN_P_CODE; when it
                    // is empty, the code on the screen is used.
                    if (_Entity.P_DATA == "")
                    {
                        if (OrderByAsc)
                        {
                            objCondition.GreaterThan("PN_P_CODE", _Entity.PN_P_CODE);
                        }
                        else
                        {
                            objCondition.LessThan("PN_P_CODE", _Entity.PN_P_CODE);
                        }
                    }
                    else
                    {
                        if (OrderByAsc)
                        {
                            objCondition.GreaterThan("PN_P_CODE", _Entity.P_DATA);
                        }
                        else
                        {
                            objCondition.LessThan("PN_P_CODE", _Entity.P_DATA);
                        }
                    }
                    // 新增遞增資料用的RetrieveEntitys抓資料時要加排序欄位與順序。
                    _CriteriaRetrieve.OrderBy("PN_P_CODE", OrderByAsc);
                    break;
                // Filters on the opposite side and reverses the sort, so the first row is the
                // nearest earlier code. With A, B, C ascending and current code B, the filter is <
                // B sorted descending, which returns A.
                case "PREV":
                    if (OrderByAsc)
                    {
                        objCondition.LessThan("PN_P_CODE", _Entity.PN_P_CODE);
                    }
                    else
                    {
                        objCondition.GreaterThan("PN_P_CODE", _Entity.PN_P_CODE);
                    }
                    _CriteriaRetrieve.OrderBy("PN_P_CODE", !OrderByAsc);
                    break;
                case "CANCEL":
                    _CriteriaRetrieve.OrderBy("PN_P_CODE", OrderByAsc);
                    break;
                // LOOKUP功能。
                case "LOOKUP":
                    // LOOKUP_COLUMN_NAME is a semicolon-separated list. After the ";" is appended,
                    // "A;B" becomes "A;B;" and splits into three entries, the last of them empty,
                    // and each entry is passed to Expression with the same LOOKUP_DATA.
                    string LOOKUP_COLUMN_NAME = objEventArgs.Data["LOOKUP_COLUMN_NAME"];
                    string LOOKUP_DATA = objEventArgs.Data["LOOKUP_DATA"];
                    LOOKUP_COLUMN_NAME += ";";
                    string[] LOOKUP_COLUMN_NAME_ARRAY = LOOKUP_COLUMN_NAME.Split(';');

                    ZZTrace.Debug("UID02212BM", "...LOOKUP_COLUMN_NAME...[" + objEventArgs.Data["LOOKUP_COLUMN_NAME"]);
                    ZZTrace.Debug("UID02212BM", "...LOOKUP_DATA...[" + objEventArgs.Data["LOOKUP_DATA"]);

                    for (int i = 0; i < LOOKUP_COLUMN_NAME_ARRAY.Length; i++)
                    {
                        string CONDITION = LOOKUP_COLUMN_NAME_ARRAY[i];
                        // With more than one event data entry, each expression goes into its own
                        // sub-condition made by NewCondition; otherwise the expressions are added
                        // straight to the root condition.
                        if (objEventArgs.Data.Count > 1)
                        {
                            Condition objOrCondition = objCondition.NewCondition();
                            objOrCondition.Expression(CONDITION, LOOKUP_DATA);
                        }
                        else
                        {
                            objCondition.Expression(CONDITION, LOOKUP_DATA);
                        }
                    }
                    _CriteriaRetrieve.OrderBy("PN_P_CODE", OrderByAsc);
                    break;
                // Reloads the current record by code alone; an empty PN_P_CODE adds no filter,
                // which leaves just ordering and permissions.
                case "ACTIVETAB":
                    if (_Entity.PN_P_CODE != "")
                    {
                        objCondition.Equals("PN_P_CODE", _Entity.PN_P_CODE);
                    }
                    _CriteriaRetrieve.OrderBy("PN_P_CODE", OrderByAsc);
                    break;
                // Any other UDEF_CODE filters on whichever key fields are not empty, which makes
                // it an exact lookup when both are set.
                default:
                    if (_Entity.PN_NET_CODE != "")
                    {
                        objCondition.Equals("PN_NET_CODE", _Entity.PN_NET_CODE);
                    }
                    if (_Entity.PN_P_CODE != "")
                    {
                        objCondition.Equals("PN_P_CODE", _Entity.PN_P_CODE);
                    }
                    _CriteriaRetrieve.OrderBy("PN_P_CODE", OrderByAsc);
                    break;
            }
            // 處理檢視權限。
            _DataPermission.TABLE_NAME = "PNPCDTM";
            // Adds the user's view restrictions for PNPCDTM to the same condition, so records the
            // user may not see are never returned in any mode.
            _DataPermission.AccessCondition(objCondition);
            // The network filter is applied after the mode switch, so every mode, LOOKUP and
            // ACTIVETAB included, stays within the current PN_NET_CODE when one is set.
            if (!Util.IsNullOrEmpty(_Entity.PN_NET_CODE))
            {
                objCondition.Equals("PN_NET_CODE", _Entity.PN_NET_CODE);
            }
            List<PNPCDTMEntity> _Entitys = Trans.RetrieveEntitys<PNPCDTMEntity>(_CriteriaRetrieve);
            ZZTrace.Debug("UID02212BM", "...123456...[" + _Entitys.Count);
            // An empty result is reported differently for each mode: NEXT gives DataEOF, PREV
            // gives DataBOF, FIRST or LAST give DataBlank, LOOKUP and ACTIVETAB return the entity
            // untouched, and CANCEL only resets DATA_STATUS_CODE.
            if (_Entitys.Count == 0 && objEventArgs.UDEF_CODE == "NEXT")
            {
                // 最後的資料往下取資料！
                _Entity.Exceptions.Add(new LogisticException("PN_P_CODE", "DataEOF", "DataEOF"));
                return _Entity;
            }
            if (_Entitys.Count == 0 && objEventArgs.UDEF_CODE == "PREV")
            {
                // 第一筆資料往前取資料！
                _Entity.Exceptions.Add(new LogisticException("PN_P_CODE", "DataBOF", "DataBOF"));
                return _Entity;
            }
            if (_Entitys.Count == 0 && (objEventArgs.UDEF_CODE == "FIRST" || objEventArgs.UDEF_CODE == "LAST"))
            {
                // 取不到任何資料！
                _Entity.Exceptions.Add(new LogisticException("PN_P_CODE", "DataBlank", "DataBlank"));
                return _Entity;
            }

            // 暫因為LOOKUP抓不到資料時會出現錯誤訊息「取不到任何資料」會再詢問使用者，所以先做例外處理。
            if (_Entitys.Count == 0 && objEventArgs.UDEF_CODE == "LOOKUP")
            {
                // 當LOOKUP時，抓不到任何資料，則不需要做下面判斷式( _Entitys.Count == 0)。
                return _Entity;
            }
            else
                if (_Entitys.Count == 0 && objEventArgs.UDEF_CODE == "ACTIVETAB")
                {
                    // 當ACTIVETAB時，抓不到任何資料，則不需要做下面判斷式( _Entitys.Count == 0)。
                    return _Entity;
                }
                else
                    if (_Entitys.Count == 0)
                    {
                        // Even when nothing is found, CANCEL sets the status back to Verified;
                        // every other unmatched mode leaves the entity exactly as it came in.
                        if (objEventArgs.UDEF_CODE == "CANCEL")
                        {
                            // 放棄新增時, 清除狀態 回復檢視狀態.
                            _Entity.DATA_STATUS_CODE = "Verified";
                        }
                        return _Entity;
                    }
            // From here a record was found. Its fields overwrite the entity, and the audit dates
            // are turned into display strings by _Convert.
            PNPCDTMEntity _PNPCDTMEntity = _Entitys[0];
            ZZTrace.IXLELIN_DEBUG_LOG = true;
            _Entity.PN_NET_CODE = _PNPCDTMEntity.PN_NET_CODE;
            _Entity.PN_P_CODE = _PNPCDTMEntity.PN_P_CODE;
            _Entity.PN_P_NAME01 = _PNPCDTMEntity.PN_P_NAME01;
            _Entity.PN_P_CLASS = _PNPCDTMEntity.PN_P_CLASS;
            _Entity.PN_P_RMKS = _PNPCDTMEntity.PN_P_RMKS;

            // 增加日期格式設定功能。
            _Entity.UZADD_DATE = _Convert.ToDateTimeString(_PNPCDTMEntity.ZADD_DATE);
            _Entity.UZADD_USER = _PNPCDTMEntity.ZADD_USER;
            _Entity.UZCHG_DATE = _Convert.ToDateTimeString(_PNPCDTMEntity.ZCHG_DATE);
            _Entity.UZCHG_USER = _PNPCDTMEntity.ZCHG_USER;
            _Entity.USECURITY_CODE1 = _PNPCDTMEntity.ZSECURITY_CODE1;
            _Entity.USECURITY_CODE2 = _PNPCDTMEntity.ZSECURITY_CODE2;
            _Entity.USECURITY_CODE3 = _PNPCDTMEntity.ZSECURITY_CODE3;
            _Entity.USECURITY_CODE4 = _PNPCDTMEntity.ZSECURITY_CODE4;
            _Entity.USECURITY_CODE5 = _PNPCDTMEntity.ZSECURITY_CODE5;
            _Entity.USECURITY_CODE6 = _PNPCDTMEntity.ZSECURITY_CODE6;

            // PN_NET_CODE(iuEntity:PNNCDTM): PN_NET_NAME01(iValue:PN_NET_NAME01)
            ZZTrace.Debug("UID02212BM", "_Entity.PN_NET_CODE=" + _Entity.PN_NET_CODE);

            // Refreshes PN_NET_NAME01 for the loaded record in the same way as Default: a visible,
            // Verified PNNCDTM match is needed, and no error is added if there is none.
            if (!Util.IsNullOrEmpty(_Entity.PN_NET_CODE))
            {
                objRetrieveEntity = new CriteriaRetrieve(typeof(PNNCDTMEntity));
                objRetrieveEntity.Top = 1;
                objCondition = objRetrieveEntity.NewCondition();
                objCondition.Equals("PN_NET_CODE", _Entity.PN_NET_CODE);
                _DataPermission.TABLE_NAME = "PNNCDTM";
                _DataPermission.AccessCondition(objCondition);
                objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                ZZTrace.Debug("UID02212BM", "PNNCDTM" + objEntityContainer.Count);
                if (objEntityContainer.Count > 0)
                {
                    PNNCDTMEntity _PNNCDTMEntity = (PNNCDTMEntity)objEntityContainer[0];
                    if (_PNNCDTMEntity.Verified)
                    {
                        _Entity.PN_NET_CODE = _PNNCDTMEntity.PN_NET_CODE;
                        _Entity.PN_NET_NAME01 = _PNNCDTMEntity.PN_NET_NAME01;
                    }
                }
            }
            // Only the path that found a record reaches here, marking the entity as showing a
            // stored record.
            _Entity.DATA_STATUS_CODE = "Verified";
            return _Entity;
        }

        /// <summary>
        /// Inserts one new PNPCDTM record. The order is: check the ADDNEW permission, validate,
        /// reject a duplicate key, stamp audit and security data, save, then refresh the network
        /// name.
        /// </summary>
        public UID02212BE AddNew(UID02212BE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02212B", ZZLOGON_ID, "ADDNEW"))
            {
                // 錯誤訊息： 無新增權限！
                _Entity.Exceptions.Add(new LogisticException("UID02212B", "NotAddnewRight", ""));
                return _Entity;
            }
            // ATVT_CODE is set before Verify runs, so it is already set on an entity returned
            // early with errors.
            _Entity.ATVT_CODE = "ADDNEW";
            _Entity = Verify(_Entity);
            if (_Entity.Exceptions.Count > 0)
            {
                return _Entity;
            }
            // Sets only the two key fields and loads by key. A Verified result means a record with
            // this PN_NET_CODE and PN_P_CODE already exists, and the insert stops with DataExist.
            PNPCDTMEntity _PNPCDTMEntity = new PNPCDTMEntity();
            ZZHDKeyLib _ZZHDKeyLib = new ZZHDKeyLib();
            _ZZHDKeyLib.Trans = Trans;
            _PNPCDTMEntity.PN_NET_CODE = _Entity.PN_NET_CODE;
            _PNPCDTMEntity.PN_P_CODE = _Entity.PN_P_CODE;
            Trans.RetrieveEntity(_PNPCDTMEntity);
            if (_PNPCDTMEntity.Verified)
            {
                _Entity.Exceptions.Add(new LogisticException("PN_P_CODE", "DataExist", _Entity.PN_P_CODE));
                return _Entity;
            }
            // The creating user and time are taken on the server here, not from the entity.
            _PNPCDTMEntity.ZADD_DATE = DateTime.Now;
            _PNPCDTMEntity.ZADD_USER = ZZLOGON_ID;
            _DataPermission.TABLE_NAME = "PNPCDTM";
            // TABLE_NAME is set back to PNPCDTM and the rights are evaluated again, because Verify
            // left the permission helper pointing at PNNCDTM.
            _DataPermission.DataAccessRight();
            // The new record's six security codes and its security right come from the current
            // user's access rights, and are then echoed back on the entity.
            _PNPCDTMEntity.ZSECURITY_CODE1 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE1");
            _PNPCDTMEntity.ZSECURITY_CODE2 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE2");
            _PNPCDTMEntity.ZSECURITY_CODE3 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE3");
            _PNPCDTMEntity.ZSECURITY_CODE4 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE4");
            _PNPCDTMEntity.ZSECURITY_CODE5 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE5");
            _PNPCDTMEntity.ZSECURITY_CODE6 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE6");
            _PNPCDTMEntity.ZSECURITY_RIGHT = _DataPermission.ACCESS_AUTH.getInteger("SECURITY_RIGHT");
            _PNPCDTMEntity.PN_NET_CODE = _Entity.PN_NET_CODE;
            _PNPCDTMEntity.PN_P_CODE = _Entity.PN_P_CODE;
            _PNPCDTMEntity.PN_P_NAME01 = _Entity.PN_P_NAME01;
            _PNPCDTMEntity.PN_P_CLASS = _Entity.PN_P_CLASS;
            _PNPCDTMEntity.PN_P_RMKS = _Entity.PN_P_RMKS;

            // 增加日期格式設定功能。
            _Entity.UZADD_DATE = _Convert.ToDateTimeString(_PNPCDTMEntity.ZADD_DATE);
            _Entity.UZADD_USER = _PNPCDTMEntity.ZADD_USER;
            _Entity.UZCHG_DATE = _Convert.ToDateTimeString(_PNPCDTMEntity.ZCHG_DATE);
            _Entity.UZCHG_USER = _PNPCDTMEntity.ZCHG_USER;
            _Entity.USECURITY_CODE1 = _PNPCDTMEntity.ZSECURITY_CODE1;
            _Entity.USECURITY_CODE2 = _PNPCDTMEntity.ZSECURITY_CODE2;
            _Entity.USECURITY_CODE3 = _PNPCDTMEntity.ZSECURITY_CODE3;
            _Entity.USECURITY_CODE4 = _PNPCDTMEntity.ZSECURITY_CODE4;
            _Entity.USECURITY_CODE5 = _PNPCDTMEntity.ZSECURITY_CODE5;
            _Entity.USECURITY_CODE6 = _PNPCDTMEntity.ZSECURITY_CODE6;

            // The record is saved before the network-name lookup, so a failed name lookup cannot
            // block the insert.
            Trans.SaveChanges(_PNPCDTMEntity);

            // PN_NET_CODE(iuEntity:PNNCDTM): PN_NET_NAME01(iValue:PN_NET_NAME01)
            ZZTrace.Debug("UID02212BM", "_Entity.PN_NET_CODE=" + _Entity.PN_NET_CODE);

            if (!Util.IsNullOrEmpty(_Entity.PN_NET_CODE))
            {
                objRetrieveEntity = new CriteriaRetrieve(typeof(PNNCDTMEntity));
                objRetrieveEntity.Top = 1;
                objCondition = objRetrieveEntity.NewCondition();
                objCondition.Equals("PN_NET_CODE", _Entity.PN_NET_CODE);
                _DataPermission.TABLE_NAME = "PNNCDTM";
                _DataPermission.AccessCondition(objCondition);
                objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                ZZTrace.Debug("UID02212BM", "PNNCDTM" + objEntityContainer.Count);
                if (objEntityContainer.Count > 0)
                {
                    PNNCDTMEntity _PNNCDTMEntity = (PNNCDTMEntity)objEntityContainer[0];
                    if (_PNNCDTMEntity.Verified)
                    {
                        _Entity.PN_NET_CODE = _PNNCDTMEntity.PN_NET_CODE;
                        _Entity.PN_NET_NAME01 = _PNNCDTMEntity.PN_NET_NAME01;
                    }
                }

            }
            // Marks the entity as showing a stored record once the insert is done.
            _Entity.DATA_STATUS_CODE = "Verified";
            return _Entity;
        }

        /// <summary>
        /// Changes the non-key fields of an existing PNPCDTM record found by its two key fields.
        /// Errors are collected and returned on the entity; nothing is written while any exception
        /// is present.
        /// </summary>
        public UID02212BE Update(UID02212BE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02212B", ZZLOGON_ID, "UPDATE"))
            {
                // 錯誤訊息： 無修改權限！
                _Entity.Exceptions.Add(new LogisticException("UID02212B", "NotUpdateRight", ""));
                return _Entity;
            }
            _Entity.ATVT_CODE = "UPDATE";
            // Both empty-key checks run before Verify, so the errors build up together instead of
            // stopping at the first one.
            if (_Entity.PN_NET_CODE == "")
            {
                _Entity.Exceptions.Add(new LogisticException("PN_NET_CODE", "DataMiss", ""));
            }
            if (_Entity.PN_P_CODE == "")
            {
                _Entity.Exceptions.Add(new LogisticException("PN_P_CODE", "DataMiss", ""));
            }
            _Entity = Verify(_Entity);
            if (_Entity.Exceptions.Count > 0)
            {
                return _Entity;
            }
            // UpdateCondition narrows the lookup to rows the user may change. A record the user
            // may not change therefore comes back null and is reported as DataNotFd, the same as a
            // missing record.
            objRetrieveEntity = new CriteriaRetrieve(typeof(PNPCDTMEntity));
            objCondition = objRetrieveEntity.NewCondition();
            objCondition.Equals("PN_NET_CODE", _Entity.PN_NET_CODE);
            objCondition.Equals("PN_P_CODE", _Entity.PN_P_CODE);
            // 新增檢查修改與刪除權限。
            _DataPermission.TABLE_NAME = "PNPCDTM";
            _DataPermission.UpdateCondition(objCondition);
            EntityObject _EntityObject = Trans.RetrieveEntity(objRetrieveEntity);
            if (_EntityObject != null)
            {
                PNPCDTMEntity _PNPCDTMEntity = (PNPCDTMEntity)_EntityObject;
                if (_PNPCDTMEntity.Verified)
                {
                    // Only the change stamp and the screen fields are written; the ADD audit
                    // fields and the security codes keep their stored values.
                    _PNPCDTMEntity.ZCHG_DATE = DateTime.Now;
                    _PNPCDTMEntity.ZCHG_USER = ZZLOGON_ID;
                    _PNPCDTMEntity.PN_NET_CODE = _Entity.PN_NET_CODE;
                    _PNPCDTMEntity.PN_P_CODE = _Entity.PN_P_CODE;
                    _PNPCDTMEntity.PN_P_NAME01 = _Entity.PN_P_NAME01;
                    _PNPCDTMEntity.PN_P_CLASS = _Entity.PN_P_CLASS;
                    _PNPCDTMEntity.PN_P_RMKS = _Entity.PN_P_RMKS;
                    Trans.SaveChanges(_PNPCDTMEntity);

                    // PN_NET_CODE(iuEntity:PNNCDTM): PN_NET_NAME01(iValue:PN_NET_NAME01)
                    ZZTrace.Debug("UID02212BM", "_Entity.PN_NET_CODE=" + _Entity.PN_NET_CODE);

                    if (!Util.IsNullOrEmpty(_Entity.PN_NET_CODE))
                    {
                        objRetrieveEntity = new CriteriaRetrieve(typeof(PNNCDTMEntity));
                        objRetrieveEntity.Top = 1;
                        objCondition = objRetrieveEntity.NewCondition();
                        objCondition.Equals("PN_NET_CODE", _Entity.PN_NET_CODE);
                        _DataPermission.TABLE_NAME = "PNNCDTM";
                        _DataPermission.AccessCondition(objCondition);
                        objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                        ZZTrace.Debug("UID02212BM", "PNNCDTM" + objEntityContainer.Count);
                        if (objEntityContainer.Count > 0)
                        {
                            PNNCDTMEntity _PNNCDTMEntity = (PNNCDTMEntity)objEntityContainer[0];
                            if (_PNNCDTMEntity.Verified)
                            {
                                _Entity.PN_NET_CODE = _PNNCDTMEntity.PN_NET_CODE;
                                _Entity.PN_NET_NAME01 = _PNNCDTMEntity.PN_NET_NAME01;
                            }
                        }
                    }

                    // 增加日期格式設定功能。
                    _Entity.UZADD_DATE = _Convert.ToDateTimeString(_PNPCDTMEntity.ZADD_DATE);
                    // The echoed audit and security values come from the stored record, so the
                    // screen shows what the database holds after the save.
                    _Entity.UZADD_USER = _PNPCDTMEntity.ZADD_USER;
                    _Entity.UZCHG_DATE = _Convert.ToDateTimeString(_PNPCDTMEntity.ZCHG_DATE);
                    _Entity.UZCHG_USER = _PNPCDTMEntity.ZCHG_USER;
                    _Entity.USECURITY_CODE1 = _PNPCDTMEntity.ZSECURITY_CODE1;
                    _Entity.USECURITY_CODE2 = _PNPCDTMEntity.ZSECURITY_CODE2;
                    _Entity.USECURITY_CODE3 = _PNPCDTMEntity.ZSECURITY_CODE3;
                    _Entity.USECURITY_CODE4 = _PNPCDTMEntity.ZSECURITY_CODE4;
                    _Entity.USECURITY_CODE5 = _PNPCDTMEntity.ZSECURITY_CODE5;
                    _Entity.USECURITY_CODE6 = _PNPCDTMEntity.ZSECURITY_CODE6;
                    _Entity.DATA_STATUS_CODE = "Verified";
                }
                else
                {
                    // A record that is found but not Verified is treated as missing.
                    _Entity.Exceptions.Add(new LogisticException("PN_P_CODE", "DataNotFd", ""));
                }
            }
            else
            {
                _Entity.Exceptions.Add(new LogisticException("PN_P_CODE", "DataNotFd", ""));
            }
            return _Entity;
        }

        /// <summary>
        /// Deletes the PNPCDTM record with the given keys. Unlike Update, a missing key returns at
        /// once, so at most one DataMiss error is added.
        /// </summary>
        public UID02212BE Delete(UID02212BE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02212B", ZZLOGON_ID, "DELETE"))
            {
                // 錯誤訊息： 無刪除權限！
                _Entity.Exceptions.Add(new LogisticException("UID02212B", "NotDeleteRight", ""));
                return _Entity;
            }
            _Entity.ATVT_CODE = "DELETE";
            if (_Entity.PN_NET_CODE == "")
            {
                _Entity.Exceptions.Add(new LogisticException("PN_NET_CODE", "DataMiss", ""));
                return _Entity;
            }
            if (_Entity.PN_P_CODE == "")
            {
                _Entity.Exceptions.Add(new LogisticException("PN_P_CODE", "DataMiss", ""));
                return _Entity;
            }
            objRetrieveEntity = new CriteriaRetrieve(typeof(PNPCDTMEntity));
            objCondition = objRetrieveEntity.NewCondition();
            objCondition.Equals("PN_NET_CODE", _Entity.PN_NET_CODE);
            objCondition.Equals("PN_P_CODE", _Entity.PN_P_CODE);
            // 新增檢查修改與刪除權限。
            _DataPermission.TABLE_NAME = "PNPCDTM";
            // DeleteCondition limits the match to rows the user may delete; a record outside those
            // rights is reported as DataNotFd.
            _DataPermission.DeleteCondition(objCondition);
            EntityObject _EntityObject = Trans.RetrieveEntity(objRetrieveEntity);
            if (_EntityObject != null)
            {
                // Only a Verified record is deleted; otherwise DataNotFd is added and nothing is
                // removed.
                if (_EntityObject.Verified)
                {
                    Trans.DeleteEntity(_EntityObject);
                }
                else
                {
                    _Entity.Exceptions.Add(new LogisticException("PN_P_CODE", "DataNotFd", ""));
                    return _Entity;
                }
            }
            else
            {
                _Entity.Exceptions.Add(new LogisticException("PN_P_CODE", "DataNotFd", ""));
            }
            return _Entity;
        }

        /// <summary>
        /// Accepts any user-defined event and returns the entity unchanged, with no permission
        /// check and no data access.
        /// </summary>
        public UID02212BE UserDefine(XEventArgs objEventArgs, UID02212BE _Entity)
        {
            return _Entity;
        }
    }
}
