/*
 * Wraps the rest of the ASP.NET Core pipeline so that any exception thrown downstream is logged
 * and turned into a JSON error response. InvokeAsync awaits the next delegate, picks a log label
 * from the exception type, then hands off to HandleExceptionAsync. That method maps the type to a
 * status code, 400 for the four custom exceptions and 500 for anything else, and writes an
 * ErrorDetails body holding that code and the exception message.
 */
using AIAgentServer.Models;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System.Net;
using System.Net.Mime;
using System.Security.Authentication;
using ILogger = Microsoft.Extensions.Logging.ILogger;


namespace AIAgentServer.Helpers.Exceptions
{
    //中间件
    public class ExceptionMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ILogger<ExceptionMiddleware> _logger;

        public ExceptionMiddleware(RequestDelegate next, ILogger<ExceptionMiddleware> logger)
        {
            _logger = logger;
            _next = next;
        }

        public async Task InvokeAsync(HttpContext httpContext)
        {
            try
            {
                await _next(httpContext);
            }
            catch (BadRequestException ex)
            {
                // When an inner exception exists, only its message is logged, without the outer
                // message or any stack trace.
                _logger.LogError("BadRequest Exception: " + (ex.InnerException == null ? ex.Message + "\r\n" + ex.StackTrace : ex.InnerException.Message));
                await HandleExceptionAsync(httpContext, ex);
            }
            catch (NotFoundException ex)
            {
                _logger.LogError("NotFound Exception: " + (ex.InnerException == null ? ex.Message + "\r\n" + ex.StackTrace : ex.InnerException.Message));
                await HandleExceptionAsync(httpContext, ex);
            }
            catch (UnAuthorizationException ex)
            {
                _logger.LogError("UnAuthorization Exception: " + (ex.InnerException == null ? ex.Message + "\r\n" + ex.StackTrace : ex.InnerException.Message));
                await HandleExceptionAsync(httpContext, ex);
            }
            catch (BizException ex)
            {
                _logger.LogError("Biz Exception: " + (ex.InnerException == null ? ex.Message + "\r\n" + ex.StackTrace : ex.InnerException.Message));
                await HandleExceptionAsync(httpContext, ex);
            }
            catch (Exception ex)
            {
                // The catch-all for every other type must stay after the specific catches, or they
                // would never be reached.
                _logger.LogError("Internal Server Error: " + (ex.InnerException == null ? ex.Message + "\r\n" + ex.StackTrace : ex.InnerException.Message));
                await HandleExceptionAsync(httpContext, ex);
            }
        }

        /// <summary>
        /// Status code and content type are set before writing, so this only works if the
        /// downstream code has not already started the response.
        /// </summary>
        private async Task HandleExceptionAsync(HttpContext context, Exception exception)
        {
            context.Response.ContentType = "application/json;charset=UTF-8";
            string message;
            switch (exception)
            {
                case BadRequestException r:
                    context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                    message = r.Message ?? "";
                    break;
                case NotFoundException r:
                    // NotFoundException, UnAuthorizationException and BizException get the same
                    // 400 as BadRequestException, so clients can tell them apart only by the
                    // message.
                    context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                    message = r.Message ?? "";
                    break;
                case UnAuthorizationException r:
                    context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                    message = r.Message ?? "";
                    break;
                case BizException r:
                    context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                    message = r.Message ?? "";
                    break;
                default:
                    // Any other exception gives 500, and its own message still goes into the body.
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    message = exception.Message ?? "";
                    break;
            }

            // The body is whatever ErrorDetails.ToString yields for this code and message; the
            // content type above labels it as JSON.
            await context.Response.WriteAsync(new ErrorDetails()
            {
                StatusCode = context.Response.StatusCode,
                Message = message
            }.ToString());
        }
    }
}
