/*
 * Tests the UID02212B page and model against the schema.sql seed data, each test on its own new
 * database. Most tests open the page for a live block and net, click buttons by replaying the
 * previous HTML, and then check the fields, errors, grid rows or the database. The others call the
 * model, the criteria classes or Process directly, to check verification codes, data permission,
 * search keys, condition grouping and event dispatch. Users differ by live block: MANAGER and
 * CLERK see different rows and have different rights, and NOBODY may not view the screen.
 */
using System.Collections.Generic;
using System.Linq;
using Dot.StreamObject;
using Ixlelin.Entity;
using Ixlelin.Framework;
using Ixlelin.Framework.Business;
using Ixlelin.UserPanel;
using Xunit;

public class PageTests : Page
{
    /// <summary>
    /// These are the input names of the P code and its first name.
    /// </summary>
    private const string P = "Txt_PNPCDTM_PN_P_CODE";
    private const string NAME = "Txt_PNPCDTM_PN_P_NAME01";

    [Fact]
    public void OpenShowsTheNetsFirstRecordWithToolbarLookupAndGrid()
    {
        string _Html = Open("LB-MANAGER", "N01");
        Assert.Equal("P001", Value(_Html, P));
        Assert.Equal("North net", Value(_Html, "Txt_VARIABLE_PN_NET_NAME01"));
        Assert.Contains("<th>P code *</th>", _Html);
        Assert.Contains(">Next</button>", _Html);
        Assert.Contains("name=\"Txt_Quick_Search\"", _Html);
        // The manager sees three rows for net N01.
        Assert.Equal(3, Rows(_Html));
        Assert.Empty(Errors(_Html));
    }

    [Fact]
    public void NavigateMovesThroughTheRecords()
    {
        // Each Click posts the fields of the HTML before it, so the current record travels from
        // request to request through the page itself.
        string _Html = Click(Open("LB-MANAGER", "N01"), "Next");
        Assert.Equal("P002", Value(_Html, P));
        _Html = Click(_Html, "Last");
        Assert.Equal("P003", Value(_Html, P));
        _Html = Click(_Html, "Prev");
        Assert.Equal("P002", Value(_Html, P));
        _Html = Click(_Html, "First");
        Assert.Equal("P001", Value(_Html, P));
        Assert.Equal("VIEW", Value(_Html, "ZZVIEW_STATUS_CODE"));
    }

    [Fact]
    public void PickShowsTheGridsRow()
    {
        // Index 2 clicks the third row's Pick button, which is the row for P003.
        string _Html = Click(Open("LB-MANAGER", "N01"), "Pick", 2);
        Assert.Equal("P003", Value(_Html, P));
        Assert.Equal("Meter room", Value(_Html, NAME));
        Assert.Matches("<tr class=\"pointer\">.*<td>P003</td>", _Html);
    }

    [Fact]
    public void LookupFindsByAnyColumnAndByOneColumn()
    {
        string _Html = Open("LB-MANAGER", "N01");
        // With no column chosen, "valve" is matched against any column and finds P002. Restricting
        // the lookup to PNPCDTM.PN_P_RMKS finds P003 by "Basement".
        Assert.Equal("P002", Value(Click(_Html, "Lookup", 0, "Txt_Quick_Search", "valve"), P));
        _Html = Click(_Html, "Lookup", 0, "Txt_Quick_Field", "PNPCDTM.PN_P_RMKS", "Txt_Quick_Search", "Basement");
        Assert.Equal("P003", Value(_Html, P));
        // The grid still shows only one row after First, so the lookup filter stays in force on
        // later requests.
        Assert.Equal(1, Rows(Click(_Html, "First")));
    }

