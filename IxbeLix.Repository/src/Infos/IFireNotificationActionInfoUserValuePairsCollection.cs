namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the UserValuePairs (NamedEvalValuePairInfo members).
    /// </summary>
    internal interface IFireNotificationActionInfoUserValuePairsCollection : IInfoCollection<INamedEvalValuePairInfo>
    {
    }
}
