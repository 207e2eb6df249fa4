namespace DocumentationMaintenance.OleInterfaces
{
    /// <summary>
    /// The OLE interface of this name, as the HTML editor's host handler receives it. The
    /// handler only passes it on, so it declares no members.
    /// </summary>
    internal interface IOleInPlaceActiveObject
    {
    }
}