    [Fact]
    public void NewFillsTheDefaultsAndTheNetsName()
    {
        // The net name is posted empty, so the expected "North net" must be refilled by the page
        // rather than carried over.
        string _Html = Click(Click(Open("LB-MANAGER", "N01"), "Next"), "New", 0, "Txt_VARIABLE_PN_NET_NAME01", "");
        Assert.Equal("ADDNEW", Value(_Html, "ZZVIEW_STATUS_CODE"));
        Assert.Equal("", Value(_Html, P));
        Assert.Equal("PUMP", Value(_Html, "Txt_PNPCDTM_PN_P_CLASS"));
        Assert.Equal("North net", Value(_Html, "Txt_VARIABLE_PN_NET_NAME01"));
        Assert.Contains(">Save new</button>", _Html);
        // Without the ZZDEFAULT table, New reports exactly one error.
        Sql("DROP TABLE ZZDEFAULT");
        Assert.Single(Errors(Click(Open("LB-MANAGER", "N01"), "New")));
    }

    [Fact]
    public void SaveNewAddsTheRecordWithItsAuditAndSecurityFields()
    {
        string _Html = Click(Click(Open("LB-MANAGER", "N01"), "New"), "Save new", 0, P, "P009", NAME, "Pipe yard");
        Assert.Empty(Errors(_Html));
        Assert.Equal("P009", Value(_Html, P));
        Assert.Equal("MANAGER", Span(_Html, "Txt_PNPCDTM_UZADD_USER"));
        Assert.NotEqual("", Span(_Html, "Txt_PNPCDTM_UZADD_DATE"));
        // The saved row is expected to carry security code HQ for a record added by MANAGER.
        Assert.Equal("HQ", Scalar("SELECT ZSECURITY_CODE1 FROM PNPCDTM WHERE PN_P_CODE = 'P009' AND PN_P_NAME01 = 'Pipe yard'"));
    }

    [Fact]
    public void EditThenSaveChangesTheRecord()
    {
        string _Html = Click(Open("LB-MANAGER", "N01"), "Edit");
        Assert.Equal("UPDATE", Value(_Html, "ZZVIEW_STATUS_CODE"));
        _Html = Click(_Html, "Save", 0, NAME, "Pump station");
        Assert.Equal("Pump station", Value(_Html, NAME));
        Assert.Equal("MANAGER", Span(_Html, "Txt_PNPCDTM_UZCHG_USER"));
        Assert.Equal("Pump station", Scalar("SELECT PN_P_NAME01 FROM PNPCDTM WHERE PN_NET_CODE = 'N01' AND PN_P_CODE = 'P001'"));
    }

    [Fact]
    public void DeleteRemovesTheRecordAndShowsTheNext()
    {
        // After P002 is deleted, the page moves on to P003.
        string _Html = Click(Click(Open("LB-MANAGER", "N01"), "Next"), "Delete");
        Assert.Equal("P003", Value(_Html, P));
        Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM PNPCDTM WHERE PN_NET_CODE = 'N01' AND PN_P_CODE = 'P002'"));
    }

    [Fact]
    public void AnotherEventRunsTheUserDefinedActionOnTheSameRecord()
    {
        // No button triggers a user-defined event, so Post sends ZZMY.GO directly. The record and
        // the VIEW status stay unchanged.
        string _Html = Post(Click(Open("LB-MANAGER", "N01"), "Next"), "ZZMY.GO", "VIEW", "");
        Assert.Empty(Errors(_Html));
        Assert.Equal("P002", Value(_Html, P));
        Assert.Equal("VIEW", Value(_Html, "ZZVIEW_STATUS_CODE"));
    }

