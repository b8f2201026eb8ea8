/*
 * Contract for types that report through HasValue whether they hold a value.
 */
namespace FenriVo.Utility.System
{
	public interface IOptional
	{
		bool HasValue { get; }
	}
}
