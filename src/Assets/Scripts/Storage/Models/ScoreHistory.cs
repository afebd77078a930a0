/*
 * Plain data holding one score with its date and an Id.
 */
using System;

namespace Assets.Scripts.Storage.Models
{
    public class ScoreHistory
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public int Score { get; set; }
    }
}
