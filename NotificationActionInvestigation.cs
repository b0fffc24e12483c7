/// <summary>
/// Inherits every behavior of NotificationActionLeadType unchanged.
/// </summary>
public class NotificationActionInvestigation : NotificationActionLeadType
{
}
