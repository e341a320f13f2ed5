// Part of the site standing in for the EPiServer CMS host: the shell's REST store route. The store class is found by its
// [RestStore] name and built with constructor injection; GET and POST go to its [HttpGet]/[HttpPost] action with the
// arguments bound by name from the id, the query, the form and a JSON body; its authorization filters run first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Web;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalbeRio.Stubs.Site
{
    public static class RestStores
    {
        public class Result
        {
            public int Status = 200;
            public string ContentType = "application/json; charset=utf-8";
            public string Body = "";
        }

        public static Result Handle(System.Web.HttpContext context, string storeName, string id)
        {
            Type storeType = InitializationEngine.Types().FirstOrDefault(t =>
                string.Equals(t.GetCustomAttribute<RestStoreAttribute>()?.StoreName, storeName, StringComparison.OrdinalIgnoreCase));
            string verb = context.Request.HttpMethod;
            Type verbAttribute = verb == "POST" ? typeof(HttpPostAttribute) : verb == "GET" ? typeof(HttpGetAttribute) : null;
            // The first public method carrying the verb's attribute is the action. ASP.NET Core
            // instead selects among several actions by route template.
            MethodInfo action = storeType?.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => verbAttribute != null && m.IsDefined(verbAttribute, true));
            if (action == null)
            {
                return new Result { Status = 404, ContentType = "text/plain", Body = "No store action for " + verb + " " + storeName };
            }

            var services = (IServiceProvider)ServiceLocator.Current;
            var httpContext = new DefaultHttpContext { User = (ClaimsPrincipal)context.User, RequestServices = services };
            var actionContext = new ActionContext(httpContext, new RouteData(), new ControllerActionDescriptor());
            var filters = storeType.GetCustomAttributes(true).Concat(action.GetCustomAttributes(true)).OfType<IFilterMetadata>().ToList();
            var authorization = new AuthorizationFilterContext(actionContext, filters);
            // Only synchronous authorization filters run. ASP.NET Core MVC also runs async
            // authorization, action, exception and result filters.
            foreach (IAuthorizationFilter filter in filters.OfType<IAuthorizationFilter>())
            {
                filter.OnAuthorization(authorization);
                if (authorization.Result != null)
                {
                    return Render(authorization.Result);
                }
            }

            var store = ActivatorUtilities.CreateInstance(services, storeType);
            if (store is ControllerBase controller)
            {
                controller.ControllerContext = new ControllerContext(actionContext);
            }
            Dictionary<string, string> values = Values(context, id);
            // Each parameter is bound from one string value by its type converter, not by ASP.NET
            // Core model binding. A missing value without a default gives null, which reflection
            // passes as the default for a value type.
            object[] arguments = action.GetParameters().Select(p =>
                values.TryGetValue(p.Name, out string v) ? Convert(v, p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
            try
            {
                Result result = Render((IActionResult)action.Invoke(store, arguments));
                if (filters.OfType<ResponseCacheAttribute>().Any(c => c.NoStore))
                {
                    context.Response.Cache.SetNoStore();
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                return new Result { Status = 500, ContentType = "text/plain", Body = e.InnerException.ToString() };
            }
        }

        private static Dictionary<string, string> Values(System.Web.HttpContext context, string id)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (id != null)
            {
                values["id"] = id;
            }
            foreach (string key in context.Request.QueryString.AllKeys.Concat(context.Request.Form.AllKeys).Where(k => k != null))
            {
                values[key] = context.Request.Params[key];
            }
            if ((context.Request.ContentType ?? "").StartsWith("application/json", StringComparison.OrdinalIgnoreCase))
            {
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                if (JToken.Parse(body) is JObject json)
                {
                    foreach (JProperty p in json.Properties())
                    {
                        values[p.Name] = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None);
                    }
                }
            }
            return values;
        }

        private static object Convert(string value, Type type) =>
            type == typeof(string) ? value : System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);

        private static Result Render(IActionResult result)
        {
            switch (result)
            {
                case RestResult rest: return new Result { Body = JsonConvert.SerializeObject(rest.Data) };
                case RestStatusCodeResult status: return new Result { Status = status.StatusCode, Body = JsonConvert.SerializeObject(new { message = status.StatusDescription }) };
                case StatusCodeResult status: return new Result { Status = status.StatusCode, Body = "" };
                // This gives 401 directly. In ASP.NET Core the authentication handler decides, and
                // it may redirect to a login page.
                case ChallengeResult _: return new Result { Status = 401, Body = "" };
                case ObjectResult o: return new Result { Status = o.StatusCode ?? 200, Body = JsonConvert.SerializeObject(o.Value) };
                case ContentResult c: return new Result { Status = c.StatusCode ?? 200, ContentType = c.ContentType ?? "text/plain", Body = c.Content };
                default: return new Result { Status = 500, ContentType = "text/plain", Body = "Unhandled result " + result?.GetType().Name };
            }
        }
    }
}
