using Microsoft.AspNetCore.Mvc;

namespace FenriVo.AspNetCore.Attributes
{
    /// <summary>
    /// Produces xml
    /// </summary>
    public sealed class ProducesXmlAttribute : ProducesAttribute
    {
        /// <summary>
        /// Initializes a <see cref="ProducesXmlAttribute"/> class
        /// </summary>
        public ProducesXmlAttribute() :
            base("application/xml")
        {
        }
    }
}
