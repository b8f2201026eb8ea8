using Microsoft.AspNetCore.Builder;

namespace FenriVo.AspNetCore.Middleware
{
    /// <summary>
    /// Extension methods for <see cref="IApplicationBuilder" />.
    /// </summary>
    public static class ApplicationBuilderExtensions
    {
        /// <summary>
        /// Use <see cref="Middleware.ExceptionHandler" />.
        /// </summary>
        /// <param name="application">
        /// The <see cref="IApplicationBuilder" />.
        /// </param>
        /// <returns>
        /// The <see cref="IApplicationBuilder" />.
        /// </returns>
        public static IApplicationBuilder UseFenrivoExceptionHandler(this IApplicationBuilder application)
        {
            // Register this first so it wraps and catches errors from all later middleware.
            return application.UseMiddleware<ExceptionHandler>();
        }

        /// <summary>
        /// Use <see cref="Middleware.HttpContextItemsTraceIdentifierSetter" />.
        /// </summary>
        /// <param name="application">
        /// The <see cref="IApplicationBuilder" />.
        /// </param>
        /// <returns>
        /// The <see cref="IApplicationBuilder" />.
        /// </returns>
        public static IApplicationBuilder UseHttpContextItemsTraceIdentifierSetter(this IApplicationBuilder application)
        {
            // Register before anything that reads the "TraceIdentifier" item.
            return application.UseMiddleware<HttpContextItemsTraceIdentifierSetter>();
        }

        /// <summary>
        /// Use <see cref="Middleware.ProtectiveHeadersSetter" />.
        /// </summary>
        /// <param name="application">
        /// The <see cref="IApplicationBuilder" />.
        /// </param>
        /// <returns>
        /// The <see cref="IApplicationBuilder" />.
        /// </returns>
        public static IApplicationBuilder UseProtectiveHeadersSetter(this IApplicationBuilder application)
        {
            // Headers are added after the rest of the pipeline runs, so this must wrap the
            // middleware producing the response.
            return application.UseMiddleware<ProtectiveHeadersSetter>();
        }

        /// <summary>
        /// Use <see cref="Middleware.RecurringJobTrigger" />.
        /// </summary>
        /// <param name="application">
        /// The <see cref="IApplicationBuilder" />.
        /// </param>
        /// <returns>
        /// The <see cref="IApplicationBuilder" />.
        /// </returns>
        public static IApplicationBuilder UseRecurringJobTrigger(this IApplicationBuilder application)
        {
            // Every request that passes here first runs any due jobs, so requests stall while jobs
            // are running.
            return application.UseMiddleware<RecurringJobTrigger>();
        }

        /// <summary>
        /// Use <see cref="Middleware.RequestDumper" />.
        /// </summary>
        /// <param name="application">
        /// The <see cref="IApplicationBuilder" />.
        /// </param>
        /// <returns>
        /// The <see cref="IApplicationBuilder" />.
        /// </returns>
        public static IApplicationBuilder UseRequestDumper(this IApplicationBuilder application)
        {
            // Only requests reaching this point are dumped, and later middleware sees a replaced
            // request body.
            return application.UseMiddleware<RequestDumper>();
        }

        /// <summary>
        /// Use <see cref="Middleware.ResponseContentLengthSetter" />.
        /// </summary>
        /// <param name="application">
        /// The <see cref="IApplicationBuilder" />.
        /// </param>
        /// <returns>
        /// The <see cref="IApplicationBuilder" />.
        /// </returns>
        public static IApplicationBuilder UseResponseContentLengthSetter(this IApplicationBuilder application)
        {
            // Needs a response body that reports its length, such as the buffer installed by the
            // request dumper.
            return application.UseMiddleware<ResponseContentLengthSetter>();
        }
    }
}
