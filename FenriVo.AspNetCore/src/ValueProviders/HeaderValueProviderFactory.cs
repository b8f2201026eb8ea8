using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using FenriVo.Utility.Diagnostics;

namespace FenriVo.AspNetCore.ValueProviders
{
    /// <summary>
    /// Factory for <see cref="HeaderValueProvider" />.
    /// </summary>
    /// <seealso cref="IValueProviderFactory" />
    public sealed class HeaderValueProviderFactory : IValueProviderFactory
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        public HeaderValueProviderFactory() { }

        /// <summary>
        /// Creates asynchronously a value provider to be added to <see cref="ValueProviderFactoryContext.ValueProviders" />.
        /// </summary>
        /// <param name="context">
        /// The <see cref="ValueProviderFactoryContext" />.
        /// </param>
        /// <returns>
        /// A task that asynchronously fulfills the request to create a value provider.
        /// </returns>
        public Task CreateValueProviderAsync(ValueProviderFactoryContext context)
        {
            Argument.Assert<ArgumentNullException>(() => context != null);

            // A new provider is built per request because it wraps that request's own header
            // collection.
            var valueProvider = new HeaderValueProvider(context.ActionContext.HttpContext.Request.Headers);
            context.ValueProviders.Add(valueProvider);

            // No asynchronous work is needed, so a completed task is returned.
            return Task.CompletedTask;
        }
    }
}
