using System;
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Client
{
	/// <summary>
	/// This is a callback in use by the IxbeLix.Repository.Client API.  It can be used internally, but it was not intended to 
	/// be used directly by the developer.
	/// </summary>
	public delegate bool DefExistsDelegate(Guid guid);
}
