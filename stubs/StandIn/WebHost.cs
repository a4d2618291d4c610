// Stand-in for the ASP.NET web application that hosts the library: it installs, on the calling thread,
// the HttpContext and session that a page would have for a signed-in user.
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

namespace StandIn
{
    public static class WebHost
    {
        private static readonly object Sync = new object();
        private static bool configured;

        /// <summary>The application's folder (Request.PhysicalApplicationPath).</summary>
        public static readonly string AppPath = Path.Combine(Path.GetTempPath(), "HumanResourceLib-web") + Path.DirectorySeparatorChar;

        /// <summary>
        /// Installs a request and a session holding UserID, UserName, Account and DepartmentID on this thread.
        /// </summary>
        public static HttpContext SignIn(long userId, string userName, string account, long departmentId)
        {
            KeepClientConfiguration();
            Directory.CreateDirectory(AppPath);
            // Each call makes a fresh context and session, so nothing set in an earlier call
            // survives, unlike an ASP.NET session across requests.
            HttpContext context = new HttpContext(new SimpleWorkerRequest("/", AppPath, "default.aspx", "", new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("id",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["UserID"] = userId;
            context.Session["UserName"] = userName;
            context.Session["Account"] = account;
            context.Session["DepartmentID"] = departmentId;
            HttpContext.Current = context;
            return context;
        }

        /// <summary>
        /// Mono: System.Web's static constructor swaps ConfigurationManager's config system for one that
        /// fails outside a web server; put the client (App.config) one back.
        /// </summary>
        private static void KeepClientConfiguration()
        {
            lock (Sync)
            {
                if (configured)
                    return;
                AppDomain.CurrentDomain.SetData(".appPath", AppPath);
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
                Type client = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
                if (client != null)
                {
                    object system = Activator.CreateInstance(client, true);
                    typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, system);
                }
                configured = true;
            }
        }
    }
}
