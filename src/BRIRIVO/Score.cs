/*
 * A serializable record of one gamertag's score and when it was set. Constructors without a date
 * stamp it with the current local time, and the copy constructor copies all three fields.
 */
using System;

namespace BRIRIVO
{
    [System.Serializable]
    public class Score
    {
        public String GamerTag;
        public int TopScore;
        public DateTime Date;

        public Score() { }

        public Score(String gamerTag, int score)
        {
            GamerTag = gamerTag;
            TopScore = score;
            Date = DateTime.Now;
        }

        public Score(String gamerTag, int score, DateTime dateTime)
        {
            GamerTag = gamerTag;
            TopScore = score;
            Date = dateTime;
        }

        public Score(Score score)
        {
            this.GamerTag = score.GamerTag;
            this.TopScore = score.TopScore;
            this.Date = score.Date;
        }
	    
    }
}
