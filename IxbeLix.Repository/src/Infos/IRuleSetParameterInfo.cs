/*
 * A rule set parameter that carries an AutoCreate flag and the eval info tied to creating it when
 * it is null.
 */
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IRuleSetParameterInfo : ILogicInfo
    {
      bool AutoCreate { get; }
      IEvalInfo AutoCreateWhenNullEvalInfo { get; }

    }
}
#pragma warning restore 1591
