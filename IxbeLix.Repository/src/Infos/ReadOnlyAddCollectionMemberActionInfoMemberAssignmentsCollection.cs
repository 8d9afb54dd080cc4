/*
 * Read-only view of an add-collection-member action's assignments, exposed through the
 * assignments-collection interface.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    #region Partial Class  |  ReadOnlyAddCollectionMemberActionInfoMemberAssignmentsCollection  |

    internal class ReadOnlyAddCollectionMemberActionInfoMemberAssignmentsCollection
      : ReadOnlyInfoCollection<ICollectionMemberAssignmentInfo>, IAddCollectionMemberActionInfoMemberAssignmentsCollection
    {
        /// <summary>
        /// Wraps the snapshot list that the owning collection passes from ToReadOnlyList.
        /// </summary>
        internal ReadOnlyAddCollectionMemberActionInfoMemberAssignmentsCollection(List<ICollectionMemberAssignmentInfo> inner) 
          : base(inner)
        { }     
    } 

    #endregion
}
