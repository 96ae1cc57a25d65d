using System;

namespace FTM.Shared
{
	/// <summary>
	/// A fact (event or attribute) of a person or relationship.
	/// </summary>
	public interface IFact
	{
		int ID { get; }

		IFactType Type { get; }
	}

	/// <summary>
	/// The kind of a fact, such as Birth or Marriage.
	/// </summary>
	public interface IFactType
	{
		FactTypeInfo Info { get; }

		string Label { get; }
	}

	[Flags]
	public enum FactTypeInfo
	{
		None = 0,

		/// <summary>
		/// The fact belongs to a relationship rather than to a person.
		/// </summary>
		RelationshipOwned = 1,
	}
}