    [Fact]
    public void SearchFillsTheWxfWithEachRowsKey()
    {
        XEventArgs _Args = new XEventArgs();
        _Args.Top = 10;
        // Each T/V pair names a column and the value to match. Only one row in net N02 satisfies
        // both pairs.
        _Args.Data["T1"] = "PNPCDTM.PN_P_CLASS";
        _Args.Data["V1"] = "pump";
        _Args.Data["T2"] = "PNPCDTM.PN_NET_CODE";
        _Args.Data["V2"] = "N02";
        Wxf _Wxf = Model("MANAGER").Search(_Args, new UID02212BE()).Wxf;
        Assert.Equal(1, _Wxf.Rows.Count);
        Assert.Equal("South pump", _Wxf.Rows[0]["PN_P_NAME01"]);
        // The key holds each primary-key "column=value" pair Base64-encoded, with the pairs joined
        // by "|".
        Assert.Equal(ZZGeneral.Base64Encoder("PN_NET_CODE=N02") + "|" + ZZGeneral.Base64Encoder("PN_P_CODE=P001"), _Wxf.Rows[0]["PK_DATA"]);
        // The cross join adds one row for every pair of an existing PNPCDTM row and a net, so
        // there are more than 20 rows. Even so, CLERK's search with Top 20 is expected to return
        // 15.
        Sql("INSERT INTO PNPCDTM (PN_NET_CODE, PN_P_CODE) SELECT 'N0' || p.rowid, n.rowid FROM PNPCDTM p, PNNCDTM n");
        _Args = new XEventArgs();
        _Args.Top = 20;
        Assert.Equal(15, Model("CLERK").Search(_Args, new UID02212BE()).Wxf.Rows.Count);
    }

    [Fact]
    public void DocumentRightsRefuseWhatTheUserMayNotDo()
    {
        string _Html = Open("LB-CLERK", "N01");
        Assert.Equal("P001", Value(_Html, P));
        Assert.DoesNotContain("Security code 1", _Html);
        Assert.Contains("Security code 1", Open("LB-MANAGER", "N01"));
        // CLERK may view the record but is refused add, change and delete, each with its own
        // message.
        Assert.Equal(new[] { "PN_P maintenance You may not add records" }, Errors(Click(Click(_Html, "New"), "Save new", 0, P, "P009", NAME, "x")));
        Assert.Equal(new[] { "PN_P maintenance You may not change records" }, Errors(Click(Click(_Html, "Edit"), "Save")));
        Assert.Equal(new[] { "PN_P maintenance You may not delete records" }, Errors(Click(_Html, "Delete")));
        // NOBODY is refused the screen itself, so no record and no grid rows are shown.
        _Html = Open("LB-NOBODY", "N01");
        Assert.Equal(new[] { "PN_P maintenance You may not view this screen" }, Errors(_Html));
        Assert.Equal("", Value(_Html, P));
        Assert.Equal(0, Rows(_Html));
    }

    [Fact]
    public void DataPermissionLimitsTheRowsToTheUsersSecurityCodes()
    {
        // P004 is visible only to CLERK, so Last stops at P003 for MANAGER and at P004 for CLERK.
        Assert.Equal("P003", Value(Click(Open("LB-MANAGER", "N01"), "Last"), P));
        Assert.Equal("P004", Value(Click(Open("LB-CLERK", "N01"), "Last"), P));
        Assert.Equal(new[] { false, true }, new[] { "LB-MANAGER", "LB-CLERK" }.Select(b => Open(b, "N01").Contains("<td>P004</td>")));
        UID02212BE _Entity = new UID02212BE { PN_NET_CODE = "N01", PN_P_CODE = "P004", PN_P_NAME01 = "x", PN_P_CLASS = "TANK" };
        UID02212BM _Model = Model("MANAGER");
        // To MANAGER, the hidden P004 reads as not found on update.
        Assert.Equal(new[] { "PN_P_CODE DataNotFd" }, Codes(_Model.Update(_Entity)));
        Assert.Equal("Unproven", _Model.Retrieves(new XEventArgs(), _Model.Verify(_Entity)).DATA_STATUS_CODE);
        // Delete reports not found twice for the same field.
        Assert.Equal(new[] { "PN_P_CODE DataNotFd", "PN_P_CODE DataNotFd" }, Codes(_Model.Delete(_Model.Verify(_Entity))));
    }

