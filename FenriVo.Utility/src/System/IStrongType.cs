namespace FenriVo.Utility.System
{
	/// <summary>
	/// Exposes a wrapped Value. Because the type parameter is marked out, an
	/// IStrongType&lt;string&gt; can be used as an IStrongType&lt;object&gt;.
	/// </summary>
	public interface IStrongType<out TValue>
	{
		TValue Value { get; }
	}
}
