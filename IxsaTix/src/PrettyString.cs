/*
 * Parses text containing bracketed tags into Section runs, then measures and draws them. Assigning
 * text runs Recompile, which cuts the text at every tag found in a static dictionary. Plain text
 * is split into word and space sections carrying the current font and colour. Each tag's Command
 * then changes that state or appends a glyph or line-break section. Measure word-wraps the
 * sections to a width and stamps each with a line index, and DrawBoxed groups by those indices.
 * Draw ignores them and puts everything on one row. Initialize must run, with the SharedGlobals
 * fonts set, before any text containing a closed bracket pair is compiled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace IxsaTix
{
    /// <summary>
    /// DrawBoxed treats Center as its default branch for both enums.
    /// </summary>
    public enum HAlign { Left, Center, Right }
    public enum VAlign { Top, Center, Bottom }

    public class PrettyString
    {
        #region Private Fields

        /// <summary>
        /// Shared by every instance and rebuilt by each call to Initialize. Keys include the
        /// brackets and match case-sensitively, so "[white]" is not a tag.
        /// </summary>
        static Dictionary<string, Command> MyCommandDictionary;

        /// <summary>
        /// Defaults are fixed at construction. The current values are the running state during
        /// Recompile, restored to the defaults at its start and by the reset tags.
        /// </summary>
        SpriteFont MyDefaultFont;
        Color MyDefaultColor;

        SpriteFont MyCurrentFont;
        Color MyCurrentColor;

        #endregion

        #region Constructors and Public Field Mutators

        public static void Initialize()
        {
            MyCommandDictionary = new Dictionary<string, Command>();

            // Button Glyphs
            MyCommandDictionary.Add("[LTHUMB]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, " "));
            // Each glyph tag maps to one character in a button font. InsertGlyphCommand draws it
            // in white whatever the current colour is.
            MyCommandDictionary.Add("[RTHUMB]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, "\""));
            MyCommandDictionary.Add("[DPAD]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, "!"));
            MyCommandDictionary.Add("[TallBACK]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, "#"));
            MyCommandDictionary.Add("[GUIDE]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, "$"));
            MyCommandDictionary.Add("[TallSTART]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, "%"));
            MyCommandDictionary.Add("[TallX]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, "&"));
            MyCommandDictionary.Add("[TallY]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, "("));
            MyCommandDictionary.Add("[TallA]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, "'"));
            MyCommandDictionary.Add("[TallB]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, ")"));
            MyCommandDictionary.Add("[LB]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, "-"));
            MyCommandDictionary.Add("[RB]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, "*"));
            MyCommandDictionary.Add("[RT]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, "+"));
            MyCommandDictionary.Add("[LT]", new InsertGlyphCommand(SharedGlobals.ButtonFontOld, ","));
            // From here the Small and plain button names use SharedGlobals.ButtonFont instead of
            // ButtonFontOld.
            MyCommandDictionary.Add("[SmallLTHUMB]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "A"));
            MyCommandDictionary.Add("[SmallDPAD]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "B"));
            MyCommandDictionary.Add("[SmallRTHUMB]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "C"));
            MyCommandDictionary.Add("[BACK]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "D"));
            MyCommandDictionary.Add("[START]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "E"));
            MyCommandDictionary.Add("[X]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "H"));
            MyCommandDictionary.Add("[A]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "I"));
            MyCommandDictionary.Add("[Y]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "J"));
            MyCommandDictionary.Add("[B]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "K"));
            MyCommandDictionary.Add("[SmallLB]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "L"));
            MyCommandDictionary.Add("[SmallRB]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "M"));
            MyCommandDictionary.Add("[SmallLT]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "F"));
            MyCommandDictionary.Add("[SmallRT]", new InsertGlyphCommand(SharedGlobals.ButtonFont, "G"));

            // Colors
            MyCommandDictionary.Add("[White]", new ChangeColorCommand(Color.White));
            MyCommandDictionary.Add("[Black]", new ChangeColorCommand(Color.Black));
            MyCommandDictionary.Add("[Navy]", new ChangeColorCommand(Color.Navy));
            MyCommandDictionary.Add("[Green]", new ChangeColorCommand(Color.Green));
            MyCommandDictionary.Add("[Red]", new ChangeColorCommand(Color.Red));
            MyCommandDictionary.Add("[Brown]", new ChangeColorCommand(Color.Brown));
            MyCommandDictionary.Add("[Purple]", new ChangeColorCommand(Color.Purple));
            MyCommandDictionary.Add("[Orange]", new ChangeColorCommand(Color.Orange));
            MyCommandDictionary.Add("[Yellow]", new ChangeColorCommand(Color.Yellow));
            MyCommandDictionary.Add("[Lime]", new ChangeColorCommand(Color.Lime));
            MyCommandDictionary.Add("[Teal]", new ChangeColorCommand(Color.Teal));
            MyCommandDictionary.Add("[Aqua]", new ChangeColorCommand(Color.Aqua));
            MyCommandDictionary.Add("[Blue]", new ChangeColorCommand(Color.Blue));
            MyCommandDictionary.Add("[Fuchsia]", new ChangeColorCommand(Color.Fuchsia));
            MyCommandDictionary.Add("[Gray]", new ChangeColorCommand(Color.Gray));
            MyCommandDictionary.Add("[Silver]", new ChangeColorCommand(Color.Silver));
            // One ResetColorCommand serves every closing colour tag, so colours do not nest. In
            // "[Red]a[Blue]b[/Blue]c", c is drawn in the default colour, not red, and a mismatched
            // closer such as [/Green] resets too.
            ResetColorCommand c = new ResetColorCommand();
            MyCommandDictionary.Add("[DefaultColor]", c);
            MyCommandDictionary.Add("[/White]", c);
            MyCommandDictionary.Add("[/Black]", c);
            MyCommandDictionary.Add("[/Navy]", c);
            MyCommandDictionary.Add("[/Green]", c);
            MyCommandDictionary.Add("[/Red]", c);
            MyCommandDictionary.Add("[/Brown]", c);
            MyCommandDictionary.Add("[/Purple]", c);
            MyCommandDictionary.Add("[/Orange]", c);
            MyCommandDictionary.Add("[/Yellow]", c);
            MyCommandDictionary.Add("[/Lime]", c);
            MyCommandDictionary.Add("[/Teal]", c);
            MyCommandDictionary.Add("[/Aqua]", c);
            MyCommandDictionary.Add("[/Blue]", c);
            MyCommandDictionary.Add("[/Fuchsia]", c);
            MyCommandDictionary.Add("[/Gray]", c);
            MyCommandDictionary.Add("[/Silver]", c);

            // Others
            MyCommandDictionary.Add("[BREAK]", new InsertNewlineCommand());
            MyCommandDictionary.Add("[LargeFont]", new ChangeFontCommand(SharedGlobals.LargeMenuFont));
            MyCommandDictionary.Add("[MediumFont]", new ChangeFontCommand(SharedGlobals.MenuFont));
            MyCommandDictionary.Add("[SmallFont]", new ChangeFontCommand(SharedGlobals.SmallMenuFont));
            // The closing font tags also go straight back to the default font, never to the
            // previously set one.
            ResetFontCommand f = new ResetFontCommand();
            MyCommandDictionary.Add("[DefaultFont]", f);
            MyCommandDictionary.Add("[/LargeFont]", f);
            MyCommandDictionary.Add("[/SmallFont]", f);
        }


        /// <summary>
        /// TryGetValue leaves the out value null for an unknown tag, and Recompile reads null as
        /// "not a tag".
        /// </summary>
        protected static Command GetCommandForTag(string tag)
        {
            Command command;
            MyCommandDictionary.TryGetValue(tag, out command);
            return command;
        }

        /// <summary>
        /// Recompile calls this first, so state left by tags in earlier text never carries into the
        /// new text.
        /// </summary>
        void ResetContext()
        {
            MyCurrentColor = MyDefaultColor;
            MyCurrentFont = MyDefaultFont;
        }

        public string Text
        {
            get { return MyBaseText; }
            set
            {
                // String comparison is by value, so assigning equal text skips the rebuild.
                if (value != MyBaseText)
                {
                    MyBaseText = value;
                    Recompile();
                }
            }
        }

        #endregion

        #region Section Class

        /// <summary>
        /// One drawable run of text in a single font and colour. Size is cached from MeasureString
        /// and refreshed whenever Text or Font changes. IsNewLine forces Measure to start a line
        /// here, and LineIndex is written by Measure for DrawBoxed to read.
        /// </summary>
        protected class Section
        {
            protected Color MyTextColor;
            protected string MyText;
            protected SpriteFont MyFont;
            protected Vector2 MySize;

            public bool IsNewLine;
            public int LineIndex;

            /// <summary>
            /// The text is measured immediately, so Font must be non-null.
            /// </summary>
            public Section(Color TextColor, string Text, SpriteFont Font)
            {
                MyTextColor = TextColor;
                MyText = Text;
                MyFont = Font;
                MySize = MyFont.MeasureString(MyText);
            }

            public Color TextColor { get { return MyTextColor; } set { MyTextColor = value; } }

            public string Text
            {
                get { return MyText; }
                set
                {
                    MyText = value;
                    MySize = MyFont.MeasureString(MyText);
                }}
            public SpriteFont Font
            {
                get { return MyFont; }
                set
                {
                    MyFont = value;
                    MySize = MyFont.MeasureString(MyText);
                }}

            public Vector2 Size { get { return MySize; } }
        }

        #endregion

        #region Command Class

        /// <summary>
        /// Tag actions run by Recompile at the tag's position. They are nested so they can change
        /// the owning PrettyString's current font, colour and section list. The base Apply does
        /// nothing.
        /// </summary>
        protected class Command
        {
            public virtual void Apply(PrettyString ps)
            {
            }
        }

        #endregion

        #region Specific Command Classes

        class InsertGlyphCommand : Command
        {
            protected SpriteFont MyGlyphFont;
            protected string MyGlyphText;

            public InsertGlyphCommand(SpriteFont glyphFont, string glyphText)
            {
                MyGlyphFont = glyphFont;
                MyGlyphText = glyphText;
            }

            /// <summary>
            /// Appends a white glyph section and leaves the current font and colour untouched, so
            /// the text that follows keeps its style.
            /// </summary>
            public override void Apply(PrettyString ps)
            {
                ps.MySections.Add(new Section(Color.White, MyGlyphText, MyGlyphFont));
            }
        }

        class ResetColorCommand : Command
        {
            public ResetColorCommand()
            {
            }

            public override void Apply(PrettyString ps)
            {
                ps.MyCurrentColor = ps.MyDefaultColor;
            }
        }

        class ChangeColorCommand : Command
        {
            protected Color MyColor;

            public ChangeColorCommand(Color newColor)
            {
                MyColor = newColor;
            }

            public override void Apply(PrettyString ps)
            {
                ps.MyCurrentColor = MyColor;
            }
        }

        class ResetFontCommand : Command
        {
            public ResetFontCommand()
            {
            }

            public override void Apply(PrettyString ps)
            {
                ps.MyCurrentFont = ps.MyDefaultFont;
            }
        }

        class ChangeFontCommand : Command
        {
            protected SpriteFont MyFont;

            public ChangeFontCommand(SpriteFont newFont)
            {
                MyFont = newFont;
            }

            public override void Apply(PrettyString ps)
            {
                ps.MyCurrentFont = MyFont;
            }
        }

        class InsertNewlineCommand : Command
        {
            public InsertNewlineCommand()
            {
            }

            /// <summary>
            /// An empty section flagged IsNewLine, built with the current font and colour. Measure
            /// wraps to a new line when it meets it.
            /// </summary>
            public override void Apply(PrettyString ps)
            {
                Section s = new Section(ps.MyCurrentColor, "",
                    ps.MyCurrentFont);
                s.IsNewLine = true;
                ps.MySections.Add(s);
            }
        }

        #endregion

        #region Public Interface (Constructor, Draw, Measure, DrawBoxed)

        

        /// <summary>
        /// Sections in text order, cleared and rebuilt by every Recompile.
        /// </summary>
        List<Section> MySections = new List<Section>();

        protected string MyBaseText;

        public PrettyString(string text, SpriteFont font, Color color)
        {
            MyDefaultFont = font;
            MyDefaultColor = color;
            ResetContext();

            MyBaseText = text;
            Recompile();
        }

        /// <summary>
        /// Uses SharedGlobals.MenuFont and white as defaults, so MenuFont must be loaded before
        /// this runs.
        /// </summary>
        public PrettyString(string text)
        {
            MyDefaultFont = SharedGlobals.MenuFont;
            MyDefaultColor = Color.White;

            ResetContext();

            MyBaseText = text;
            Recompile();
        }

        /// <summary>
        /// Emits a section for each run between spaces and a separate single-space section for each
        /// space, which lets Measure wrap between words. Runs may be empty. For example, "a  b"
        /// gives "a", " ", "", " ", "b", and an empty input gives one empty section.
        /// </summary>
        private void AddToken(string st)
        {
            // Assume that st does not have newlines in it.
            int len = st.Length;

            int curStart = 0;
            int curEnd = st.IndexOf(' ', curStart);

            while (curEnd != -1)
            {
                string curToken = st.Substring(curStart, curEnd - curStart);
                MySections.Add(new Section(MyCurrentColor, curToken, MyCurrentFont));
                MySections.Add(new Section(MyCurrentColor, " ", MyCurrentFont));
                curStart = curEnd + 1;
                curEnd = st.IndexOf(' ', curStart);
            }

            string lastToken = st.Substring(curStart, len - curStart);
            MySections.Add(new Section(MyCurrentColor, lastToken, MyCurrentFont));
        }

        /// <summary>
        /// Walks the text tag by tag. For example, "Go [A] now [Foo]" yields "Go", " " and ""
        /// before the glyph. The unknown [Foo] is passed over, so the rest becomes "", " ", "now",
        /// " ", "[Foo]". Empty text yields no sections. Text that ends right after a tag gets no
        /// trailing empty section.
        /// </summary>
        private void Recompile()
        {
            // Erase existing state.
            MySections.Clear();
            ResetContext();

            int curStart = 0;
            // Where the search for the next '[' starts; an unknown tag is passed over as text.
            int scanFrom = 0;
            int textLen = MyBaseText.Length;

            while (curStart < textLen)
            {
                int tagStart;
                int tagEnd = -1;
                Command com = null;

                // Look for the next tag from scanFrom.
                tagStart = MyBaseText.IndexOf('[', scanFrom);

                if (tagStart != -1)
                {
                    // Find the closing bracket.
                    tagEnd = MyBaseText.IndexOf(']', tagStart + 1);

                    if (tagEnd != -1)
                    {
                        // Get the string for this tag, and do a lookup for
                        // what Command  ('[White]', '[BREAK]') this is.
                        string tagStr = MyBaseText.Substring(tagStart, tagEnd - tagStart + 1);
                        com = GetCommandForTag(tagStr);
                    }
                }

                // A non-null command means both tagStart and tagEnd were found.
                if (com != null)
                {
                    // Has to be a valid command.  Split up the preceding
                    // text, and then do the command action at tagStart.
                    string precedingText = MyBaseText.Substring(curStart, tagStart - curStart);
                    // Text before the tag is split using the font and colour in effect before the
                    // command changes them.
                    AddToken(precedingText);
                    com.Apply(this);
                    // Skips past the closing bracket so the tag itself is never drawn.
                    curStart = tagEnd + 1;
                    scanFrom = curStart;
                }
                else if (tagStart != -1)
                {
                    // Unknown or unclosed tag: only the search point moves past this '['. curStart
                    // stays put, so the bracket text is emitted later as ordinary words.
                    scanFrom = tagStart + 1;
                }
                else
                {
                    // No more tags left!  Just add the rest of
                    // the text and quit the loop.
                    AddToken(MyBaseText.Substring(curStart, textLen - curStart));
                    // scanFrom may equal the text length here, because a trailing '[' was passed
                    // over. IndexOf then simply returns -1.
                    break;
                }
            }
        }

        /// <summary>
        /// Returns negative infinity when there are no sections. Draw then has nothing to loop
        /// over, so that value is never used.
        /// </summary>
        private float FindMaximumHeight()
        {
            float hmax = float.NegativeInfinity;

            foreach (Section s in MySections)
            {
                hmax = Math.Max(hmax, s.Size.Y);
            }

            return hmax;
        }

        /// <summary>
        /// Draws every section on a single row from startPosition, ignoring IsNewLine and
        /// LineIndex. Each section is vertically centred within the tallest one: with a tallest
        /// height of 40, a 20-high section sits 10 lower.
        /// </summary>
        public void Draw(Vector2 startPosition)
        {
            float maxHeight = FindMaximumHeight();
            Vector2 curPos = startPosition;

            foreach (Section s in MySections)
            {
                // Center-align the smaller things.
                curPos.Y = startPosition.Y + (maxHeight - s.Size.Y) * 0.5f;

                UIHelper.Batch.DrawString(s.Font, s.Text, curPos, s.TextColor);
                curPos.X += s.Size.X;
            }
        }

        /// <summary>
        /// For determining the size of the string when wrapped at a certain width.
        /// But it works just fine if you pass it Int32.MaxValue as the width.
        /// </summary>
        /// <param name="totalWidth">Total minimum width.</param>
        /// <param name="totalHeight">Total minimum height.</param>
        /// <param name="w">Total width available for word wrapping.</param>
        public void Measure(out float totalWidth, out float totalHeight, float w)
        {
            totalWidth = 0;
            totalHeight = 0;

            int curLine = 0; // Number of lines already completed.
            float curX = 0;
            float curMaxY = 0;

            foreach (Section s in MySections)
            {
                // The strict comparison keeps a section that ends exactly at w on the current
                // line. A section wider than w that comes first still opens a new line, leaving an
                // empty line of height 0 before it.
                if (s.IsNewLine || (curX + s.Size.X > w))
                {
                    totalHeight += curMaxY;
                    curLine++;
                    s.LineIndex = curLine;
                    curX = s.Size.X;
                    curMaxY = s.Size.Y;
                }
                else
                {
                    s.LineIndex = curLine;
                    curX += s.Size.X;
                    curMaxY = Math.Max(curMaxY, s.Size.Y);
                }

                // Trailing spaces count toward a line's width, because they are sections like any
                // other.
                totalWidth = Math.Max(curX, totalWidth);
            }

            // Add space for the last line, which wasn't a newline.
            totalHeight += curMaxY;
        }

        public void DrawBoxed(float x, float y, float w, float h)
        {
            DrawBoxed(x, y, w, h, HAlign.Center, VAlign.Center);
        }

        public void DrawBoxed(
            float x, // x-coordinate of top-left corner of the box.
            float y, // y-coordinate of top-left corner of the box.
            float w, // width of the box.
            float h, // height of the box.
            HAlign hset, // Horizontal alignment of the line within the rect.
            VAlign vset) // Vertical alignment of the first line within the rect.
        {
            // Follow this procedure:
            // 1) Determine how big the first lines of the text is.
            // 2) Figure out where to draw it given horizontal alignment hset and box size.
            // 3) Draw first line.  Advance y face at the bottom of the line.
            // 4) Repeat until all text is drawn.

            // Determine how big the text is.
            float totalHeight;
            float totalWidth;
            // Measuring here refreshes every LineIndex for this width before the drawing loop
            // groups by it.
            Measure(out totalWidth, out totalHeight, w);

            float originX; // Horizontal region of first line is shifted to (originX, y)
            // Alignment uses the widest line, so all lines share one starting x and the block as a
            // whole is aligned. With x=0, w=200 and totalWidth 120, Center starts at 40 and Right
            // at 80. Text wider than the box starts left of x.
            switch (hset)
            {
                case HAlign.Left:
                    originX = x;
                    break;
                case HAlign.Right:
                    originX = x + (w - totalWidth);
                    break;
                default:
                    originX = x + (w - totalWidth) * 0.5f;
                    break;
            }

            float originY; // for vertically aligning the whole content
            // The block is aligned vertically as a whole: with y=0, h=100 and totalHeight 40,
            // Center starts at 30 and Bottom at 60.
            switch (vset)
            {
                case VAlign.Top:
                    originY = y;
                    break;
                case VAlign.Bottom:
                    originY = y + (h - totalHeight);
                    break;
                default:
                    originY = y + (h - totalHeight) * 0.5f;
                    break;
            }

            // Each pass takes the run of consecutive sections sharing the first one's LineIndex,
            // finds the tallest, draws the run, then moves down.
            int i = 0;
            while (i < MySections.Count)
            {
                // The first section of this line.
                Section s = MySections[i];

                // Maximum height of any piece of this line.
                float maxY = float.NegativeInfinity;

                // Find the end of this line.
                int j = i;
                while (j < MySections.Count)
                {
                    Section ss = MySections[j];
                    if (ss.LineIndex != s.LineIndex)
                    {
                        break;
                    }

                    maxY = Math.Max(maxY, ss.Size.Y);

                    j++;
                }

                // Draw the text.
                Vector2 curPos = new Vector2(originX, originY);
                for (; i < j; i++)
                {
                    s = MySections[i];

                    // Center each text section vertically.
                    curPos.Y = originY + (maxY - s.Size.Y) * 0.5f;

                    // Draw actual string data.
                    UIHelper.Batch.DrawString(s.Font, s.Text, curPos, s.TextColor);

                    // Advance to the next text section.
                    curPos.X += s.Size.X;
                }

                // Lines advance by their tallest section, the same per-line height Measure summed,
                // so the drawn block matches totalHeight.
                originY += maxY;
            }
        }

        #endregion
    }
}
