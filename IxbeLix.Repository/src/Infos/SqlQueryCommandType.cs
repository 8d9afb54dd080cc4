#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Values start at 1, so a default of zero matches none of these members.
    /// </summary>
    internal enum SqlQueryCommandType
    {
      /// <summary>
      /// Returns a single value.
      /// </summary>
      SelectValue = 1,

      /// <summary>
      /// Returns one or more rows as a data collection.
      /// </summary>
      SelectRows = 2,

      /// <summary>
      /// Executes the command (no values are returned).
      /// </summary>
      Execute = 3,
    }
}
#pragma warning restore 1591
