/*
 * Declares plain data holders with no logic beyond their constructors: a position paired with a
 * movement direction, a fixed table of genre names, a lookup table of movement overrides, menu
 * item records and group counters. MovementOverrides pairs a Vector2GPos, which is a position plus
 * a direction, with the position to use in its place. Any lookup, drawing or input handling that
 * uses these holders happens in other code.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
namespace GameFinder
{
    /// <summary>
    /// Has no Equals override, so two instances with the same Position and Direction are not equal;
    /// matching against MovementOverrides keys has to compare the fields.
    /// </summary>
    public class Vector2GPos
    {
        public Vector2 Position;
        public Vector2GPosDirection Direction;
        public Vector2GPos(Vector2 pos, Vector2GPosDirection dir)
        {
            Position = pos;
            Direction = dir;
        }
    }
    public static class Genres
    {
        /// <summary>
        /// The declared length of 15 must match the initializer count or the code will not compile,
        /// so adding a genre means changing both.
        /// </summary>
        public static string[] list = new string[15] { 
            "Action & Adventure", "Card & Board", "Classics",
            "Educational", "Family", "Fighting", "Music", 
            "Other", "Platformer", "Puzzle & Trivia", "Racing & Flying",
            "Role Playing", "Shooter", "Sports & Recreation", "Strategy & Simulation" };
        /// <summary>
        /// Each key is a position plus a direction, and each value is the position substituted for
        /// it. For example, (1,0) with DownMovement yields (2,1), and (1,1) with UpMovement yields
        /// (0,0). The length 20 must match the entry count, and the (3,1) UpMovement key appears
        /// twice with the same target, (2,0).
        /// </summary>
        public static KeyValuePair<Vector2GPos, Vector2>[] MovementOverrides =
            new KeyValuePair<Vector2GPos, Vector2>[20] { 
             new KeyValuePair<Vector2GPos,Vector2>(new Vector2GPos(new Vector2(1.0f,0.0f),Vector2GPosDirection.DownMovement), new Vector2(2.0f,1.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(2.0f, 0.0f), Vector2GPosDirection.DownMovement), new Vector2(3.0f, 1.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(3.0f, 0.0f), Vector2GPosDirection.DownMovement), new Vector2(4.0f, 1.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(4.0f, 0.0f), Vector2GPosDirection.DownMovement), new Vector2(5.0f, 1.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(2.0f, 1.0f), Vector2GPosDirection.DownMovement), new Vector2(1.0f, 2.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(3.0f, 1.0f), Vector2GPosDirection.DownMovement), new Vector2(2.0f, 2.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(1.0f, 2.0f), Vector2GPosDirection.DownMovement), new Vector2(1.0f, 0.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(2.0f, 2.0f), Vector2GPosDirection.DownMovement), new Vector2(2.0f, 0.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(3.0f, 2.0f), Vector2GPosDirection.DownMovement), new Vector2(3.0f, 0.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(1.0f, 3.0f), Vector2GPosDirection.UpMovement), new Vector2(2.0f, 2.0f)) 
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(1.0f, 10.0f), Vector2GPosDirection.DownMovement), new Vector2(2.0f, 11.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(1.0f, 11.0f), Vector2GPosDirection.UpMovement), new Vector2(0.0f, 10.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(1.0f, 1.0f), Vector2GPosDirection.UpMovement), new Vector2(0.0f, 0.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(2.0f, 1.0f), Vector2GPosDirection.UpMovement), new Vector2(1.0f, 0.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(3.0f, 1.0f), Vector2GPosDirection.UpMovement), new Vector2(2.0f, 0.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(4.0f, 1.0f), Vector2GPosDirection.UpMovement), new Vector2(3.0f, 0.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(1.0f, 2.0f), Vector2GPosDirection.UpMovement), new Vector2(2.0f, 1.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(2.0f, 2.0f), Vector2GPosDirection.UpMovement), new Vector2(3.0f, 1.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(3.0f, 1.0f), Vector2GPosDirection.UpMovement), new Vector2(2.0f, 0.0f))
            ,new KeyValuePair<Vector2GPos, Vector2>(new Vector2GPos(new Vector2(3.0f, 2.0f), Vector2GPosDirection.UpMovement), new Vector2(4.0f, 1.0f))
        };
    }
    /// <summary>
    /// The constructor chosen sets the mode: the first gives a plain item, the second pins the item
    /// to OverridePosition with OverridePosOnly set, and the third makes an adjustable value item.
    /// </summary>
    internal class MenuItem
    {

        /// <summary>
        /// Stays Vector2.Zero unless the second or third constructor supplies a position.
        /// </summary>
        public Vector2 OverridePosition = Vector2.Zero;
        public string text;
        public int Group;
        public bool Enabled;
        public Vector2 Position;
        /// <summary>
        /// Starts as a copy of text in every constructor.
        /// </summary>
        public string DrawText; 
        public MenuItemTag menuItemTag;
        public int GroupX;
        public bool OverridePosOnly = false;
        public bool CanChangeValue = false;
        /// <summary>
        /// Only the third constructor sets the range and the current value.
        /// </summary>
        public int MinValue;
        public int MaxValue;
        public int CurValue;
        public MenuItem(MenuItemTag menuItemTag, string txt, int group)
        {
            this.text = txt;
            this.Group = group;
            this.DrawText = text;
            this.Enabled = true;
            this.menuItemTag = menuItemTag;
        }
        public MenuItem(MenuItemTag menuItemTag, string txt, int group, Vector2 ovPos)
        {
            text = txt;
            Group = group;
            DrawText = text;
            Enabled = true;
            this.menuItemTag = menuItemTag;
            OverridePosition = ovPos;
            OverridePosOnly = true;
        }
        /// <summary>
        /// Sets OverridePosition but leaves OverridePosOnly false and Enabled at its default of
        /// false, unlike the other two constructors; curValue is stored as given, without checking
        /// it against minValue and maxValue.
        /// </summary>
        public MenuItem(MenuItemTag menuItemTag, string txt, int group, int minValue, int maxValue, int curValue, Vector2 pos)
        {
            text = txt;
            Group = group;
            OverridePosition = pos;
            CanChangeValue = true;
            MinValue = minValue;
            MaxValue = maxValue;
            CurValue = curValue;
            DrawText = text;
            this.menuItemTag = menuItemTag;
        }
    }
    /// <summary>
    /// Plain counters with no behavior; all three fields start at zero.
    /// </summary>
    internal class ItemGroup
    {
        public int groupID;
        public int groupMembers;
        public int curGroupIncrement;
    }
}
