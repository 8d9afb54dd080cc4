namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Whether a member marked with EditorVisibleAttribute is shown in editors.
    /// </summary>
    internal enum EditorVisibleType
    {
        Visible,
        Hidden,
    }
}
