using System;

namespace Assets.Scripts.Storage.Models
{
    public class Challenge
    {
        /// <summary>
        /// A challenged friend can be challenged again once this much time has passed.
        /// </summary>
        public static readonly TimeSpan MininumChallengeInterval = TimeSpan.FromDays(1);

        public int Id { get; set; }
        public string FacebookId { get; set; }
        public DateTime Date { get; set; }
    }
}
