namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the PassThroughParameters (NamedEvalValuePairInfo members).
    /// </summary>
    internal interface IDataContainerEvalInfoPassThroughParametersCollection : IInfoCollection<INamedEvalValuePairInfo>
    {
    }
}
