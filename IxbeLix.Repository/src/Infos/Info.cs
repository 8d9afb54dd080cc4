/*
 * The minimal contract: a settable integer InfoId.
 */
#pragma warning disable 1591  // Generated code
namespace IxbeLix.Repository.Infos
{
  interface Info
  {
    int InfoId { get; set; }
  }
}
#pragma warning restore 1591
