using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Primitives;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.Diagnostics;

namespace FenriVo.AspNetCore.ValueProviders
{
    /// <summary>
    /// Value provider for HTTP headers.
    /// </summary>
    /// <seealso cref="IBindingSourceValueProvider" />
    public sealed class HeaderValueProvider : IBindingSourceValueProvider
    {
        /// <summary>
        /// Holds the live header collection of the current request, so lookups see the headers as
        /// they are at bind time.
        /// </summary>
        private IHeaderDictionary headers;

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="headers">
        /// HTTP headers.
        /// </param>
        public HeaderValueProvider(IHeaderDictionary headers)
        {
            Contract.Requires<ArgumentNullException>(headers != null);

            this.headers = headers;
        }

        /// <summary>
        /// Filters the current <see cref="IValueProvider" /> to a subset of data corresponding
        /// to the provided <see cref="BindingSource" />.
        /// </summary>
        /// <param name="bindingSource">
        /// The <see cref="BindingSource" /> to filter to.
        /// </param>
        /// <returns>
        /// An <see cref="IValueProvider" />.
        /// </returns>
        public IValueProvider Filter(BindingSource bindingSource)
        {
            Argument.Assert<ArgumentNullException>(() => bindingSource != null);

            // Only the header binding source is served; returning null tells MVC this provider has
            // nothing for any other source.
            if (!bindingSource.Equals(BindingSource.Header))
                return null;

            return this;
        }

        /// <summary>
        /// Determines if the provided <paramref name="prefix" /> matches a recognized format in the
        /// underlying data store.
        /// </summary>
        /// <param name="prefix">
        /// The prefix to test.
        /// </param>
        /// <returns>
        /// True if the <paramref name="prefix" /> is recognized,otherwise false.
        /// </returns>
        public bool ContainsPrefix(string prefix)
        {
            // Header names are matched as whole keys, so a prefix only counts when a header with
            // exactly that name is present.
            return headers.ContainsKey(prefix);
        }

        /// <summary>
        /// Retrieves a value object using the specified <paramref name="key" />.
        /// </summary>
        /// <param name="key">
        /// The key of the value object to retrieve.
        /// </param>
        /// <returns>
        /// The value object for the specified key.
        /// </returns>
        public ValueProviderResult GetValue(string key)
        {
            Argument.Assert<ArgumentNullException>(() => key != null);

            // A missing header yields empty StringValues rather than throwing, so absent and empty
            // headers both end up as ValueProviderResult.None.
            var header = headers[key];
            if (!StringValues.IsNullOrEmpty(header))
                return new ValueProviderResult(header);

            return ValueProviderResult.None;
        }
    }
}
