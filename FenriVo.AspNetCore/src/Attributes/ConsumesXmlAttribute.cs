using Microsoft.AspNetCore.Mvc;

namespace FenriVo.AspNetCore.Attributes
{
    /// <summary>
    /// Consumes xml
    /// </summary>
    public sealed class ConsumesXmlAttribute : ConsumesAttribute
    {
        /// <summary>
        /// Initializes a <see cref="ConsumesXmlAttribute"/> class
        /// </summary>
        public ConsumesXmlAttribute() :
            base("application/xml", "text/xml")
        {
        }
    }
}
