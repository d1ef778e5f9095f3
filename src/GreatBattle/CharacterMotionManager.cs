/*
 * Maps a piece's motion names to clip file names and folders and plays them on a board piece view.
 * Player pieces look up a pair in a static table: the first clip is switched to with the callback,
 * and the second is started as an eternal loop only when it differs from the first. Enemy pieces
 * use only the two encounter names, taking a stand or encounter loop chosen by the view's kind.
 * Every path and file name comes from two private helpers keyed by bone and by whether the shared
 * battle motions are wanted, and the instance holds no state of its own.
 */
using System;
using System.Collections.Generic;

namespace GreatBattle
{
	/// <summary>
	/// Turns the board's motion names into animation clips for the pieces. Battle motions are
	/// the shared ones ("Bundle/Motion/&lt;bone&gt;_r", "&lt;bone&gt;_r-r_&lt;motion&gt;"), the board's own
	/// live under "Bundle/GreatBattle/Motion".
	/// </summary>
	public class CharacterMotionManager
	{
		/// <summary>
		/// Keys of the player table, which has an entry for each value; a value added here without
		/// an entry makes the dictionary lookup in PlayPlayerMotion throw KeyNotFoundException.
		/// </summary>
		public enum MotionName
		{
			NEUTRAL,
			NEUTRAL_TIRED,
			BURST_START,
			BURST_END,
			WALK_TIRED,
			VERY_TIRED_START,
			VERY_TIRED_END,
			MOVE_DUSH,
			MOVE_JUMP,
			MOVE_BACK,
			RAISE_TREASERE,
			RAISE_ITEM_START,
			RAISE_ITEM_END,
			RAISE_HAND_START,
			RAISE_HAND_END,
			ENCOUNT,
			ENCOUNT_IMMEDIATELY,
			WIN,
			LOSE,
			JOY_LARGE_START,
			JOY_LARGE_END,
			CLEAR_START,
			CLEAR_END,
		}

		/// <summary>
		/// Names of the shared battle clips; GetFileName puts the bone before them, so NEUTRAL with
		/// the human bone becomes "human_r-r_stand01".
		/// </summary>
		public static class Motion
		{
			public const string NEUTRAL = "stand01";
			public const string ENCOUNT02_P_PRE = "encount02_p_pre";
			public const string ENCOUNT02_P_LOOP = "encount02_p_loop";

			/// <summary>
			/// Rider names are used twice, once for the human bone and once for the horse bone, as
			/// PlayEnemyMotion shows.
			/// </summary>
			public static class Rider
			{
				public const string NEUTRAL = "ride_stand01";
				public const string SUMMON2 = "ride_summon02";
				public const string ENCOUNT01_P_PRE = "ride_encount01_p_pre";
				public const string ENCOUNT01_P_LOOP = "ride_encount01_p_loop";
			}

			public static class Shooter
			{
				public const string BOW_SUMMON2 = "bow_summon02";
				public const string BOW_ENCOUNT02_P_PRE = "bow_encount02_p_pre";
				public const string BOW_ENCOUNT02_P_LOOP = "bow_encount02_p_loop";
				public const string GUN_ENCOUNT01_P_PRE = "gun_encount01_p_pre";
				public const string GUN_ENCOUNT01_P_LOOP = "gun_encount01_p_loop";
			}

			public static class Spearman
			{
				public const string SUMMON2 = "lance_summon02";
				public const string ENCOUNT01_P_PRE = "lance_encount01_p_pre";
				public const string ENCOUNT01_P_LOOP = "lance_encount01_p_loop";
			}

			public static class Golem
			{
				public const string NEUTRAL = "golem_stand01";
				public const string SUMMON2 = "golem_summon02";
				public const string ENCOUNT01_P_PRE = "golem_encount01_p_pre";
				public const string ENCOUNT01_P_LOOP = "golem_encount01_p_loop";
			}

			/// <summary>
			/// true: the board's own motions of the player's piece; false: the shared battle
			/// motions the enemies use.
			/// </summary>
			public static List<string> GetHumanMotions(bool isBoardMotion)
			{
				// Collects both clips of each table entry and skips repeats, so a clip that many
				// entries loop into, such as "neutral01", appears once.
				if (isBoardMotion) {
					var ret = new List<string>();
					foreach (var pair in _playerMotions.Values) {
						if (!ret.Contains(pair[0])) ret.Add(pair[0]);
						if (!ret.Contains(pair[1])) ret.Add(pair[1]);
					}
					return ret;
				}
				// The rider and golem clips are not in this list; they come from their own
				// methods.
				return new List<string>() {
					NEUTRAL, ENCOUNT02_P_PRE, ENCOUNT02_P_LOOP,
					Shooter.BOW_SUMMON2, Shooter.BOW_ENCOUNT02_P_PRE, Shooter.BOW_ENCOUNT02_P_LOOP,
					Shooter.GUN_ENCOUNT01_P_PRE, Shooter.GUN_ENCOUNT01_P_LOOP,
					Spearman.SUMMON2, Spearman.ENCOUNT01_P_PRE, Spearman.ENCOUNT01_P_LOOP,
				};
			}

