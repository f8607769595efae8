/*
 * Plain entity with the same columns as Oplata85PostuplenieForm, kept in a separate table through
 * its own DbSet in DBModel, and linked to BuhSnkSprFolder by BuhSnkSprFolderId.
 */
namespace Models.Forms.Buhgalter.BuhSnkForms.NewBuhSnkForm;

/// <summary>
/// Трудозатраты (оплата) по форме.
/// </summary>
public class Oplata84_85
{
    public int Id { get; set; }
    public int BuhSnkSprFolderId { get; set; }
    public string FormNum { get; set; } = "";
    public int? OrganizationId { get; set; }
    public int? DepartmentId { get; set; }
    public int? DepartmentAdresId { get; set; }
    public decimal? MainZarplataCost { get; set; }
    public decimal? TravelCardCost { get; set; }
    public decimal? TripCost { get; set; }
    public decimal? SizCost { get; set; }
    public decimal? MedicineCost { get; set; }
    public decimal? SocialBenefitCost { get; set; }
}
