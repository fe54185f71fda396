/*
 * Two IApplicationBuilder extensions that register error handling at startup.
 * ConfigureExceptionHandler installs the built-in exception handler with a fixed 500 JSON reply,
 * and ConfigureCustomExceptionMiddleware adds ExceptionMiddleware. Where each sits in the pipeline
 * depends on the order the caller invokes them.
 */
using AIAgentServer.Models;
using Microsoft.AspNetCore.Diagnostics;
using NLog;


namespace AIAgentServer.Helpers.Exceptions
{
    public static class ExceptionMiddlewareExtensions
    {
        /// <summary>
        /// 注入全局异常捕获机制
        /// </summary>
        /// <param name="app"></param>
        /// <param name="logger"></param>
        public static void ConfigureExceptionHandler(this IApplicationBuilder app, NLog.ILogger logger)
        {
            app.UseExceptionHandler(
             appError =>
             {
                 appError.Run(async context =>
                 {
                     context.Response.StatusCode = 500;
                     context.Response.ContentType = "application/json";

                     var contextFeature = context.Features.Get<IExceptionHandlerFeature>();

                     // The feature holds the caught exception; without it the 500 status goes out
                     // with an empty body.
                     if (contextFeature != null)
                     {
                         logger.Error($"Something went wrong: {contextFeature.Error}");

                         // Clients get a fixed message, and the real error goes only to the NLog
                         // logger passed in.
                         await context.Response.WriteAsync(new ErrorDetails()
                         {
                             StatusCode = context.Response.StatusCode,
                             Message = "Internal Server Error."
                         }.ToString());
                     }
                 });
             }
            );
        }

        /// <summary>
        /// 注入自定义的中间件
        /// </summary>
        /// <param name="app"></param>
        public static void ConfigureCustomExceptionMiddleware(this IApplicationBuilder app)
        {
            app.UseMiddleware<ExceptionMiddleware>();
        }
    }
}
