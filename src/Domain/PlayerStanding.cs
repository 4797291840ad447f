/*
 * A player's leaderboard row, with the points-per-round and rounds-to-playoffs figures derived
 * from it.
 */
using System;
using System.Net.Http;

namespace DiscLeague.App.Domain
{
    public class PlayerStanding
    {
        public string? Name { get; set; }
        public int? Points { get; set; }
        public int? Rounds { get; set; }
        public decimal PointsPerRound
        {
            get
            {
                // A null Points value, or null or non-positive Rounds, gives 0 rather than
                // dividing. Points 250 over Rounds 3 is 83.33, which rounds to 83.
                if(Points is null || Rounds.GetValueOrDefault() <= 0) return 0;

                return Math.Round((decimal)Points / (decimal)Rounds, 0, MidpointRounding.AwayFromZero);
            }
        }

        public decimal RoundsTillPlayoffs
        {
            get
            {
                var ppr = PointsPerRound;
                if (ppr is 0) return 0;
                // Rounds needed to reach 300 points at the current rate. 300 / 83 is 3.614, which
                // gives 3.6.
                return Math.Round(300m / ppr, 1, MidpointRounding.AwayFromZero);
            }
        }
        
        public int? Handicap { get; set; }
    }
}
