/*
 * A Web API action filter that replies 401 Unauthorized when TrustRequestActionFilterEvents does
 * not trust the request. Setting Response here makes Web API skip the action.
 */
#region Usings
using System.Net;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Net.Http;
#endregion

namespace WEBHOST.Attributes
{
    public class TrustRequestActionFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(System.Web.Http.Controllers.HttpActionContext pActionContext)
        {
            if(!TrustRequestActionFilterEvents.TrustedUserRequest(pActionContext.Request))
            {
                pActionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
            }
        }
    }
}
