namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Expressions run when the value changes, in the order they were added.
    /// </summary>
    internal interface IValueInfoOnValueChangedActionsCollection : IInfoCollection<IEvalInfo>
    {
    }
}
