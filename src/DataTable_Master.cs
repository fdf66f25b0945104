/*
 * Turns challenge master rows from JSON or API arrays into ChallengeInfo objects kept in one
 * table, split by Category into permanent, daily and event entries. Each ChallengeInfo copies its
 * row and packs the five params and three reward ids into arrays. It also parses its start and end
 * dates and allocates a Progress holding the user's clear, received and progress values.
 * ChallengeDatabase loads or partially replaces the table, then runs setupChallenge or setupEvent
 * from a start index to finish and categorize the new entries. The query methods filter that table
 * by Category, so a setup call must come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ChallengeInfo
{
	// From Master.
	public Int32     challenge_id;
	public Int32     challenge_event_type_id;
	public Int32     prev_challenge_id;
	public String    description;
	public ChallengePeriod challenge_period;
	public ChallengeWeekId  day_of_week;
	public ChallengeTypeId   challenge_type;
	public ChallengeRangeId challenge_range;
	public String    op_date;
	public String    ed_date;
	public Int64     param1;
	public Int64     param2;
	public Int64     param3;
	public Int64     param4;
	public Int64     param5;
	public Int64[]   Param;
	public Int32     reward_management_id1;
	public Int32     reward_management_id2;
	public Int32     reward_management_id3;
	public Int32[]   RewardId;

	// Progress.
	public Progress  progress;

	// Constructor.
	public ChallengeInfo(WebApiManager.M_Challenge m_challenge)
	{
		this.challenge_id             = m_challenge.challenge_id;
		this.challenge_period     = m_challenge.challenge_period;
		this.prev_challenge_id        = m_challenge.prev_challenge_id;
		this.description              = m_challenge.description;
		this.day_of_week              = m_challenge.day_of_week;
		this.challenge_range          = m_challenge.challenge_range;
		this.challenge_type           = m_challenge.challenge_type;
		this.param1                   = m_challenge.param1;
		this.param2                   = m_challenge.param2;
		this.param3                   = m_challenge.param3;
		this.param4                   = m_challenge.param4;
		this.param5                   = m_challenge.param5;
		this.reward_management_id1    = m_challenge.reward_management_id1;
		this.reward_management_id2    = m_challenge.reward_management_id2;
		this.reward_management_id3    = m_challenge.reward_management_id3;
		this.op_date                  = m_challenge.op_date;
		this.ed_date                  = m_challenge.ed_date;

		// ConvertParam has to come before SetupProgress, which sizes progress.param from
		// Param.Length; the row's progress value then goes into slot 0 of that five-slot array.
		this.ConvertParam();
		this.SetupProgress();
		this.progress.clear = m_challenge.clear_flag;
		this.progress.received = m_challenge.get_flag;
		this.progress.param [0] = m_challenge.progress;
	}

	/// <summary>
	/// Same mapping for event rows, with the event id stored as challenge_id; challenge_period and
	/// day_of_week are not set here and keep their default values.
	/// </summary>
	public ChallengeInfo(WebApiManager.M_ChallengeEvent m_challenge_event)
	{
		this.challenge_id             = m_challenge_event.challenge_event_id;
		this.challenge_event_type_id  =  m_challenge_event.challenge_event_type_id;
		this.prev_challenge_id        = m_challenge_event.prev_challenge_event_id;
		this.description              = m_challenge_event.description;
		this.challenge_range          = m_challenge_event.challenge_range;
		this.challenge_type           = m_challenge_event.challenge_type;
		this.param1                   = m_challenge_event.param1;
		this.param2                   = m_challenge_event.param2;
		this.param3                   = m_challenge_event.param3;
		this.param4                   = m_challenge_event.param4;
		this.param5                   = m_challenge_event.param5;
		this.reward_management_id1    = m_challenge_event.reward_management_id1;
		this.reward_management_id2    = m_challenge_event.reward_management_id2;
		this.reward_management_id3    = m_challenge_event.reward_management_id3;
		this.op_date                  = m_challenge_event.op_date;
		this.ed_date                  = m_challenge_event.ed_date;

		this.ConvertParam();
		this.SetupProgress();
		this.progress.clear = m_challenge_event.clear_flag;
		this.progress.received = m_challenge_event.get_flag;
		this.progress.param [0] = m_challenge_event.progress;
	}

	// Functions.
	public Int32 Id { get { return challenge_id; } }
	public String Desc { get { return description; } }
	public ChallengeWeekId DayOfWeek { get { return day_of_week; } }
	public ChallengeTypeId Type { get { return challenge_type; } }
	public ChallengeRangeId Range { get { return challenge_range; } }
	/// <summary>
	/// These stay unset until ConvertTime runs, which the database setup loops do for every entry
	/// they process.
	/// </summary>
	public DateTime StartTime { get; private set; }
	public DateTime EndTime { get; private set; }

	/// <summary>
	/// DateTime.Parse throws on a null or unparsable op_date or ed_date, and it reads the strings
	/// using the current culture's date format.
	/// </summary>
	public void ConvertTime()
	{
		this.StartTime = DateTime.Parse(this.op_date);
		this.EndTime = DateTime.Parse(this.ed_date);
	}

	/// <summary>
	/// Builds Param only while it is null, so later calls keep the existing array even if param1 to
	/// param5 have changed since.
	/// </summary>
	public void ConvertParam()
	{
		if (this.Param == null)
		{
			this.Param = new Int64[5];
			this.Param[0] = this.param1;
			this.Param[1] = this.param2;
			this.Param[2] = this.param3;
			this.Param[3] = this.param4;
			this.Param[4] = this.param5;
		}
	}

	/// <summary>
	/// Same once-only packing for the three reward ids.
	/// </summary>
	public void ConvertRewardId()
	{
		if (this.RewardId == null)
		{
			this.RewardId = new Int32[3];
			this.RewardId[0] = this.reward_management_id1;
			this.RewardId[1] = this.reward_management_id2;
			this.RewardId[2] = this.reward_management_id3;
		}
	}

	public ChallengeCategory Category { get; set; }

	/// <summary>
	/// Creates progress once, with one slot per Param entry; Param must already be set, or
	/// Param.Length throws.
	/// </summary>
	public void SetupProgress()
	{
		if (progress == null)
		{
			progress = new Progress();
			progress.param = new Int64 [this.Param.Length];
		}
	}

	/// <summary>
	/// Zeroes only the slot indexed by ChallengeProgressParamType.Default; clear and received stay
	/// as they were.
	/// </summary>
	public void ResetProgress()
	{
		progress.param [(int)ChallengeProgressParamType.Default] = 0;
	}

	// Class.
	public class Progress
	{
		// From Master.
		public Int64[] param;

		// From User.
		public Boolean clear;
		public Boolean received;
	}
}

public class ChallengeDatabase
{
	// Classes.
	[Serializable]
	public class challenge
	{
		public ChallengeInfo[] info;
	}

	// Variables.
	challenge challengeTable;

	// Functions.
	public void SetupChallenge(string json, bool _add = false)
	{
		// Replaces the whole table with the parsed array, json being a JSON array of challenge
		// rows, and processes every entry as a regular challenge.
		this.challengeTable = JsonUtility.FromJson<challenge>("{ \"info\": " + json + "}");
		this.setupChallenge (0);
	}

	/// <summary>
	/// Appends event rows to an existing table and processes only the appended part, so earlier
	/// entries keep their category. With no table yet, it creates one from json alone.
	/// </summary>
	public void SetupEvent(string json)
	{
		if (this.challengeTable != null)
		{
			challenge additional = JsonUtility.FromJson<challenge>("{ \"info\": " + json + "}");

			// Example: 10 existing and 4 new entries resize the array to 14, copy the new ones
			// into indexes 10 to 13, and setupEvent starts at 10.
			int from = this.challengeTable.info.Length;
			int number = additional.info.Length;
			Array.Resize(ref this.challengeTable.info, from + number);
			Array.Copy(additional.info, 0, this.challengeTable.info, from, number);
			this.setupEvent(from);
		}
		else
		{
			this.challengeTable = JsonUtility.FromJson<challenge>("{ \"info\": " + json + "}");
			this.setupEvent (0);
		}
	}

	/// <summary>
	/// Replaces the whole table with one ChallengeInfo per API row; a null or empty list returns
	/// false and leaves the current table untouched.
	/// </summary>
	public Boolean SetupChallenge(WebApiManager.M_Challenge[] m_challenge_list)
	{
		if (m_challenge_list != null && m_challenge_list.Length > 0)
		{
			this.challengeTable = new challenge ();

			Int32 length = m_challenge_list.Length;
			this.challengeTable.info = new ChallengeInfo [length];

			for (Int32 i = 0; i < length; ++i)
			{
				this.challengeTable.info [i] = new ChallengeInfo (m_challenge_list [i]);
			}

			this.setupChallenge (0);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Drops the entries whose Category equals category, appends the new rows, and processes the
	/// table; a null or empty list returns false with no change. The new rows get their Category
	/// from challenge_period inside setupChallenge, not from the category argument.
	/// </summary>
	public Boolean SetupChallenge(WebApiManager.M_Challenge[] m_challenge_list, ChallengeCategory category)
	{
		if (m_challenge_list != null && m_challenge_list.Length > 0)
		{
			Int32 length = m_challenge_list.Length;

			// 常設以外も取得した時は、本メソッドを再コールするため、このチェックを行う
			if (this.challengeTable != null)
			{
				// Example: 8 entries of which 3 match category leave 5, so the new rows start at
				// index 5.
				List<ChallengeInfo> challengeList = new List<ChallengeInfo>(Array.FindAll(
					challengeTable.info,
					delegate (ChallengeInfo c)
					{
						return c.Category != category;
					}
					)
                );

				//どこから要素を追加するか判定
				int index = challengeList.Count;

				for (int i = 0; i < length; ++i)
				{
					challengeList.Add(new ChallengeInfo(m_challenge_list[i]));
				}
				this.challengeTable.info = challengeList.ToArray();

				//追加
				this.setupChallenge(index);
			}
			// 常設初期値
			else
			{
				this.challengeTable = new challenge();
				this.challengeTable.info = new ChallengeInfo[length];

				for (int i = 0; i < length; ++i)
				{
					this.challengeTable.info[i] = new ChallengeInfo(m_challenge_list[i]);
				}
			}
			// This pass covers the whole table, including entries kept from earlier calls.
			// ConvertTime parses their dates again, and Category is reassigned wherever
			// challenge_period matches a case. Param, RewardId and progress survive because they
			// are only built when null.
			this.setupChallenge(0);

			return true;
        }

        return false;
	}

	/// <summary>
	/// Replaces all current Event entries with the new rows, keeps every other entry in place, and
	/// marks the new rows as events; a null or empty list returns false.
	/// </summary>
	public Boolean SetupEvent(WebApiManager.M_ChallengeEvent[] m_challenge_event_list)
	{
		if (m_challenge_event_list != null && m_challenge_event_list.Length > 0)
		{
			Int32 length = m_challenge_event_list.Length;

			int index = 0;
			//イベント情報が既に取得されているか
			if (this.challengeTable != null)
			{
                List<ChallengeInfo> challengeList = new List<ChallengeInfo>(Array.FindAll(
					challengeTable.info,
					delegate (ChallengeInfo c)
					{
						return c.Category != ChallengeCategory.Event;
					}
                    )
                );

				index = challengeList.Count;

				for (int i = 0; i < length; ++i)
				{
					challengeList.Add(new ChallengeInfo(m_challenge_event_list[i]));
				}
				this.challengeTable.info = challengeList.ToArray();
				setupEvent(index);
			}
			else
			{
				this.challengeTable = new challenge();
				this.challengeTable.info = new ChallengeInfo[length];

				for (int i = 0; i < length; ++i)
				{					
					this.challengeTable.info[i] = new ChallengeInfo(m_challenge_event_list[i]);
				}
				setupEvent(index);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Finishes entries from st to the end: parses dates, builds the param and reward arrays, sets
	/// Category from challenge_period, then creates progress. Weekly and Daily both map to the
	/// Daily category; a period matching neither case leaves Category as it was.
	/// </summary>
	void setupChallenge(int st)
	{
		for (var i = st; i < this.challengeTable.info.Length; ++i)
		{
			var info = this.challengeTable.info[i];
			info.ConvertTime();
			info.ConvertParam();
			info.ConvertRewardId ();

			switch (info.challenge_period)   // ここはペリオドなので条件が２つに別れます。
			{
			case ChallengePeriod.Permanent:
				info.Category = ChallengeCategory.Permanent;
				break;
			case ChallengePeriod.Weekly:
			case ChallengePeriod.Daily:
				info.Category = ChallengeCategory.Daily;
				break;
			}
			info.SetupProgress();
		}
	}

	/// <summary>
	/// Same finishing steps as setupChallenge, but every entry from st onward is marked Event
	/// regardless of its period.
	/// </summary>
	void setupEvent(int st)
	{
		for (var i = st; i < this.challengeTable.info.Length; ++i)
		{
			var info = this.challengeTable.info[i];
			info.ConvertTime();
			info.ConvertParam();
			info.ConvertRewardId ();
			info.Category = ChallengeCategory.Event;
			info.SetupProgress();
		}
	}

	// Functions.
	public ChallengeInfo[] GetAllChallenges()
	{
		// Returns the stored array itself, so changes to its elements are seen by the database.
		return this.challengeTable.info;
	}

	public ChallengeInfo[] GetEventChallenges(Boolean today = false)
	{
		if (today)
		{
			DateTime now = AppClient.CurrentDateTime;
			// Both bounds are exclusive: with StartTime 10:00 and EndTime 12:00, an entry is
			// returned at 11:00 but not at exactly 10:00 or 12:00.
			return Array.FindAll(this.challengeTable.info, c => c.Category == ChallengeCategory.Event && (now - c.StartTime).TotalMilliseconds > 0.0 && (c.EndTime - now).TotalMilliseconds > 0.0);
		}
		else {
			return Array.FindAll (this.challengeTable.info, c => c.Category == ChallengeCategory.Event);
		}
	}

	public ChallengeInfo[] GetDailyChallenges(Boolean today = false)
	{
		// Matches on Category alone, so entries whose period is Weekly or Daily are both returned.
		return Array.FindAll(this.challengeTable.info, c => c.Category == ChallengeCategory.Daily);
	}

	public ChallengeInfo[] GetPermanentChallenges()
	{
		return Array.FindAll(this.challengeTable.info, c => c.Category == ChallengeCategory.Permanent);
	}
}
