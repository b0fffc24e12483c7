/*
 * Logs comma-joined arguments to the Unity console at a chosen severity and keeps the most recent
 * lines with a level prefix.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Util
{
	public class Debug : MonoBehaviour
	{
		private static List<string> mLines = new List<string>();

		private enum Level
		{
			DEBUG = 0,
			WARNING = 1,
			ERROR = 2
		}
		
		private static void LogString( Level lvl, string text )
		{
			// The check runs before the new line is added, so the list peaks at 11 entries. At 11
			// the oldest is dropped, and the new line brings the count back to 11.
			if ( mLines.Count > 10 )
				mLines.RemoveAt(0);
			
			string prefixd = null;
			
			switch ( lvl )
			{
			case Level.WARNING:
				UnityEngine.Debug.LogWarning( text );
				prefixd = "[W]";
				break;
				
			case Level.ERROR:
				UnityEngine.Debug.LogError( text );
				prefixd = "[E]";
				break;

			case Level.DEBUG:
			default:
				UnityEngine.Debug.Log( text );
				prefixd = "[D]";
				break;
			}
			
			mLines.Add( prefixd + text );
		}

		/// <summary>
		/// Joins each object's ToString with ", ": Log(1, "a") gives "1, a", stored as "[D]1, a".
		/// Calling with no arguments logs an empty string.
		/// </summary>
		private static void lvlLog( Level lvl, params object[] objs )
		{
			string s = string.Empty;
			for ( int i=0; i<objs.Length; ++i )
			{
				if ( i == 0 )
					s += objs[i].ToString();
				else
					s += ", " + objs[i].ToString();
			}
			
			LogString( lvl, s );
		}
		
		public static void LogError( params object[] objs )
		{
			lvlLog( Level.ERROR, objs );
		}
		
		public static void LogWarning( params object[] objs )
		{
			lvlLog( Level.WARNING, objs );
		}
		
		public static void Log( params object[] objs )
		{
			lvlLog( Level.DEBUG, objs );
		}
		
	}
};
