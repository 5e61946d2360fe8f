/*
 * Turns a player's raw name into a display name. A player type labelled "Star Player" yields its
 * description. A name still holding a PLAYERTYPE_ or PLAYER_NAME token yields "Mercenary" plus the
 * type label. Any other name is returned as given.
 */
using BB2Replayer.Database.Types;
using BB2Replayer.Utils;
using System;
using System.Linq;

namespace BB2Replayer.Replay
{
	class Mercenaries
	{
		public static string GetParsedName(PlayerType playerType, string name)
		{
			string out_name;
			// The star check runs first, so a star player with a placeholder name still gets its
			// description.
			if (LookUpStarPlayer(playerType, out out_name))
				return out_name;
			if (LookUpMercenary(playerType, name, out out_name))
				return out_name;
			return name;
		}

		public static bool IsStarPlayer(PlayerType playerType)
		{
			string out_name;
			if (LookUpStarPlayer(playerType, out out_name))
				return true;
			return false;
		}

		static bool LookUpStarPlayer(PlayerType playerType, out string name)
		{
			if (playerType.GetLabel() == "Star Player")
			{
				name = playerType.GetDescription();
				return true;
			}
			name = "NOT A STAR PLAYER";
			return false;
		}

		static bool LookUpMercenary(PlayerType playerType, string in_name, out string out_name)
		{
			if (in_name.Contains("PLAYERTYPE_") || in_name.Contains("PLAYER_NAME"))
			{
				out_name = "Mercenary " + playerType.GetLabel();
				return true;
			}
			out_name = "NOT A MERCENARY";
			return false;
		}
	}
}
