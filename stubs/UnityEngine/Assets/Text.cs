// Stand-in for Unity's text rendering types (Font, FontStyle, TextAnchor, wrap modes, TextGenerator,
// TextGenerationSettings): headless. There are no glyphs, so TextGenerator measures with fixed metrics (each
// character 0.5 em wide, lines 1.15 em high times lineSpacing), wrapping words inside the width when asked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    public sealed class TextGenerator
    {
        private const float CharacterWidth = 0.5f;
        private const float LineHeight = 1.15f;

        public Rect rectExtents { get; private set; }

        private static string Plain(string text, bool richText)
        {
            if (string.IsNullOrEmpty(text) || !richText)
            {
                return text ?? string.Empty;
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int i = 0;
            while (i < text.Length)
            {
                if (text[i] == '<')
                {
                    int end = text.IndexOf('>', i);
                    if (end > i)
                    {
                        string tag = text.Substring(i + 1, end - i - 1).TrimStart('/');
                        // Any tag whose name only starts with b, i, color or size is dropped, so a
                        // tag like <br> vanishes too, where Unity shows tags it does not know as
                        // plain text.
                        if (tag.StartsWith("b", StringComparison.Ordinal) || tag.StartsWith("i", StringComparison.Ordinal) || tag.StartsWith("color", StringComparison.Ordinal) || tag.StartsWith("size", StringComparison.Ordinal))
                        {
                            i = end + 1;
                            continue;
                        }
                    }
                }
                sb.Append(text[i]);
                i++;
            }
            return sb.ToString();
        }

        private static float Em(TextGenerationSettings settings)
        {
            float scale = settings.scaleFactor > 0f ? settings.scaleFactor : 1f;
            return Math.Max(settings.fontSize, 1) * scale;
        }

        private static List<string> Lines(string text, TextGenerationSettings settings)
        {
            float em = Em(settings);
            float maxWidth = settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.generationExtents.x > 0f ? settings.generationExtents.x : float.MaxValue;
            int perLine = Math.Max(1, (int)(maxWidth / (em * CharacterWidth)));
            List<string> lines = new List<string>();
            foreach (string paragraph in text.Split('\n'))
            {
                string line = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (candidate.Length > perLine && line.Length > 0)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                    while (line.Length > perLine)
                    {
                        lines.Add(line.Substring(0, perLine));
                        line = line.Substring(perLine);
                    }
                }
                lines.Add(line);
            }
            return lines;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            float widest = 0f;
            foreach (string line in Lines(Plain(str, settings.richText), settings))
            {
                widest = Math.Max(widest, line.Length * Em(settings) * CharacterWidth);
            }
            return widest / (settings.scaleFactor > 0f ? settings.scaleFactor : 1f);
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            float spacing = settings.lineSpacing > 0f ? settings.lineSpacing : 1f;
            int lines = Lines(Plain(str, settings.richText), settings).Count;
            return lines * Em(settings) * LineHeight * spacing / (settings.scaleFactor > 0f ? settings.scaleFactor : 1f);
        }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            List<string> lines = Lines(Plain(str, settings.richText), settings);
            float width = 0f;
            foreach (string line in lines)
            {
                width = Math.Max(width, line.Length * Em(settings) * CharacterWidth);
            }
            float spacing = settings.lineSpacing > 0f ? settings.lineSpacing : 1f;
            float height = lines.Count * Em(settings) * LineHeight * spacing;
            // The anchor and vertical truncation are ignored: the box is placed by the pivot alone
            // and keeps every line, while Unity aligns text inside the extents and drops lines
            // that do not fit under Truncate.
            rectExtents = new Rect(-settings.pivot.x * width, -settings.pivot.y * height, width, height);
            return true;
        }
    }
}
