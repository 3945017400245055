/*
 * A Web API action filter that, before each action it decorates runs, passes the incoming request
 * to the cache reload routine.
 */
#region Usings
using System.Web.Http;
using System.Web.Http.Filters;
#endregion

namespace WEBHOST.Attributes
{
    public class ReloadCacheActionFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(System.Web.Http.Controllers.HttpActionContext pActionContext)
        {
            ReloadCacheActionFilterEvents.ReloadCache(pActionContext.Request);
        }
    }
}
