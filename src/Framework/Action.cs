/*
 * Runs one screen per request. XHandler turns the requested page's file name into a BaseAction
 * subclass in Ixlelin.UserPanel, creates it, and calls OnInit, Process and Render in that order,
 * writing HTML to the response. BaseAction.Process turns the posted ZZEventArgs string into a call
 * of one of its overridable handlers. XStatus copies the fixed set of status fields that each page
 * posts back.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Business;

namespace Ixlelin.Framework
{
    /// <summary>A screen's action: the page handler calls OnInit, Process and Render; Process dispatches on ZZEventArgs.</summary>
    public abstract class BaseAction
    {
        public StreamContext Trans { get; set; }

        public string DbName { get; set; }

        /// <summary>
        /// Process reads null here as "".
        /// </summary>
        public string ZZEventArgs { get; set; }

        public string ZZVIEW_STATUS_CODE { get; set; }

        public abstract void OnInit(HttpContext objHttpContext);

        public abstract void Render(HtmlTextWriter objTextWriter);

        public virtual void OnRetrieve(string cDefined_Code)
        {
        }

        public virtual void OnDefault()
        {
        }

        public virtual void OnAddNew()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnDelete()
        {
        }

        public virtual void OnUserDef(string cAction_Code, string cDefined_Code)
        {
        }

        /// <summary>
        /// Matching is exact and case-sensitive, and the "RETRIEVE." prefix is tested first:
        /// "RETRIEVE.PICKUP" calls OnRetrieve("PICKUP"), "SAVE.A.B" calls OnUserDef("SAVE", "A.B")
        /// because only the first dot splits, "SAVE" calls OnUserDef("SAVE", ""), and "RETRIEVE"
        /// with no dot also goes to OnUserDef.
        /// </summary>
        public virtual void Process()
        {
            string _Args = ZZEventArgs ?? "";
            // Computed up front for the OnUserDef split only; -1 means there is no defined code.
            int _Dot = _Args.IndexOf('.');
            if (_Args == "")
                OnRetrieve("");
            else if (_Args.StartsWith("RETRIEVE."))
                OnRetrieve(_Args.Substring(9));
            else if (_Args == "DEFAULT")
                OnDefault();
            else if (_Args == "ADDNEW")
                OnAddNew();
            else if (_Args == "UPDATE")
                OnUpdate();
            else if (_Args == "DELETE")
                OnDelete();
            else
                OnUserDef(_Dot < 0 ? _Args : _Args.Substring(0, _Dot), _Dot < 0 ? "" : _Args.Substring(_Dot + 1));
        }
    }

    /// <summary>The status fields that every page posts back.</summary>
    public class XStatus : VContexts
    {
        /// <summary>
        /// Window.Render writes each of these back as a hidden field, with the four ZZEvent fields
        /// blanked and IsPostBack set to "YES".
        /// </summary>
        public static readonly string[] Names = { "ZZLiveBlock", "LOGON_LANG", "ZZEventArgs", "ZZEventOpts", "ZZEventStatus", "ZZEventStage",
            "ZZVIEW_STATUS_CODE", "ZZVIEW_STAGEU_CODE", "IsPostBack" };

        /// <summary>
        /// A field that was not posted is stored as "", so every name in Names ends up in the
        /// dictionary and gets a hidden field on render.
        /// </summary>
        public void OnInit(HttpContext objHttpContext)
        {
            foreach (string _Name in Names)
                this[_Name] = objHttpContext.Request[_Name] ?? "";
        }
    }
}

namespace Ixlelin.Framework.UI
{
    /// <summary>The handler that Web.config maps *.aspx to: page NAME runs the action Ixlelin.UserPanel.NAMEUI.</summary>
    public class XHandler : IHttpHandler
    {
        public bool IsReusable
        {
            // False makes ASP.NET create a new handler for each request.
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // A request for ".../Orders.aspx" looks up "Ixlelin.UserPanel.OrdersUI", ignoring
            // case, only in the assembly that holds XHandler; the false argument returns null
            // instead of throwing when it is missing.
            Type _Type = typeof(XHandler).Assembly.GetType("Ixlelin.UserPanel." + Path.GetFileNameWithoutExtension(context.Request.FilePath) + "UI", false, true);
            // Types that exist but do not derive from BaseAction get a 404 too, so they are never
            // instantiated.
            if (_Type == null || !typeof(BaseAction).IsAssignableFrom(_Type))
            {
                context.Response.StatusCode = 404;
                return;
            }
            // Needs a public parameterless constructor; Activator.CreateInstance throws otherwise.
            BaseAction _Action = (BaseAction)Activator.CreateInstance(_Type);
            context.Response.ContentType = "text/html";
            context.Response.Charset = "utf-8";
            // The order matters: OnInit reads the request, Process acts on ZZEventArgs, and Render
            // writes the page.
            _Action.OnInit(context);
            _Action.Process();
            _Action.Render(new HtmlTextWriter(context.Response.Output));
        }
    }
}