    [Fact]
    public void CustomFieldShowsAsOneMoreField()
    {
        // This row adds a text field COLOR of length 10, editable in ADDNEW and UPDATE. It is
        // expected to render as a labelled row after the P code row, with maxlength 10.
        Sql("INSERT INTO ZZCDF VALUES ('UID02212B', 'COLOR', 'C', 10, 0, 'ADDNEW,UPDATE', 'Y', '', 'Colour', 104500)");
        string _Html = Click(Open("LB-MANAGER", "N01"), "Edit");
        Assert.Matches("P code \\*</th>.*\n<tr><th>Colour</th><td><input type=\"text\" name=\"Txt_CDF_COLOR\" value=\"\" maxlength=\"10\" data-status", _Html);
        // A field of type 'L' renders as a checkbox. Its ZZDEPEND entry makes changing it call
        // RefreshData.
        Sql("INSERT INTO ZZCDF VALUES ('UID02212B', 'OK', 'L', 1, 0, 'UPDATE', 'Y', '', 'Ok', 1); INSERT INTO ZZDEPEND VALUES ('UID02212B', '', 'Txt_CDF_OK')");
        Assert.Matches("type=\"checkbox\" name=\"Txt_CDF_OK\"[^>]* onchange=\"RefreshData", Click(Open("LB-MANAGER", "N01"), "Edit"));
    }

    [Fact]
    public void GridPagesPastFifteenRows()
    {
        // The CTE counts i from 10 to 29 and adds 20 rows P010–P029. CLERK then sees 24 rows, 15
        // on page one and 9 on page two.
        Sql("WITH RECURSIVE n(i) AS (SELECT 10 UNION ALL SELECT i + 1 FROM n WHERE i < 29) INSERT INTO PNPCDTM (PN_NET_CODE, PN_P_CODE, PN_P_NAME01, PN_P_CLASS) SELECT 'N01', 'P0' || i, 'Gen', 'GEN' FROM n");
        string _Html = Open("LB-CLERK", "N01");
        Assert.Equal(15, Rows(_Html));
        // Empty event fields with Wxf_PAGE set to 2 change only the grid page.
        _Html = Post(_Html, "", "", "", "Wxf_PAGE", "2");
        Assert.Equal(9, Rows(_Html));
        // After Next the grid stays on page 2, so the page number carries across requests.
        _Html = Click(_Html, "Next");
        Assert.Contains("Page 2 <button type=\"submit\" name=\"Wxf_PAGE\" value=\"1\">Previous page</button></div>", _Html);
        Assert.Equal(9, Rows(_Html));
    }

    [Fact]
    public void VerifyNamesTheMissingTheUnknownAndTheExisting()
    {
        // A missing P code and a missing name are each reported as DataMiss.
        Assert.Equal(new[] { "PN_P_CODE DataMiss", "PN_P_NAME01 DataMiss" }, Codes(Model("MANAGER").AddNew(new UID02212BE { PN_NET_CODE = "N01", PN_P_CLASS = "PUMP" })));
        Assert.Equal(new[] { "PN_NET_CODE DataNotFd" }, Codes(Model("MANAGER").AddNew(new UID02212BE { PN_NET_CODE = "NXX", PN_P_CODE = "P009", PN_P_NAME01 = "x", PN_P_CLASS = "PUMP" })));
        // " P001 " is reported as existing, so the code is trimmed before the duplicate check.
        Assert.Equal(new[] { "PN_P_CODE DataExist" }, Codes(Model("MANAGER").AddNew(new UID02212BE { PN_NET_CODE = "N01", PN_P_CODE = " P001 ", PN_P_NAME01 = "x", PN_P_CLASS = "PUMP" })));
        // Retrieving a row that is not in the table clears Verified, even though it started as
        // true.
        PNPCDTMEntity _Row = new PNPCDTMEntity { PN_NET_CODE = "N01", PN_P_CODE = "P009", Verified = true };
        new StreamContext(ZZGeneral.DbName()).RetrieveEntity(_Row);
        Assert.False(_Row.Verified);
    }

