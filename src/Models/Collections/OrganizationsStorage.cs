namespace Models.Collections;

/// <summary>
/// Организации, загруженные главным окном.
/// </summary>
public class OrganizationsStorage
{
    public ObservableCollectionWithItemPropertyChanged<Reports> Collection { get; } = new();
}
