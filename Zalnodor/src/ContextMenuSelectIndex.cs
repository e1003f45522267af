namespace Zalnodor
{
    /// <summary>
    /// Which web search a context menu item of the album select list asks for.
    /// </summary>
    public enum ContextMenuSelectIndex
    {
        Wikipedia,
        Amazon
    }
}
