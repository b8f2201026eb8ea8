using System;

namespace FenriVo.Utility.Contracts
{
	/// <summary>
	/// Marks a class as holding the contracts of the given interface or abstract class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ContractClassForAttribute : Attribute
	{
		public ContractClassForAttribute(Type typeContractsAreFor) => TypeContractsAreFor = typeContractsAreFor;

		public Type TypeContractsAreFor { get; }
	}
}
