/*
 * Holds a company's contact details as five strings, each starting empty rather than null.
 */
namespace Talneto.ControlX.Entities.ImportProjects;

public class AlbeDorCompanyInfo
{
    public string Name { get; set; } = string.Empty;

    public string Company { get; set; } = string.Empty;

    public string Address { get; set; } = string.Empty;

    public string Phone { get; set; } = string.Empty;

    public string Email { get; set; } = string.Empty;
}
