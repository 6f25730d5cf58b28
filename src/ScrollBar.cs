using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameFinder
{
    /// <summary>
    /// The thumb length is proportional to visible size over content size, and Offset maps the
    /// thumb position onto the scrollable content.
    /// </summary>
    public class ScrollBar
    {
        #region Setup / Front-End

        ScrollBarOrientation orientation;

        int heightOfContent; //Just to clarify, this is the full height (or width) of your content to be scrolled through.
        int scrollBarHeight; //the height of the scroll bar.
        int SCrollBarMaxPos; //A calculated variable that is the heighest you can move the scroll bar.
        float scrollBarPos = 0; //Where the scroll bar starts.

        Texture2D blank;
        Rectangle destRect;

        public Color Color_Background = Color.White;
        public Color Color_Scroller = Color.Blue;

        public ScrollBarOrientation Orientation { get { return orientation; } }
        /// <summary>
        /// Both setters rerun Init so the thumb length and max position follow; scrollBarPos is
        /// kept as it was and not clamped again.
        /// </summary>
        public int HeightOfContent { get { return heightOfContent; } set { heightOfContent = value; Init(destRect, value, blank); } }
        public int ScrollBarHeight { get { return scrollBarHeight; } }
        public int ScrollBarMaxPos { get { return SCrollBarMaxPos; } }
        public float ScrollBarPosition { get { return this.scrollBarPos; } }
        public Rectangle SizePositionRectangle { get { return destRect; } set { destRect = value; Init(value, heightOfContent, blank); } }
        public int Offset
        {
            get //So let's say that there's 80 pixels to go through and the scroller is at 20. we need to get the offset which would be 80 * 0.25 = 20 pixels
            {           //Get the position it's at as a percentage
                // Content that fits leaves the bar nowhere to move: no offset.
                if (SCrollBarMaxPos <= 0)
                    return 0;
                float percent;
                if (this.orientation == ScrollBarOrientation.Vertical)
                {
                    percent = (1f * scrollBarPos) / SCrollBarMaxPos;
                    return (int)((heightOfContent - destRect.Height) * percent);
                }
                else
                {
                    percent = (1f * scrollBarPos) / SCrollBarMaxPos;
                    return (int)((heightOfContent - destRect.Width) * percent);
                }
            } 
        }
        #endregion


        public ScrollBar(Rectangle FullRectangle, int heightOfContent, Texture2D blankImage, ScrollBarOrientation orientation)
        {
            this.orientation = orientation;
            Init(FullRectangle, heightOfContent, blankImage);
        }

        /// <summary>
        /// Orientation keeps the enum's default (zero) value here.
        /// </summary>
        public ScrollBar(Rectangle FullRectangle, int heightOfContent, Texture2D blankImage)
        {
            Init(FullRectangle, heightOfContent, blankImage);
        }


        /// <summary>
        /// Init overwrites destRect and blank as well, and heightOfContent must be non-zero for the
        /// ratio below.
        /// </summary>
        private void Init(Rectangle FullRectangle, int heightOfContent, Texture2D blankImage)
        {
            destRect = FullRectangle;
            this.blank = blankImage;
            this.heightOfContent = heightOfContent;

            if (orientation == ScrollBarOrientation.Vertical)
            {
                //Let's say for instance the content area is 500 pixels.
                //Let's also say that the container can display 200 pixels at a time.
                //Let's also say the scroll bar is 100 pixels tall. This means it can only move 100 pixels.
                //So when it's at the end position, the vertical offset of the content needs to be 300. Percentage-wise, it's now 1.
                //If the scroll bar is at 50 then that means the content must move 150 pixels so it starts after 150. Percentage wise, it's now 0.5.

                float percentScrollBarToSize = 1f * destRect.Height / (1f * heightOfContent);

                // With a 200 px view over 500 px of content, the ratio is 0.4, the thumb is 80 px
                // and the max position is 120; at position 60, Offset is (500-200)*0.5 = 150.
                scrollBarHeight = (int)(destRect.Height * percentScrollBarToSize);

                SCrollBarMaxPos = destRect.Height - scrollBarHeight;
            }
            else if(orientation == ScrollBarOrientation.Horizontal)
            {
                float percentScrollBarToSize = 1f * destRect.Width / (1f * heightOfContent);

                scrollBarHeight = (int)(destRect.Width * percentScrollBarToSize);

                SCrollBarMaxPos = destRect.Width - scrollBarHeight;
            }
        }

        public void Scroll(float dir)
        {
            // Clamping to [0, max] keeps Offset within [0, content - view].
            scrollBarPos += dir;
            if (scrollBarPos < 0)
                scrollBarPos = 0;
            else if (scrollBarPos > SCrollBarMaxPos)
                scrollBarPos = SCrollBarMaxPos;
        }
        

        public void Draw(SpriteBatch spriteBatch)
        {
            // Track and thumb share layer depth 0.1, so which one is on top depends on the sort
            // mode the caller passes to Begin.
            spriteBatch.Draw(blank, destRect, null, Color_Background, 0f, Vector2.Zero, SpriteEffects.None, 0.1f);

            if (orientation == ScrollBarOrientation.Vertical)
                spriteBatch.Draw(blank, new Rectangle(destRect.X, destRect.Y + (int)scrollBarPos, destRect.Width, scrollBarHeight), null, Color_Scroller, 0f, Vector2.Zero, SpriteEffects.None, 0.1f);
            else if(orientation == ScrollBarOrientation.Horizontal)
                spriteBatch.Draw(blank, new Rectangle(destRect.X + (int)scrollBarPos, destRect.Y, scrollBarHeight, destRect.Height), null, Color_Scroller, 0f, Vector2.Zero, SpriteEffects.None, 0.1f);
        }
    }
}
