/*
 * The id and name of one custody role.
 */
namespace PlotLine.Models;

public sealed class CustodyRole
{
    public int CustodyRoleID { get; set; }
    public string RoleName { get; set; } = string.Empty;
}
