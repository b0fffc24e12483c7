/*
 * Maps each LeadId to its leaderboard name on the Galaxy service.
 */
using System.Collections.Generic;

public class LeaderboardData
{
	public static readonly Dictionary<LeadId, string> remoteIds =
		new Dictionary<LeadId, string>() {
			{LeadId.LEAD_MOST_VPS,		"LEAD_MOST_VPS"},
		};
}