			public static List<string> GetRiderMotions()
			{
				return new List<string>() { Rider.NEUTRAL, Rider.SUMMON2, Rider.ENCOUNT01_P_PRE, Rider.ENCOUNT01_P_LOOP };
			}

			public static List<string> GetGolemMotions()
			{
				return new List<string>() { Golem.NEUTRAL, Golem.SUMMON2, Golem.ENCOUNT01_P_PRE, Golem.ENCOUNT01_P_LOOP };
			}
		}

		/// <summary>
		/// The player's clip for each name, then the loop that follows it.
		/// </summary>
		private static readonly Dictionary<MotionName, string[]> _playerMotions = new Dictionary<MotionName, string[]>() {
			{ MotionName.NEUTRAL, new[] { "neutral01", "neutral01" } },
			{ MotionName.NEUTRAL_TIRED, new[] { "neutral_tired01", "neutral_tired01" } },
			{ MotionName.BURST_START, new[] { "burst01_start", "burst01_loop" } },
			{ MotionName.BURST_END, new[] { "burst01_end", "neutral01" } },
			{ MotionName.WALK_TIRED, new[] { "walk_tired01", "walk_tired01" } },
			{ MotionName.VERY_TIRED_START, new[] { "very_tired01_start", "very_tired01_loop" } },
			{ MotionName.VERY_TIRED_END, new[] { "very_tired01_end", "neutral_tired01" } },
			{ MotionName.MOVE_DUSH, new[] { "move_dash01", "move_dash01" } },
			{ MotionName.MOVE_JUMP, new[] { "move_jump01", "neutral01" } },
			{ MotionName.MOVE_BACK, new[] { "move_back01", "neutral01" } },
			{ MotionName.RAISE_TREASERE, new[] { "raise_treasure01", "neutral01" } },
			{ MotionName.RAISE_ITEM_START, new[] { "raise_item01_start", "raise_item01_loop" } },
			{ MotionName.RAISE_ITEM_END, new[] { "raise_item01_end", "neutral01" } },
			{ MotionName.RAISE_HAND_START, new[] { "raise_hand01_start", "raise_hand01_loop" } },
			{ MotionName.RAISE_HAND_END, new[] { "raise_hand01_end", "neutral01" } },
			{ MotionName.ENCOUNT, new[] { "encount01_pre", "encount01_loop" } },
			{ MotionName.ENCOUNT_IMMEDIATELY, new[] { "encount01_loop", "encount01_loop" } },
			{ MotionName.WIN, new[] { "win01", "neutral01" } },
			{ MotionName.LOSE, new[] { "lose01", "neutral_tired01" } },
			{ MotionName.JOY_LARGE_START, new[] { "joy_large01_start", "joy_large01_loop" } },
			{ MotionName.JOY_LARGE_END, new[] { "joy_large01_end", "neutral01" } },
			{ MotionName.CLEAR_START, new[] { "clear01_start", "clear01_loop" } },
			{ MotionName.CLEAR_END, new[] { "clear01_end", "neutral01" } },
		};

		private static CharacterMotionManager _instance = null;

		private CharacterMotionManager()
		{
		}

		/// <summary>
		/// Creates the one instance on the first call; the private constructor leaves this as the
		/// only way to get it.
		/// </summary>
		public static CharacterMotionManager GetInstance()
		{
			if (_instance == null) {
				_instance = new CharacterMotionManager();
			}
			return _instance;
		}

		/// <summary>
		/// With true the folder is "Bundle/Motion/human_r"; with false it is the board's
		/// "Bundle/GreatBattle/Motion/human".
		/// </summary>
		public string GetHumanMotionPath(bool isBattleMotion)
		{
			return GetPath("human", isBattleMotion);
		}

		/// <summary>
		/// For example, "win01" with false gives "gbt_human_win01", and "stand01" with true gives
		/// "human_r-r_stand01".
		/// </summary>
		public string GetHumanMotionFileName(string motion, bool isBattleMotion)
		{
			return GetFileName("human", motion, isBattleMotion);
		}

