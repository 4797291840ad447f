/*
 * Defines a tree of plain data classes for one leaderboard result. The root holds a layout,
 * league, event listing and a list of round entries, and each entry carries per-hole scores with
 * their throws plus round statistics split into a summary and per-hole stats. C1, Putting, Gir and
 * RoundStats.Scramble are reused at both summary and hole level, so changing one changes both.
 */
using System;
using System.Collections.Generic;

namespace DiscLeague.App.Data.UDisc.Models;

/// <summary>
/// roundEntryResults is the only collection at this level; layout, league and eventListing are
/// single objects that stay null if never set.
/// </summary>
public class UDiscLeaderboardResult
{
    public string type { get; set; }
    public List<RoundEntryResult> roundEntryResults { get; set; }
    public Layout layout { get; set; }
    public League league { get; set; }
    public EventListing eventListing { get; set; }
}

public class BasketModel
{
    public string basketModelId { get; set; }
    public string name { get; set; }
    public string manufacturer { get; set; }
}

/// <summary>
/// Mixes int counts with bool flags; a field never assigned reads 0 or false, which cannot be told
/// apart from a real zero or false.
/// </summary>
public class C1
{
    public int attempts { get; set; }
    public int made { get; set; }
    public int percent { get; set; }
    public int c1Attempts { get; set; }
    public int c1xAttempts { get; set; }
    public bool c1Made { get; set; }
    public bool c1xMade { get; set; }
}

public class Putting
{
    public int percent { get; set; }
    public int attempts { get; set; }
    public bool made { get; set; }
}

public class Driving
{
    public string landingZone { get; set; }
    public int fairwayHits { get; set; }
    public int fairwayHitsPossible { get; set; }
}

public class EventListing
{
    public string _id { get; set; }
    public string shortId { get; set; }
    /// <summary>
    /// legacyEventId and registration are typed object, so their shape is not fixed here; readers
    /// must check the runtime type, and they are null when unset.
    /// </summary>
    public object legacyEventId { get; set; }
    public string leagueId { get; set; }
    public string name { get; set; }
    public string timezone { get; set; }
    public List<Location> locations { get; set; }
    public object registration { get; set; }
}

public class Fairway
{
    public int attempts { get; set; }
    public bool made { get; set; }
    public int percent { get; set; }
}

/// <summary>
/// missed is bool?, so an absent value stays null, unlike the plain bool and int fields elsewhere
/// that fall back to false or 0.
/// </summary>
public class Gir
{
    public C1 c1 { get; set; }
    public Putting c2 { get; set; }
    public string landingZone { get; set; }
    public bool? missed { get; set; }
}

public class Hole
{
    public string holeId { get; set; }
    public string name { get; set; }
    public int par { get; set; }
    public double distance { get; set; }
    public string notes { get; set; }
}

/// <summary>
/// relativeScore is stored separately and is not computed from score and penalty here, so nothing
/// keeps the three consistent.
/// </summary>
public class HoleScore
{
    public string type { get; set; }
    public int penalty { get; set; }
    public int relativeScore { get; set; }
    public int score { get; set; }
    public List<Throw> throws { get; set; }
}

/// <summary>
/// Hole data appears twice, in the holes list and in the parallel names and pars lists; nothing
/// here ties their lengths or order together.
/// </summary>
public class Layout
{
    public string _id { get; set; }
    public int layoutId { get; set; }
    public int courseId { get; set; }
    public string type { get; set; }
    public string name { get; set; }
    public string details { get; set; }
    public string notes { get; set; }
    public string status { get; set; }
    public bool hasMap { get; set; }
    public List<Hole> holes { get; set; }
    public bool isTemporary { get; set; }
    public bool isLocked { get; set; }
    public bool isEliteSeries { get; set; }
    public int sortIndex { get; set; }
    public bool areLayoutSelectionsValid { get; set; }
    /// <summary>
    /// These are non-nullable DateTime values, so when unset they read DateTime.MinValue rather
    /// than null.
    /// </summary>
    public DateTime _created_at { get; set; }
    public DateTime _updated_at { get; set; }
    public bool isActive { get; set; }
    public List<string> names { get; set; }
    public List<int> pars { get; set; }
    public string difficultyBin { get; set; }
    public string lengthBin { get; set; }
    public string technicalityBin { get; set; }
}