    [Fact]
    public void RetrievesPastTheEndsSayEOFAndBOFAndAnEmptyNetBlank()
    {
        string _Html = Open("LB-MANAGER", "N01");
        // Each message pairs the field caption, P code, with its text and code.
        Assert.Equal(new[] { "P code This is the first record: DataBOF" }, Errors(Click(_Html, "Prev")));
        // Moving past the last record reports EOF and keeps P003 on the page.
        _Html = Click(Click(_Html, "Last"), "Next");
        Assert.Equal(new[] { "P code This is the last record: DataEOF" }, Errors(_Html));
        Assert.Equal("P003", Value(_Html, P));
        // Net N09 has no records, so First reports DataBlank.
        Assert.Equal(new[] { "P code There are no records: DataBlank" }, Errors(Click(Open("LB-MANAGER", "N09"), "First")));
    }

    [Fact]
    public void ConditionOrsItsGroupsAndAndsThemWithItsTerms()
    {
        CriteriaRetrieve _Criteria = new CriteriaRetrieve(typeof(PNPCDTMEntity));
        // The three sub-conditions are ORed together. The Equals and LessThan terms are ANDed with
        // that group.
        Condition _Condition = _Criteria.NewCondition();
        _Condition.NewCondition().Expression("PN_P_NAME01", "pump");
        _Condition.NewCondition().Expression("PNPCDTM.PN_P_CLASS", "VALVE");
        _Condition.NewCondition().Expression("", "nothing");
        _Condition.Equals("PN_NET_CODE", "N01");
        _Condition.LessThan("PN_P_CODE", "P004");
        // With false, the expected result comes back in descending code order: P002, then P001.
        _Criteria.OrderBy("PN_P_CODE", false);
        List<PNPCDTMEntity> _Rows = new StreamContext(ZZGeneral.DbName()).RetrieveEntitys<PNPCDTMEntity>(_Criteria);
        Assert.Equal(new[] { "P002", "P001" }, _Rows.Select(r => r.PN_P_CODE));
    }

    /// <summary>
    /// Recorder logs which handler runs. OnInit and Render do nothing, so Process can run without a
    /// request.
    /// </summary>
    private class Recorder : BaseAction
    {
        public List<string> Calls = new List<string>();

        public override void OnInit(System.Web.HttpContext objHttpContext) { }

        public override void Render(System.Web.UI.HtmlTextWriter objTextWriter) { }

        public override void OnRetrieve(string cDefined_Code) { Calls.Add("Retrieve " + cDefined_Code); }

        public override void OnDefault() { Calls.Add("Default"); }

        public override void OnAddNew() { Calls.Add("AddNew"); }

        public override void OnUpdate() { Calls.Add("Update"); }

        public override void OnDelete() { Calls.Add("Delete"); }

        public override void OnUserDef(string cAction_Code, string cDefined_Code) { Calls.Add("UserDef " + cAction_Code + " " + cDefined_Code); }
    }

    [Fact]
    public void ProcessDispatchesOnTheEventArgs()
    {
        Recorder _Action = new Recorder();
        foreach (string _Args in new[] { "", "RETRIEVE.NEXT", "DEFAULT", "ADDNEW", "UPDATE", "DELETE", "ZZMY.GO" })
        {
            _Action.ZZEventArgs = _Args;
            _Action.Process();
        }
        // An empty event gives a retrieve with an empty code. RETRIEVE.NEXT passes NEXT. An
        // unknown event name is split at the dot into the action code ZZMY and the defined code
        // GO.
        Assert.Equal(new[] { "Retrieve ", "Retrieve NEXT", "Default", "AddNew", "Update", "Delete", "UserDef ZZMY GO" }, _Action.Calls);
    }
}
