using Microsoft.AspNetCore.Mvc;

namespace FenriVo.AspNetCore.ValueProviders
{
    /// <summary>
    /// MVC options extensions.
    /// </summary>
    public static class MvcOptionsExtensions
    {
        /// <summary>
        /// Adds <see cref="HeaderValueProviderFactory" /> to <see cref="MvcOptions.ValueProviderFactories" />.
        /// </summary>
        /// <param name="options">
        /// The <see cref="MvcOptions" />.
        /// </param>
        /// <returns>
        /// The <see cref="MvcOptions" /> for chaning.
        /// </returns>
        public static MvcOptions AddHeaderValueProvider(this MvcOptions options)
        {
            // Appended at the end, so the factories already registered are consulted before this
            // one.
            options.ValueProviderFactories.Add(new HeaderValueProviderFactory());

            return options;
        }
    }
}
