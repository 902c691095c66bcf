/*
 * Declares, under the Google Play Games and Google Play services namespaces, the types the
 * game-services code names. These are a progress-report delegate, result and callback interfaces,
 * a player-stats loading interface, enums for data source, gravity, leaderboards, video capture
 * and event visibility, and an events client interface. They are declarations only, with no
 * implementation.
 */
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using Com.Google.Android.Gms.Common.Api;
using Com.Google.Android.Gms.Games.Stats;
using GooglePlayGames.BasicApi.Events;

namespace GooglePlayGames {
	internal delegate void ReportProgress (string id, double progress, System.Action<bool> callback);
}

namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Status getStatus();
	}
}

namespace Com.Google.Android.Gms.Common.Api
{
	/// <summary>
	/// The constraint lets onResult rely on getStatus being available on any result it receives.
	/// </summary>
	public interface ResultCallback<R> where R : Com.Google.Android.Gms.Common.Api.Result
	{
		void onResult(R arg_Result_1);
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats
	{
		Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
	{
		PlayerStats getPlayerStats();
	}
}


namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// ReadCacheOrNetwork is 0, so it is the value of any DataSource left uninitialised.
	/// </summary>
	public enum DataSource
	{
		ReadCacheOrNetwork = 0,
		ReadNetworkOnly = 1
	}
}

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Members are bit patterns, so they combine with | (TOP | CENTER_HORIZONTAL is 0x31, 49). No
	/// member is 0, so default(Gravity) matches no name.
	/// </summary>
	public enum Gravity
	{
		TOP         = 0x30,  // 48
		BOTTOM      = 0x50,  // 80
		LEFT        = 0x03,  // 3
		RIGHT       = 0x05,  // 5
		CENTER_HORIZONTAL = 0x01,
	}
}

namespace GooglePlayGames.BasicApi
{
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Starts at 1, so default(LeaderboardCollection) is 0 and matches no member; set it
	/// explicitly.
	/// </summary>
	public enum LeaderboardCollection
	{
		Public = 1, Social = 2
	}
}

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Same as above: 0 is not a named start.
	/// </summary>
	public enum LeaderboardStart
	{
		TopScores = 1,
		PlayerCentered = 2
	}
}

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// 0 is not a named span, so an unset value matches nothing.
	/// </summary>
	public enum LeaderboardTimeSpan
	{
		Daily = 1, Weekly = 2, AllTime = 3
	}
}

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Unknown is -1, so an unset field defaults to File (0), not Unknown.
	/// </summary>
	public enum VideoCaptureMode
	{
		Unknown = -1,
		File = 0,
		Stream = 1
	}
}

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Named states start at 1 apart from Unknown, so 0 matches no member.
	/// </summary>
	public enum VideoCaptureOverlayState
	{
		Unknown = -1,
		Shown = 1,
		Started = 2,
		Stopped = 3,
		Dismissed = 4
	}
}

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// An unset field defaults to SD (0), not Unknown.
	/// </summary>
	public enum VideoQualityLevel
	{
		Unknown = -1,
		SD = 0,
		HD = 1,
		XHD = 2,
		FullHD = 3
	}
}

namespace GooglePlayGames.BasicApi.Events
{
	public enum EventVisibility
	{
		Hidden = 1,
		Revealed = 2
	}
}

namespace GooglePlayGames.BasicApi.Events
{
	/// <summary>
	/// The fetch methods return through callbacks carrying a ResponseStatus. IncrementEvent takes
	/// uint, so a negative step cannot be passed.
	/// </summary>
	public interface IEventsClient
	{
		void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);
		void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);
		void IncrementEvent(string eventId, uint stepsToIncrement);
	}
}
