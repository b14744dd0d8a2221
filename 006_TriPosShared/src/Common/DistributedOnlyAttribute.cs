using System;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// An attribute used to allow properties to have distributed transaction support and excluded from non transactions.
	/// </summary>
	public class DistributedOnlyAttribute : Attribute
	{
	}
}
