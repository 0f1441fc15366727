namespace Galtarix.SAL.Client
{
	/// <summary>
	/// The options available for SAL to use to persist shared feature information.
	/// </summary>
	public enum PersistSharedFeaturesMode
	{
		/// <summary>
		/// SAL client will not save a copy of the shared feature details
		/// in the local working machine.
		/// </summary>
		Off = 0,

		/// <summary>
		/// SAL client will save a copy of the shared feature details
		/// in the local working machine.
		/// </summary>
		On = 1,

		/// <summary>
		/// The on state is also set when the application is a Galtarix Total Agility application.
		/// </summary>
		OnForTotalAgility = 2
	}
}
