/*
 * Newtonsoft.Json targets for the leaderboard-events response fetched by UDiscDataService. The
 * lowercase property names mirror the response's JSON keys. UDiscEventsResult is the root,
 * LeagueEvents holds three event lists, and each Event carries its Location. The tee and target
 * position classes give the course-layout shapes.
 */
using System;
using System.Collections.Generic;

namespace DiscLeague.App.Data.UDisc.Models
{
    /// <summary>
    /// The root object. Its single property holds the event lists under the "leagueEvents" key.
    /// </summary>
    public class UDiscEventsResult
    {
        public LeagueEvents leagueEvents { get; set; }
    }

    public class LeagueEvents
    {
        /// <summary>
        /// UDiscDataService maps all three lists: today's, past and upcoming events.
        /// </summary>
        public List<Event> eventsToday { get; set; }
        public List<Event> pastEvents { get; set; }
        public List<Event> upcomingEvents { get; set; }
    }

    /// <summary>
    /// UDiscDataService reads only courseName from this class.
    /// </summary>
    public class Location
    {
        public string id { get; set; }
        public string type { get; set; }
        public List<double> coordinates { get; set; }
        public string locationType { get; set; }
        public string courseId { get; set; }
        public string courseName { get; set; }
        public string courseShortId { get; set; }
        public string locationText { get; set; }
    }

    /// <summary>
    /// isTemporary is nullable here, so a JSON null binds. The non-nullable isTemporary on
    /// TeePosition cannot hold null.
    /// </summary>
    public class TargetPosition
    {
        public string targetPositionId { get; set; }
        public TargetType targetType { get; set; }
        public string status { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public List<TargetPositionLabel> targetPositionLabels { get; set; }
        public bool? isTemporary { get; set; }
    }

    public class TargetPositionLabel
    {
        public string targetPositionLabelId { get; set; }
        public string labelType { get; set; }
    }

    /// <summary>
    /// A target's type record. It nests the basket model under basketModel.
    /// </summary>
    public class TargetType
    {
        public string targetTypeId { get; set; }
        public string status { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public BasketModel basketModel { get; set; }
    }


    public class TeePad
    {
        public double latitude { get; set; }
        public double longitude { get; set; }
    }

    /// <summary>
    /// A tee position with its type, labels and free-text notes.
    /// </summary>
    public class TeePosition
    {
        public string teePositionId { get; set; }
        public TeeType teeType { get; set; }
        public string status { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public List<TeePositionLabel> teePositionLabels { get; set; }
        public string notes { get; set; }
        public bool isTemporary { get; set; }
        /// <summary>
        /// Typed as object, so a tee sign of any JSON shape, or null, binds without error.
        /// </summary>
        public object teeSign { get; set; }
    }

    public class TeePositionLabel
    {
        public string teePositionLabelId { get; set; }
        public string labelType { get; set; }
        public string name { get; set; }
    }

    public class TeeType
    {
        public string teeTypeId { get; set; }
        public string status { get; set; }
        public string teeType { get; set; }
    }
    /// <summary>
    /// UDiscDataService builds each UDiscEvent from this class's name, shortId, startDate and
    /// location.courseName.
    /// </summary>
    public class Event
    {
        public string _id { get; set; }
        public string shortId { get; set; }
        public string eventType { get; set; }
        public string name { get; set; }
        public string timezone { get; set; }
        public Location location { get; set; }
        public string coverPhotoUrl { get; set; }
        /// <summary>
        /// Newtonsoft parses the JSON date string into a DateTime here. UDiscEvent uses an
        /// EpochConverter instead.
        /// </summary>
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public string layoutName { get; set; }
    }


}
