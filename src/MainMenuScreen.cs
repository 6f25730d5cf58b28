/*
 * Defines the tags that identify main menu filter entries, covering genre, resolution, player
 * counts, popularity, price, text search and order. It also defines the HD resolution values, each
 * prefixed with r because C# names cannot begin with a digit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace GameFinder
{
    enum MenuItemTag
    {
        Genre,
        MinHD,
        MaxHD,
        MinPlayers,
        MaxPlayers,
        MinCoOp,
        MaxCoOp,
        MinSysLink,
        MaxSysLink,
        MinLIVE,
        MaxLIVE,
        MinLIVECoOp,
        MaxLIVECoOp,
        MinPop,
        MaxPop,
        Price200,
        Price400,
        Price800,
        TextSearch,
        Order,
        Price80, 
        Price240, 
    }

    public enum HDResoluton
    {
        r480i,
        r480p,
        r576i,
        r576p,
        r720p,
        r1080i,
        r1080p, 
    }
}
