using Microsoft.Extensions.DependencyInjection;

namespace FenriVo.AspNetCore.Filters
{
    /// <summary>
    /// Extension methods for <see cref="IServiceCollection"/>.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Adds a <see cref="FixContentTypeFilter"/> to <see cref="IServiceCollection"/> with <see cref="ServiceLifetime.Scoped"/> service lifetime.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/> to add the service to.</param>
        /// <returns>
        /// A reference to the <paramref name="services"/> after the operation has completed.
        /// </returns>
        public static IServiceCollection AddFixContentTypeFilter(this IServiceCollection services)
        {
            // Scoped registration lets the filter be resolved from the container with its
            // ILoggerFactory injected; its contentType string parameter also has to be resolvable
            // or supplied when the filter is created.
            return services.AddScoped<FixContentTypeFilter>();
        }

        /// <summary>
        /// Adds a <see cref="TrailingZeroBodyFilter"/> to <see cref="IServiceCollection"/> with <see cref="ServiceLifetime.Scoped"/> service lifetime.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/> to add the service to.</param>
        /// <returns>
        /// A reference to the <paramref name="services"/> after the operation has completed.
        /// </returns>
        public static IServiceCollection AddTrailingZeroBodyFilter(this IServiceCollection services)
        {
            // Registered as scoped so a new instance with an injected logger is created for each
            // request scope.
            return services.AddScoped<TrailingZeroBodyFilter>();
        }
    }
}
