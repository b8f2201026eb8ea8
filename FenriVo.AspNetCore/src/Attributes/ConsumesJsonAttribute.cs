using Microsoft.AspNetCore.Mvc;

namespace FenriVo.AspNetCore.Attributes
{
    /// <summary>
    /// Consumes json
    /// </summary>
    public sealed class ConsumesJsonAttribute : ConsumesAttribute
    {
        /// <summary>
        /// Initializes a <see cref="ConsumesJsonAttribute"/> class
        /// </summary>
        public ConsumesJsonAttribute() :
            base("application/json")
        {
        }
    }
}
