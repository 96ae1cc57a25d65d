using FTM.Shared;

namespace MyFamily.Shared.Interfaces
{
	/// <summary>
	/// The host's access to the open family tree.
	/// </summary>
	public interface IDataService
	{
		/// <summary>
		/// True when the tree may not be changed.
		/// </summary>
		bool IsReadOnly { get; }

		IFactCollection Facts { get; }

		/// <summary>
		/// Whether the record is still part of the tree.
		/// </summary>
		bool Exists(object record);
	}

	/// <summary>
	/// The facts of the tree.
	/// </summary>
	public interface IFactCollection
	{
		IFact Get(int id);
	}
}
