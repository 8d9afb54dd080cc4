/*
 * Names three filter kinds, Groups, Users and UserGroups, pinned to values 0 to 2.
 */
namespace IxbeLix.Repository.Service.Data
{
	public enum ADFilterType
	{
		Groups = 0,
		Users = 1,
		UserGroups = 2,
	}

}
