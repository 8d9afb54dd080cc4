/*
 * Identifies the owner of a build error by its definition Guid, full name and local name.
 */
using System;
namespace IxbeLix.Repository.Infos.Builders
{
	internal interface IBuildErrorOwner
	{
		Guid GetBuildErrorOwnerDefGuid();
		string GetBuildErrorOwnerFullName();
		string GetBuildErrorOwnerLocalName();
	}
}
