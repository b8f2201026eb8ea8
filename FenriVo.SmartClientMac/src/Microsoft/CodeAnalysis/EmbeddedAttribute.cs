/*
 * Declares an internal sealed Microsoft.CodeAnalysis.EmbeddedAttribute with an empty constructor,
 * warnings suppressed.
 */
#pragma warning disable

namespace Microsoft.CodeAnalysis
{
	internal sealed class EmbeddedAttribute : System.Attribute
	{
        public EmbeddedAttribute() { }
	}
}
