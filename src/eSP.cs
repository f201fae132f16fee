/// <summary>
/// Stored procedures that DbMsSQL can run; each member's name is sent as the procedure name.
/// </summary>
public enum eSP
{
    COUNT_SET,
    WORKORDER_SET,
    WORKORDER_GET,
    WORKORDER_DEL
}
