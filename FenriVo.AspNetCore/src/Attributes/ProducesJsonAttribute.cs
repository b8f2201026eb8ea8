using Microsoft.AspNetCore.Mvc;

namespace FenriVo.AspNetCore.Attributes
{
    /// <summary>
    /// Produces json
    /// </summary>
    public sealed class ProducesJsonAttribute : ProducesAttribute
    {
        /// <summary>
        /// Initializes a <see cref="ProducesJsonAttribute"/> class
        /// </summary>
        public ProducesJsonAttribute() :
            base("application/json")
        {
        }
    }
}
