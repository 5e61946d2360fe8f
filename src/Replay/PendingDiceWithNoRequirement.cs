/*
 * Links a dice result that arrives without a requirement to a later result that has one, then
 * copies that requirement and its modifiers back onto the first result. CheckEntry skips excluded
 * actions and roll types, then either holds a result as pending or tests whether it matches the
 * pending one. Only one result is held at a time, and a newer one replaces it with an error
 * logged.
 */
using BB2Replayer.Database;
using BB2Replayer.Database.Types;
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Replay.Types;
using BB2Replayer.Utils;
using System;
using PlayerID = System.Int32;
using TeamID = System.Int32;

namespace BB2Replayer.Replay
{
	class PendingDiceWithNoRequirement
	{
		BoardActionResult pendingRes = null;
		int eventsSinceCreated = 0;
		const int maxEvents = 5;

		public void CheckEntry(EventBoardAction entry)
		{
			if (entry.ActionType == BoardActionType.KickOff || entry.ActionType == BoardActionType.Bounce
				|| entry.ActionType == BoardActionType.NumberOfFans
				|| entry.ActionType == BoardActionType.Weather
				|| entry.ActionType == BoardActionType.Referee
				|| entry.ActionType == BoardActionType.Block
				|| entry.ActionType == BoardActionType.MultipleBlock
				|| entry.ActionType == BoardActionType.Blitz
				)
				return;

			foreach (var res in entry.results)
			{
				if (res.RollType == RollType.Injury
				|| res.RollType == RollType.Casualty
				|| res.RollType == RollType.Scatter
				|| res.RollType == RollType.ThrowTeamMateScatter
				|| (res.RollType == RollType.BallAndChain && entry.ActionType == BoardActionType.BallAndChainMove)
				|| res.RollType == RollType.DivingTackleUsed
				|| res.RollType == RollType.PilingOnInjury
				|| res.RollType == RollType.BothDownBlock
				|| res.RollType == RollType.StumbleDodge
				)
					continue;

				bool createPending = false;
				// A result is held only when it has no requirement yet, the coach had dice to
				// choose from, and the skill check allows it.
				if (res.Requirement <= 0 && res.CoachChoices.ListDices.Count > 0)
				{
					createPending = DoesSkillImplyPending(res);
				}

				if (createPending)
					SetPendingResult(res);
				else
					UseThisResult(res);
			}
		}

		/// <summary>
		/// Returns false only for a recorded skill use that failed. No skill use, or a skill use
		/// that succeeded, lets the result be held.
		/// </summary>
		private bool DoesSkillImplyPending(BoardActionResult res)
		{
			if (EventBoardAction.PlayerUsesSkill(res, out PlayerParser ingame, out SkillType skillUsed, out bool succeeded))
			{
				if (succeeded)
				{
					return true;
				}
				return false;
			}
			return true;
		}

		private void SetPendingResult(BoardActionResult other)
		{
			if (pendingRes != null)
			{
				pendingRes.Parent.AddError("Forcing expiration of old pending result to replace it with new one");
				pendingRes.Parent.AddError(String.Format(" Old: {0,3} {1,10} {2,10}",
					pendingRes.Parent.MatchPlayerId,
					pendingRes.Parent.ActionType,
					pendingRes.RollType));
				pendingRes.Parent.AddError(String.Format(" New: {0,3} {1,10} {2,10}",
					other.Parent.MatchPlayerId,
					other.Parent.ActionType,
					other.RollType));
			}

			pendingRes = other;
			eventsSinceCreated = 0;
		}

		private bool UseThisResult(BoardActionResult other)
		{
			if (pendingRes == null)
				return false;

			// A match needs a positive requirement from the same match player and roll type. The
			// pending result then takes the requirement and modifiers, and the slot is cleared.
			if (other.Requirement > 0
				&& pendingRes.Parent.MatchPlayerId == other.Parent.MatchPlayerId
				&& pendingRes.RollType == other.RollType
				)
			{
				pendingRes.Requirement = other.Requirement;
				pendingRes.ListModifiers = other.ListModifiers;
				pendingRes = null;
				eventsSinceCreated = 0;
				return true;
			}

			// Each result that does not match counts toward expiry. With maxEvents at 5, the fifth
			// miss logs an error and drops the pending result.
			eventsSinceCreated++;
			if (eventsSinceCreated >= maxEvents)
			{
				pendingRes.Parent.AddError("Failed to find Requirement for Dices in action " + pendingRes.Parent.ActionType.ToString() + ", rolltype " + pendingRes.RollType.ToString());
				pendingRes = null;
				return false;
			}
			return false;
		}

	}
}
