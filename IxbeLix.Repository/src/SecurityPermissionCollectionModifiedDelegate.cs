namespace IxbeLix.Repository
{
	using System;

	/// <summary>
	/// A delegate method that handles a change to a permission collection.
	/// </summary>
	/// <param name="sender">Sender object</param>
	/// <param name="args">Event arguments</param>
	public delegate void SecurityPermissionCollectionModifiedDelegate(object sender, EventArgs args);
}
