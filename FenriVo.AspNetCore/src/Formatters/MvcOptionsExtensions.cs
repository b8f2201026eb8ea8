using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Formatters;
using System.Xml;

namespace FenriVo.AspNetCore.Formatters
{
    /// <summary>
    /// MVC options extensions.
    /// </summary>
    public static class MvcOptionsExtensions
    {
        /// <summary>
        /// Adds <see cref="RawInputFormatter" /> with the specified <paramref name="contentType" /> to <see cref="MvcOptions.InputFormatters" />.
        /// </summary>
        /// <param name="options">
        /// The <see cref="MvcOptions" />.
        /// </param>
        /// <param name="contentType">
        /// The supported content type.
        /// </param>
        /// <returns>
        /// The <see cref="MvcOptions" /> for changning.
        /// </returns>
        public static MvcOptions AddRawInputFormatter(this MvcOptions options, string contentType)
        {
            // Wraps a single content type into an array for the multi-type overload.
            options.InputFormatters.Add(new RawInputFormatter(new[] { contentType }));

            return options;
        }

        /// <summary>
        /// Adds <see cref="RawInputFormatter" /> with the specified <paramref name="contentTypes" /> to <see cref="MvcOptions.InputFormatters" />.
        /// </summary>
        /// <param name="options">
        /// The <see cref="MvcOptions" />.
        /// </param>
        /// <param name="contentTypes">
        /// The supported content types.
        /// </param>
        /// <returns>
        /// The <see cref="MvcOptions" /> for changning.
        /// </returns>
        public static MvcOptions AddRawInputFormatter(this MvcOptions options, string[] contentTypes)
        {
            options.InputFormatters.Add(new RawInputFormatter(contentTypes));

            return options;
        }

        /// <summary>
        /// Adds <see cref="XmlSerializerInputFormatter" /> to <see cref="MvcOptions.InputFormatters" />.
        /// </summary>
        /// <param name="options">
        /// The <see cref="MvcOptions" />.
        /// </param>
        /// <returns>
        /// The <see cref="MvcOptions" /> for changning.
        /// </returns>
        public static MvcOptions AddXmlSerializerInputFormatter(this MvcOptions options)
        {
            // Formatters are tried in order, so one added after others is only chosen when the
            // earlier ones cannot read the content type.
            options.InputFormatters.Add(new XmlSerializerInputFormatter(options));

            return options;
        }

        /// <summary>
        /// Adds <see cref="XmlSerializerOutputFormatter" /> to <see cref="MvcOptions.OutputFormatters" />.
        /// </summary>
        /// <param name="options">
        /// The <see cref="MvcOptions" />.
        /// </param>
        /// <returns>
        /// The <see cref="MvcOptions" /> for changning.
        /// </returns>
        public static MvcOptions AddXmlSerializerOutputFormatter(this MvcOptions options)
        {
            options.OutputFormatters.Add(new XmlSerializerOutputFormatter());

            return options;
        }

        /// <summary>
        /// Adds <see cref="XmlSerializerOutputFormatter" /> to <see cref="MvcOptions.OutputFormatters" />.
        /// </summary>
        /// <param name="options">
        /// The <see cref="MvcOptions" />.
        /// </param>
        /// <param name="writerSettings">
        /// Used for configuring the XML output writer.
        /// </param>
        /// <returns>
        /// The <see cref="MvcOptions" /> for changning.
        /// </returns>
        public static MvcOptions AddXmlSerializerOutputFormatter(this MvcOptions options, XmlWriterSettings writerSettings)
        {
            options.OutputFormatters.Add(new XmlSerializerOutputFormatter(writerSettings));

            return options;
        }

        /// <summary>
        /// Adds <see cref="XmlSerializerCleanOutputFormatter" /> to <see cref="MvcOptions.OutputFormatters" />.
        /// </summary>
        /// <param name="options">
        /// The <see cref="MvcOptions" />.
        /// </param>
        /// <returns>
        /// The <see cref="MvcOptions" /> for changning.
        /// </returns>
        public static MvcOptions AddXmlSerializerCleanOutputFormatter(this MvcOptions options)
        {
            // Added after existing output formatters, so content negotiation may pick an earlier
            // one first.
            options.OutputFormatters.Add(new XmlSerializerCleanOutputFormatter());

            return options;
        }

        /// <summary>
        /// Adds <see cref="XmlSerializerCleanOutputFormatter" /> to <see cref="MvcOptions.OutputFormatters" />.
        /// </summary>
        /// <param name="options">
        /// The <see cref="MvcOptions" />.
        /// </param>
        /// <param name="writerSettings">
        /// Used for configuring the XML output writer.
        /// </param>
        /// <returns>
        /// The <see cref="MvcOptions" /> for changning.
        /// </returns>
        public static MvcOptions AddXmlSerializerCleanOutputFormatter(this MvcOptions options, XmlWriterSettings writerSettings)
        {
            options.OutputFormatters.Add(new XmlSerializerCleanOutputFormatter(writerSettings));

            return options;
        }
    }
}