		public string GetHorseMotionPath(bool isBattleMotion)
		{
			return GetPath("horse", isBattleMotion);
		}

		public string GetHorseMotionFileName(string motion, bool isBattleMotion)
		{
			return GetFileName("horse", motion, isBattleMotion);
		}

		public string GetGolemMotionPath(bool isBattleMotion)
		{
			return GetPath("golem", isBattleMotion);
		}

		public string GetGolemMotionFileName(string motion, bool isBattleMotion)
		{
			return GetFileName("golem", motion, isBattleMotion);
		}

		/// <summary>
		/// Plays the clip once and then its loop; callback runs at the clip's action event.
		/// </summary>
		public void PlayPlayerMotion(MotionName name, GreatBattlePieceView view, Action callback)
		{
			// With a null view nothing plays and the callback never runs.
			if (view == null) {
				return;
			}
			// For example, BURST_START gives "burst01_start" and then "burst01_loop", both board
			// clips under Bundle/GreatBattle/Motion/human.
			string[] clips = _playerMotions[name];
			string path = GetHumanMotionPath(false);
			// Only the first clip is given the callback.
			view.SwitchMotion(GetHumanMotionFileName(clips[0], false), path, null, null, callback);
			// When the loop equals the clip, as with NEUTRAL ("neutral01" twice), only the
			// SwitchMotion call is made.
			if (clips[1] != clips[0]) {
				view.PlayMotionEternally(GetHumanMotionFileName(clips[1], false), path);
			}
		}

		/// <summary>
		/// Enemies only stand or face the player, with the battle motions of their kind.
		/// </summary>
		public void PlayEnemyMotion(MotionName name, GreatBattlePieceView view)
		{
			if (view == null) {
				return;
			}
			// ENCOUNT and ENCOUNT_IMMEDIATELY both take the encounter loop with no pre clip, and
			// every other name takes the standing clip of the view's kind.
			bool encount = (name == MotionName.ENCOUNT || name == MotionName.ENCOUNT_IMMEDIATELY);
			string human = GetHumanMotionPath(true);
			// Rider is checked before golem, then shooter, then spearman, so a view that answers
			// true to more than one takes the first match.
			if (view.IsRider()) {
				string motion = encount ? Motion.Rider.ENCOUNT01_P_LOOP : Motion.Rider.NEUTRAL;
				// One motion name is built for both bones: for example, "human_r-r_ride_stand01"
				// in Bundle/Motion/human_r and "horse_r-r_ride_stand01" in Bundle/Motion/horse_r.
				view.SwitchMotionEternally(GetHumanMotionFileName(motion, true), human, GetHorseMotionFileName(motion, true), GetHorseMotionPath(true));
			}
			else if (view.IsGolem()) {
				string motion = encount ? Motion.Golem.ENCOUNT01_P_LOOP : Motion.Golem.NEUTRAL;
				view.SwitchMotionEternally(GetGolemMotionFileName(motion, true), GetGolemMotionPath(true));
			}
			else {
				// Plain humans, shooters and spearmen all stand with stand01; only an encounter
				// picks a clip by weapon, and a human that is neither shooter nor spearman uses
				// encount02_p_loop.
				string motion = Motion.NEUTRAL;
				if (encount) {
					if (view.IsShooter()) {
						// Bow views take the bow's encount02 loop, and other shooters take the
						// gun's encount01 loop.
						motion = view.IsBow() ? Motion.Shooter.BOW_ENCOUNT02_P_LOOP : Motion.Shooter.GUN_ENCOUNT01_P_LOOP;
					}
					else {
						motion = view.IsSpearman() ? Motion.Spearman.ENCOUNT01_P_LOOP : Motion.ENCOUNT02_P_LOOP;
					}
				}
				view.SwitchMotionEternally(GetHumanMotionFileName(motion, true), human);
			}
		}

		/// <summary>
		/// In this class's calls, bone is "human", "horse" or "golem".
		/// </summary>
		private string GetPath(string bone, bool isBattleMotion)
		{
			return isBattleMotion ? "Bundle/Motion/" + bone + "_r" : "Bundle/GreatBattle/Motion/" + bone;
		}

		private string GetFileName(string bone, string motion, bool isBattleMotion)
		{
			// Battle names join bone and motion with "_r-r_", and board names start with "gbt_":
			// for example, golem with "golem_stand01" gives "golem_r-r_golem_stand01".
			return (isBattleMotion ? bone + "_r-r_" : "gbt_" + bone + "_") + motion;
		}
	}
}
