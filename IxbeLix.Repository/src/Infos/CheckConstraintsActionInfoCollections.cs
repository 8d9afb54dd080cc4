/*
 * Defines two read-only views over lists of field constraints, one for allow constraints and one
 * for deny constraints. Each view hands its list to ReadOnlyInfoCollection and adds only the
 * interface that identifies which list it is.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    #region Partial Class  |  ReadOnlyCheckConstraintsActionInfoAllowConstraintsCollection  |

    internal class ReadOnlyCheckConstraintsActionInfoAllowConstraintsCollection
      : ReadOnlyInfoCollection<IFieldConstraintInfo>, ICheckConstraintsActionInfoAllowConstraintsCollection
    {
        /// <summary>
        /// Exposes the given list through the base collection and adds no behavior of its own.
        /// </summary>
        internal ReadOnlyCheckConstraintsActionInfoAllowConstraintsCollection(List<IFieldConstraintInfo> inner)
          : base(inner)
        { }
    }

    #endregion

    #region Partial Class  |  ReadOnlyCheckConstraintsActionInfoDenyConstraintsCollection  |

    internal class ReadOnlyCheckConstraintsActionInfoDenyConstraintsCollection
      : ReadOnlyInfoCollection<IFieldConstraintInfo>, ICheckConstraintsActionInfoDenyConstraintsCollection
    {
        /// <summary>
        /// Same shape as the allow view, but it implements the deny-constraints interface.
        /// </summary>
        internal ReadOnlyCheckConstraintsActionInfoDenyConstraintsCollection(List<IFieldConstraintInfo> inner)
          : base(inner)
        { }
    }

    #endregion
}
