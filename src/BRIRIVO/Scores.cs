/*
 * Keeps a world table and a friends table of up to 100 scores each, plus a list of the five most
 * recent scores. A new score enters a table if it beats any entry. An existing entry for the same
 * gamertag is replaced only by a higher score. Each table is then re-sorted by score and then by
 * newest date, and cut to maxRecords. Scores reached through the string overload of IsHighScore
 * are broadcast to the network session through SendHiScore. IsHighScore(Score) only updates the
 * tables locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace BRIRIVO
{
    public class Scores
    {
        /// <summary>
        /// maxRecords caps both tables. The constructor fills every slot with an "Empty " entry
        /// scoring 0, so any positive score qualifies until the table fills with real scores.
        /// </summary>
        const int maxRecords = 100;
        private Score[] worldTop;
        private List<Score> recentList;

        public Score[] TopScores
        {
            set { worldTop = value; }
            get { return worldTop; }
        }

        public Score[] TopFriendScores { get; set; }

        /// <summary>
        /// Both accessors copy the collection: the getter returns a new array, and the setter
        /// builds a new list. Changing the returned array does not change the stored list.
        /// </summary>
        public Score[] RecentList
        {
            set { recentList = value.ToList(); }
            get { return recentList.ToArray(); }
        }

        public Scores()
        {
            worldTop = new Score[maxRecords];
            recentList = new List<Score>();
            for (int i = 0; i < worldTop.Length; i++)
            {
                worldTop[i] = new Score("Empty ", 0);
            }

            this.TopFriendScores = new Score[maxRecords];
            for (int i = 0; i < TopFriendScores.Length; i++)
            {
                TopFriendScores[i] = new Score("Empty ", 0);
            }
        }

        /// <summary>
        /// A score qualifies when any stored entry is lower, wherever it sits. If the gamertag
        /// already has an entry, only a higher score replaces the first matching entry. A lower or
        /// equal score adds nothing, but the table is still re-sorted and truncated.
        /// </summary>
        public void IsFriendHighScore(string gamerTag, int score)
        {
            int place = -1;
            for (int i = 0; i < this.TopFriendScores.Length; i++)
            {
                if (this.TopFriendScores[i].TopScore < score)
                {
                    place = i;
                    break;
                }
            }

            if (place > -1)
            {
                // tmp holds the same Score references as the array, so tmp.Remove(s) below finds s
                // by reference.
                List<Score> tmp = this.TopFriendScores.OrderByDescending(x => x.TopScore).ToList();

                if (this.TopFriendScores.Where(x => x.GamerTag == gamerTag).Count() > 0)
                {
                    Score s = this.TopFriendScores.Where(x => x.GamerTag == gamerTag).First();
                    if(s.TopScore < score)
                    {
                        tmp.Remove(s);
                        var gs = new Score(gamerTag, score);
                        tmp.Add(gs);
                        SendHiScore(gs);
                    }
                }
                else
                {
                    var gs = new Score(gamerTag, score);
                    tmp.Add(gs);
                    SendHiScore(gs);
                }

                // Ties go to the newer date. A new score equal to an existing one ranks above it,
                // and with 101 entries the lowest is the one Take drops.
                var fs = tmp.OrderByDescending(l => l.TopScore)
                          .ThenByDescending(l => l.Date);

                TopFriendScores = fs.Take(maxRecords).ToArray();
            }
            // Record outstanding scores
            if (place > -1)
            {
                //If this is a Friends high score, then record it as a friends record
                if (Main.Records.FriendsRecord.TopScore < score)
                    Main.Records.FriendsRecord = new Score(gamerTag, score);
            }
        }

        /// <summary>
        /// A score goes to the friends table when the player is signed in to Live and either owns
        /// the gamertag or, with no game mode selected and a non-guest profile, has it in their
        /// friends list. The world table is updated in every case, and new entries are broadcast.
        /// </summary>
        public void IsHighScore(string gamerTag, int score)
        {
            if(GameHelper.ValidGamerProfileSignIn())
            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
            {
                if (Main.GameMode == GameMode.NoneSelected)
                {
                    if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsGuest)
                    {
                        foreach (FriendGamer fg in Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].GetFriends())
                        {
                            if (fg.Gamertag == gamerTag)
                            {
                                IsFriendHighScore(gamerTag, score);
                                break;
                            }
                        }
                    }
                }

                if (gamerTag == Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag)
                {
                    IsFriendHighScore(gamerTag, score);
                }
            }

            // Same qualification rule as the friends table: any lower entry means the score enters
            // the table.
            int place = -1;
            for (int i = 0; i < this.worldTop.Length; i++)
            {
                if (this.worldTop[i].TopScore < score)
                {
                    place = i;
                    break;
                }
            }
            //If place > -1 then it is a High Score
            if (place > -1)
            {
                //Convert in a more friendly form
                List<Score> tmp = this.worldTop.OrderByDescending(x => x.TopScore).ToList();
                
                //If this gamertag already has a score entered get it's pos
                //Check whether the score entered is more than previous
                if (this.worldTop.Where(x => x.GamerTag == gamerTag).Count() > 0)
                {
                    Score s = this.worldTop.Where(x => x.GamerTag == gamerTag).First();
                    if(s.TopScore < score)
                    {
                        tmp.Remove(s);
                        Score gs = new Score(gamerTag, score);
                        tmp.Add(gs);
                        SendHiScore(gs);
                    }
                }
                else
                {
                    var gs = new Score(gamerTag, score);
                    tmp.Add(gs);
                    SendHiScore(gs);
                }

                //Sort our scores in the required order
                var s2 = tmp.OrderByDescending(l => l.TopScore)
                          .ThenByDescending(l => l.Date);

                //Only take top x results
                TopScores = s2.Take(maxRecords).ToArray();
            }
        }

        /// <summary>
        /// Same packet layout as SendHiScore, but it carries the sendPartyScore tag.
        /// </summary>
        public void SendHiPartyScore(Score score)
        {
            if (Main.live.NetworkSession != null)
            {
                foreach (LocalNetworkGamer local in Main.live.NetworkSession.LocalGamers)
                {
                    if (!local.IsGuest)
                    {
                        Main.live.PacketWriter.Write((int)LIVE.NetworkState.sendPartyScore);
                        Main.live.PacketWriter.Write(score.GamerTag);
                        Main.live.PacketWriter.Write(score.TopScore);
                        local.SendData(Main.live.PacketWriter, SendDataOptions.Reliable);
                    }
                }
            }
        }

        /// <summary>
        /// Each non-guest local gamer writes a message tag, the gamertag and the score, then sends
        /// them reliably. Nothing is sent when there is no network session.
        /// </summary>
        public void SendHiScore(Score score)
        {
            if (Main.live.NetworkSession != null)
            {
                foreach (LocalNetworkGamer local in Main.live.NetworkSession.LocalGamers)
                {
                    if (!local.IsGuest)
                    {
                        Main.live.PacketWriter.Write((int)LIVE.NetworkState.sendScores);
                        Main.live.PacketWriter.Write(score.GamerTag);
                        Main.live.PacketWriter.Write(score.TopScore);
                        local.SendData(Main.live.PacketWriter, SendDataOptions.Reliable);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the string overload, this path broadcasts nothing and has no game-mode or
        /// own-gamertag check. It keeps the incoming Score's date by copying it.
        /// </summary>
        public void IsHighScore(Score score)
        {
            if(GameHelper.ValidGamerProfileSignIn())
            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
            {
                if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsGuest)
                {
                    foreach (FriendGamer fg in Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].GetFriends())
                    {
                        if (fg.Gamertag == score.GamerTag)
                        {
                            IsFriendHighScore(score.GamerTag, score.TopScore);
                            break;
                        }
                    }
                }
            }


            int place = -1;
            for (int i = 0; i < this.worldTop.Length; i++)
            {
                if (this.worldTop[i].TopScore < score.TopScore)
                {
                    place = i;
                    break;
                }
            }
            //If place > -1 then it is a High Score
            if (place > -1)
            {
                //Convert in a more friendly form
                List<Score> tmp = this.worldTop.OrderByDescending(x => x.TopScore).ToList();
                // Only lower entries for this gamertag are dropped. If a higher one exists it
                // stays and the incoming score is not added, so a gamertag appears at most once
                // when it enters this way.
                tmp.RemoveAll(x => x.GamerTag == score.GamerTag && x.TopScore < score.TopScore);
                if (!tmp.Any(x => x.GamerTag == score.GamerTag))
                    tmp.Add(new Score(score));

                //Sort our scores in the required order
                var s = tmp.OrderByDescending(l => l.TopScore)
                          .ThenByDescending(l => l.Date);

                //Only take top x results
                worldTop = s.Take(maxRecords).ToArray();
            }
        }

        /// <summary>
        /// Nothing is recorded unless Main.onceOnly is set.
        /// </summary>
        public void AddToRecentList(String gamerTag, int score)
        {
            if (Main.onceOnly)
            {
                recentList.Add(new Score(gamerTag, score));

                recentList = recentList.OrderByDescending(p => p.Date).ToList();

                // Only one score is added per call, so the list never exceeds six before trimming.
                // Removing index 5 after the newest-first sort drops the oldest and keeps five.
                if (recentList.Count > 5)
                    recentList.RemoveAt(5);
            }
        }
    }
}
