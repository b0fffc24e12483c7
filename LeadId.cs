/// <summary>
/// Identifiers of leads, with one value declared.
/// </summary>
public enum LeadId
{
    LEAD_MOST_VPS
}