public class League
{
    public string _id { get; set; }
    public string slug { get; set; }
}

public class MadeFrom
{
    public double distance { get; set; }
}

public class Penalties
{
    public int ob { get; set; }
}

/// <summary>
/// Event-level figures (eventScore, relativeEventScore) sit beside round-level ones
/// (currentRoundScore, relativeRoundScore, roundScores), and none of them is derived from
/// holeScores here.
/// </summary>
public class RoundEntryResult
{
    public string _id { get; set; }
    public object bagTagAfter { get; set; }
    public int cardSortOrder { get; set; }
    public string checksum { get; set; }
    public string courseLayoutId { get; set; }
    public int currentRoundScore { get; set; }
    public object cutInfo { get; set; }
    public string division { get; set; }
    public object dnfInfo { get; set; }
    public string eventCardId { get; set; }
    public string eventEntryId { get; set; }
    public int eventEntryIndex { get; set; }
    public string eventEntryState { get; set; }
    public string eventListingId { get; set; }
    public string eventPoolId { get; set; }
    public string eventRegistrantId { get; set; }
    public string eventRoundId { get; set; }
    public int eventScore { get; set; }
    public object flagIso { get; set; }
    public List<HoleScore> holeScores { get; set; }
    public bool isComplete { get; set; }
    public object legacyPayout { get; set; }
    public string name { get; set; }
    public object previousRanking { get; set; }
    public int ranking { get; set; }
    public bool rankingIsTie { get; set; }
    public bool registrantHasMultipleEventEntries { get; set; }
    public int relativeEventScore { get; set; }
    public int relativeRoundScore { get; set; }
    public int roundIndex { get; set; }
    public object roundPenalty { get; set; }
    public List<int> roundScores { get; set; }
    public RoundStats roundStats { get; set; }
    public DateTime scorecardEntryUpdatedAt { get; set; }
    public int startingHoleIndex { get; set; }
    /// <summary>
    /// The only nullable number in this class, so a missing adjustment reads null rather than 0.
    /// </summary>
    public int? startingScoreAdjustment { get; set; }
    public DateTime teeTime { get; set; }
    public int thruHoleCount { get; set; }
    public object tiebreakPosition { get; set; }
    public DateTime updatedAt { get; set; }
}

/// <summary>
/// RoundSummary, HoleStat and Scramble are nested, so outside this class they are written as
/// RoundStats.Scramble and so on; HoleStat has no hole id, so only list position links an entry in
/// holeStats to a hole.
/// </summary>
public class RoundStats
{
    public RoundSummary roundSummary { get; set; }
    public List<HoleStat> holeStats { get; set; }

    public class RoundSummary
    {
        public Fairway fairway { get; set; }
        public Gir gir { get; set; }
        public Putting c1Putting { get; set; }
        public Putting c1xPutting { get; set; }
        public Putting c2Putting { get; set; }
        public Scramble scramble { get; set; }
        public Penalties penalties { get; set; }
        public ThrowInDistance throwInDistance { get; set; }
    }

    public class HoleStat
    {
        public Driving driving { get; set; }
        public Gir gir { get; set; }
        public Scramble scramble { get; set; }
        public C1 c1 { get; set; }
        public Putting c2 { get; set; }
        /// <summary>
        /// penalty is typed object here, unlike the int-based Penalties type used in the summary.
        /// </summary>
        public object penalty { get; set; }
        public MadeFrom madeFrom { get; set; }
    }

    public class Scramble
    {
        public int attempts { get; set; }
        public int made { get; set; }
        public int percent { get; set; }
        public string result { get; set; }
    }
}

/// <summary>
/// distance is double?, so a throw with no recorded distance stays null instead of 0.
/// </summary>
public class Throw
{
    public string landingZone { get; set; }
    public double? distance { get; set; }
}

public class ThrowInDistance
{
    public double average { get; set; }
    /// <summary>
    /// The @ prefix is needed because long is a C# keyword; the property's name is still long.
    /// </summary>
    public double @long { get; set; }
}
