/*
 * Records who submitted ratings and when, together with a list of UserRating entries. The record
 * has two serial forms. Encode/Decode produce and read one text line, separated by ';', '$' and
 * '#'. Write/Read put the same data into a network packet through PacketWriter and PacketReader,
 * and those two must keep their field order in step. IsLocal is in neither form, so it is never
 * carried across. CompareTo sorts records newest first, with ties broken by gamer name in reverse
 * order. Decode and Read return false instead of throwing, and they log the exception text
 * together with HighscoreComponent.HostType.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework.Net;

namespace GameFinder
{
    public class Highscore : IComparable<Highscore>
    {
        public DateTime When;
        public string Gamer;
        public bool IsLocal;
        public List<UserRating> userRatings = new List<UserRating>();    

        public string Encode()
        {
            // Produces "ticks;gamer;ratings". Decode requires exactly three ';' parts, so a gamer
            // name containing ';' cannot be read back.
            return string.Format(
                "{0};{1};{2}", When.Ticks, Gamer, EncodeUserRatings());
        }
        /// <summary>
        /// Each rating becomes title#rating#, then one flag letter, then the time text, then '$'.
        /// There is no '#' between the flag and the time. For example, a rating of 4 on "Foo",
        /// anonymous, gives "Foo#4#a" followed by the time and "$".
        /// </summary>
        private string EncodeUserRatings()
        {
            string userRating = String.Empty;
            foreach (UserRating use in userRatings)
            {
                userRating += use.gameTitle;
                userRating += "#";
                userRating += use.Rating.ToString();
                userRating += "#";
                userRating += GetCharFromBool(use.IsAnonymous);
                userRating += use.timeSubmitted.ToString();
                userRating += "$";
            }
            return userRating;
        }
        /// <summary>
        /// "a" stands for true and "b" for false. Decoding treats any letter other than "a" as
        /// false.
        /// </summary>
        private string GetCharFromBool(bool val)
        {
            string MyString = String.Empty;
            if (val)
                MyString = "a";
            else
                MyString = "b";
            return MyString;
        }
        private bool GetBoolFromChar(string s)
        {
            if (s == "a")
                return true;
            else
                return false;
        }
        /// <summary>
        /// Walks each '$'-separated chunk one character at a time, using the count of '#' seen so
        /// far to choose the field. Field 2 is a single flag letter, so index is advanced by hand
        /// to reach field 3 without a '#'. Field 3 takes the rest of the chunk as the time, and the
        /// loop then stops. The '$' after the last rating leaves an empty final chunk, which the
        /// check skips. A chunk with no digits in the rating makes byte.Parse throw, and Decode
        /// then returns false.
        /// </summary>
        private List<UserRating> DecodeUserRatings(string s)
        {
            List<UserRating> uses = new List<UserRating>();
            string[] info = s.Split('$');

            foreach (string use in info)
            {
                string gameTitle = String.Empty;
                string Rating = String.Empty;
                bool IsAnonymous = false;
                DateTime timeSubmitted = DateTime.MinValue;
                int index = 0;
                bool stop = false;

                if (use.ToString() != "")
                {
                    for (int i=0;i<use.Length;i++)
                    {
                        if (stop == true)
                            break;
                        string current = use[i].ToString();
                        if (current == "#")
                            index++;
                        else
                        {
                            switch (index)
                            {
                                case 0:
                                    gameTitle += current;
                                    break;
                                case 1:
                                    Rating += current;
                                    break;
                                case 2:
                                    IsAnonymous = GetBoolFromChar(current);
                                    index++;
                                    break;
                                case 3:
                                    timeSubmitted = DateTime.Parse(use.Substring(i, use.Length - i));
                                    stop = true;
                                    break;
                            }
                        }
                    }
                    UserRating usee = new UserRating();
                    usee.gameTitle = gameTitle;
                    usee.Rating = byte.Parse(Rating);
                    usee.IsAnonymous = IsAnonymous;
                    usee.timeSubmitted = timeSubmitted;
                    uses.Add(usee);
                }
            }

            return uses;
        }

        /// <summary>
        /// Assigns fields one by one, so when parsing fails partway through, When may already hold
        /// the new value while the other fields keep their old ones.
        /// </summary>
        public bool Decode(string str)
        {
            try
            {
                if (str == null)
                    return false;
                string[] parts = str.Split(';');
                if (parts.Length != 3)
                    return false;
                When = new DateTime(Int64.Parse(parts[0]));
                Gamer = parts[1];
                userRatings = DecodeUserRatings(parts[2]);
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(
                    string.Format("{0}: {1}",
                    HighscoreComponent.HostType,
                    e.Message));
                return false;
            }
        }

        /// <summary>
        /// Writes ticks, gamer, the rating count, then for each rating its title, value, flag and
        /// time string. Read expects exactly this order.
        /// </summary>
        public bool Write(PacketWriter wr)
        {
            try
            {
                if (Gamer.Length > 32)
                {
                    // Shortens the stored Gamer itself, not just the copy written, so the object
                    // keeps the 32-character name afterwards.
                    Gamer = Gamer.Substring(0, 32);
                }
                wr.Write(When.Ticks);
                wr.Write(Gamer);
                wr.Write(userRatings.Count);
                foreach (UserRating use in userRatings)
                {
                    wr.Write(use.gameTitle);
                    wr.Write(use.Rating);
                    wr.Write(use.IsAnonymous);
                    // The round-trip form reads the same in every culture and keeps every tick.
                    wr.Write(use.timeSubmitted.ToString("o", CultureInfo.InvariantCulture));
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(
                    string.Format("{0}: {1}",
                    HighscoreComponent.HostType,
                    e.Message));
                // The writer may already hold part of the record when this returns false.
                return false;
            }
            return true;
        }

        public bool Read(PacketReader rd)
        {
            try
            {
                    When = new DateTime(rd.ReadInt64());
                    Gamer = rd.ReadString();
                    // Every rating takes at least one byte, so a count that is negative or larger
                    // than the bytes left cannot be real. Such a count is rejected before any
                    // allocation or reading.
                    int stuffCount = rd.ReadInt32();
                    if (stuffCount < 0 || stuffCount > rd.Length - rd.Position)
                        return false;
                    for (int i = 0; i < stuffCount; i++)
                    {
                        UserRating us = new UserRating();
                        us.gameTitle = rd.ReadString();
                        us.Rating = rd.ReadByte();
                        us.IsAnonymous = rd.ReadBoolean();
                        us.timeSubmitted = DateTime.Parse(rd.ReadString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                        // Appends to the existing list instead of replacing it, so reading into a
                        // used object keeps its earlier ratings.
                        userRatings.Add(us);
                    }
                    return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(
                    string.Format("{0}: {1}",
                    HighscoreComponent.HostType,
                    e.Message));
                return false;
            }
        }

        /// <summary>
        /// Returns 1 when the other record is newer, so newer records come first. A null other
        /// sorts after this one. Equal times compare the names the other way round, which gives
        /// descending name order.
        /// </summary>
        public int CompareTo(Highscore other)
        {
            if (other == null)
                return -1;
            if (other.When > this.When)
                return 1;
            if (other.When < this.When)
                return -1;
            return other.Gamer.CompareTo(this.Gamer);
        }
    }
}
