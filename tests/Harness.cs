using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Exchange.WebServices.Data;
using ZenreTix.MobileMail;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Sets a page up as ASP.NET's ProcessRequest would (request with query and posted form, response,
/// session and application state, the controls its markup declares), so that a test begins behind
/// the licence check in PageBaseS.Page_Init and calls InitAccountInfo, InitService and the page's
/// own handlers.
/// </summary>
public static class Harness
{
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    public static readonly HttpContext AppContext;

    static Harness()
    {
        // System.Web, once loaded, reads settings through the web configuration of a hosted
        // application; outside one the tests read their own config file as any program does.
        AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
        AppDomain.CurrentDomain.SetData(".appVPath", "/MobileMail");
        AppContext = NewContext("Default.aspx", "", TextWriter.Null);
        Type client = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
        typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new[] { Activator.CreateInstance(client, true) });
    }

    public static T Open<T>(string query, params string[] form) where T : Page, new()
    {
        HttpContext.Current = null;
        var page = new T();
        string name = typeof(T).Name;
        var context = NewContext(name + ".aspx", query ?? "", new StringWriter());
        HttpRequest request = context.Request;
        if (form.Length > 0)
        {
            NameValueCollection posted = request.Form;
            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", All).SetValue(posted, false, null);
            for (int i = 0; i + 1 < form.Length; i += 2) posted.Add(form[i], form[i + 1]);
        }
        SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        HttpContext.Current = context;
        // As in the ASP.NET pipeline, Response.Redirect and Response.End end the request (ThreadAbortException).
        Set(context, typeof(HttpContext), "timeout_possible", 1);
        Set(page, typeof(Page), "_context", context);
        Set(page, typeof(Page), "_request", context.Request);
        Set(page, typeof(Page), "_response", context.Response);
        Set(page, typeof(Page), "_session", context.Session);
        Set(page, typeof(Page), "_application", AppContext.Application);
        for (Type t = typeof(T); t != typeof(PageBaseS); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly))
                if (f.FieldType == typeof(Literal) || f.FieldType == typeof(HtmlHead) || f.FieldType == typeof(Label))
                    f.SetValue(page, Activator.CreateInstance(f.FieldType));
        return page;
    }

    static HttpContext NewContext(string page, string query, TextWriter output)
    {
        return new HttpContext(new Worker(page, query, output));
    }

    /// <summary>The request as the web server hands it on, for the application at /MobileMail in the test folder.</summary>
    class Worker : SimpleWorkerRequest
    {
        public Worker(string page, string query, TextWriter output)
            : base("/MobileMail", AppDomain.CurrentDomain.BaseDirectory, page, query, output) { }

        public override string MapPath(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.Substring(Math.Min(path.Length, 11)).TrimStart('/'));
        }
    }

    /// <summary>
    /// Calls a method of the page (InitAccountInfo, InitService, Page_Load, ...) by name; returns
    /// false when the request was ended (a redirect), as the pipeline would stop there.
    /// </summary>
    public static bool Call(object page, string method, params object[] args)
    {
        for (Type t = page.GetType(); t != null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(All | BindingFlags.DeclaredOnly))
                if (m.Name == method && m.GetParameters().Length == args.Length)
                    try { m.Invoke(page, args); return true; }
                    catch (ThreadAbortException) { Thread.ResetAbort(); return false; }
                    catch (TargetInvocationException ex)
                    {
                        if (!(ex.InnerException is ThreadAbortException)) ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                        Thread.ResetAbort();
                        return false;
                    }
        throw new MissingMethodException(page.GetType().Name, method);
    }

    /// <summary>InitAccountInfo and InitService as the page's Page_Init calls them after the licence check, then Page_Load.</summary>
    public static string Load(Page page)
    {
        if (Call(page, "InitAccountInfo") && Call(page, "InitService", Get(page, "_session")))
            Call(page, "Page_Load", page, EventArgs.Empty);
        return Text(page);
    }

    /// <summary>All the text the page's literals hold, in declaration order.</summary>
    public static string Text(Page page)
    {
        var sb = new StringBuilder();
        for (Type t = page.GetType(); t != typeof(PageBaseS); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly))
                if (f.FieldType == typeof(Literal))
                    sb.Append(((Literal)f.GetValue(page)).Text);
        return sb.ToString();
    }

    public static string Redirect(Page page)
    {
        return page.Response.RedirectLocation;
    }

    /// <summary>
    /// The <c>p</c> parameter as the login builds it for a signed-in user (password: the name and
    /// "123", as seeded), with a selected item or folder as the pages pass it on.
    /// </summary>
    public static string P(string user, PageTypeEnum type, string uid = "", string folder = "", string password = null)
    {
        var s = new SessionParam { UserName = user, Password = password ?? user + "123", MailBoxServer = "EXCH01" };
        return s.Encode(uid, folder, "", 0, type);
    }

    public static SessionParam Decode(string p)
    {
        var s = new SessionParam();
        Xunit.Assert.True(s.Decode(p));
        return s;
    }

    /// <summary>The stand-in server as the user's mailbox sees it, for checking what a job changed.</summary>
    public static ExchangeService Mailbox(string user)
    {
        return new ExchangeService(ExchangeVersion.Exchange2010) { Credentials = new System.Net.NetworkCredential(user, "") };
    }

    public static string Unique(string what)
    {
        return what + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    public static object Get(object o, string field)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, All | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, field);
    }

    public static void Set(object o, Type t, string field, object value)
    {
        t.GetField(field, All).SetValue(o, value);
    }
}
