/*
 * Shows a story as a sequence of speaker blocks, each on a left or a right panel. Init parses the
 * story text with DataParser into Data blocks and shows the first block. When the active panel
 * reports that its pages are done, the dialog moves to the next block or closes after the last
 * one, and the skip button closes it at once. Each Data holds a block's side, speaker and pages,
 * and defaults to left, Commander and one empty page.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TaltaTix.Dialog;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    public class StorytellingDialog : BaseDialog
    {
        [SerializeField] private StorytellingDialogPanel panelLeft;
        [SerializeField] private StorytellingDialogPanel panelRight;
        [SerializeField] private HopeButton skipButton;
        
        /// <summary>
        /// The parsed blocks in story order. blockCurrent indexes the block currently shown.
        /// </summary>
        private List<Data> blocks;
        private int blockCurrent;
        
        public override DialogLayer GetDialogLayer
        {
            get { return DialogLayer.Normal; }
        }

        /// <summary>
        /// The story must yield at least one block, because SetBlock(0) indexes the list directly.
        /// canSkipStory only controls whether the skip button is visible.
        /// </summary>
        public void Init(string story, bool canSkipStory = true)
        {
            blocks = DataParser.ParseBlocks(story);
            SetBlock(0);
            skipButton.gameObject.SetActive(canSkipStory);
        }

        private void Awake()
        {
            // Both panels share one handler, since only the panel of the current block is active
            // and can report Close.
            panelLeft.Close += OnPanelClosed;
            panelRight.Close += OnPanelClosed;
            
            skipButton.ButtonClicked += OnSkipButtonClick;
        }

        private void OnSkipButtonClick()
        {
            Close();
        }

        private void OnPanelClosed()
        {
            // With 3 blocks, a Close on block 0 or block 1 advances, and a Close on block 2 (2 >=
            // 3 - 1) closes the dialog.
            if (blockCurrent >= blocks.Count - 1)
            {
                Close();
            }
            else
            {
                SetBlock(blockCurrent + 1);
            }
        }

        /// <summary>
        /// Activates only the panel for the block's side and hides the other one. Setup restarts
        /// that panel at page 0, even if the same panel showed the previous block.
        /// </summary>
        private void SetBlock(int index)
        {
            blockCurrent = index;
            Data blockData = blocks[blockCurrent];

            switch (blockData.Side)
            {
                case Data.DisplaySide.Left:
                    panelLeft.Setup(blockData.NPC, blockData.Story);
                    panelLeft.gameObject.SetActive(true);
                    panelRight.gameObject.SetActive(false);
                    break;
                case Data.DisplaySide.Right:
                    panelRight.Setup(blockData.NPC, blockData.Story);
                    panelRight.gameObject.SetActive(true);
                    panelLeft.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Turns raw story text into Data blocks. A tag of the form &lt;side,npc&gt; starts a new
        /// block, and &lt;next&gt; splits a block's text into pages.
        /// </summary>
        public static class DataParser
        {
            private const string sideLeft = "left";
            private const string sideRight = "right";
            private const string blacksmith = "blacksmith";
            private const string weaponwaster = "weaponmaster";
            private const string commander = "commander";

            // 1. these "npc" and "side" are the group names, DO NOT CHANGE THEM, unless will break the script
            // 2. "story" should be something unique
            private const string npc = "npc";
            private const string side = "side";
            private const string story = "story"; // can change to anything, but shouldn't contain <> in it, will break the script if it does

            // can add more accepted ".ToLower()" values in switch cases here, this section translate the string into enum or other class used
            private const string parseBlocksPattern = @"(?=<[^<^>.]*,[^<^>.]*>)";
            /// <summary>
            /// Captures the tag's side and npc, then everything after the tag as the story.
            /// </summary>
            private const string parseBlockPattern = @"<(?<side>" + @"[^<^>.]*" + @"),(?<npc>" + @"[^<^>.]*" + @")>" + @"(?<story>" + @".*" + @")";
            private const string parseBlockStoryPattern = @"<next>";
            
            public static List<Data> ParseBlocks(string input)
            {
                List<Data> blocks = new List<Data>();
                // For example, "<left,blacksmith>Hi<next>Bye<right,commander>Go" splits into "",
                // "<left,blacksmith>Hi<next>Bye" and "<right,commander>Go".
                string[] stringBlocks = Regex.Split(input, parseBlocksPattern, RegexOptions.Multiline);
                for (int i = 0; i < stringBlocks.Length; i++)
                {
                    // A match at the very start of the text produces an empty first piece, and
                    // that piece is dropped here.
                    if (!string.IsNullOrEmpty(stringBlocks[i]))
                    {
                        blocks.Add(ParseBlock(stringBlocks[i]));
                    }
                }
                return blocks;
            }

            private static Data ParseBlock(string input)
            {
                Data data = new Data();
                // Singleline lets the story group run across line breaks.
                Match matchBlock = Regex.Match(input, parseBlockPattern, RegexOptions.Singleline);
                // means the block information contains the "side" and "npc" part
                if (!string.IsNullOrEmpty(matchBlock.Value))
                {
                    data.SetNpc(ParseBlockNpc(matchBlock.Groups[npc].Value));
                    data.SetSide(ParseBlockSide(matchBlock.Groups[side].Value));
                    data.SetStory(ParseBlockStory(matchBlock.Groups[story].Value));
                }
                // no, only the "story" part
                else
                {
                    // Text with no tag, such as text before the first tag, keeps the default side
                    // and NPC and only gets its pages.
                    data.SetStory(ParseBlockStory(input));
                }
                return data;
            }

            private static Data.DisplaySide ParseBlockSide(string input)
            {
                // The text is only lower-cased and not trimmed, so "Right" maps to Right, while "
                // right" or anything unknown falls back to Left.
                switch (input.ToLower())
                {
                    case sideRight:
                        return Data.DisplaySide.Right;
                    default:
                    case sideLeft:
                        return Data.DisplaySide.Left;
                }
            }

            private static NPC ParseBlockNpc(string npc)
            {
                // Compared lower-cased and untrimmed. A name that is not one of the three returns
                // null.
                switch (npc.ToLower())
                {
                    case blacksmith:
                        return NPC.Blacksmith;
                    case weaponwaster:
                        return NPC.WeaponMaster;
                    case commander:
                        return NPC.Commander;
                    default:
                        return null;
                }
            }
            
            private static string[] ParseBlockStory(string input)
            {
                // For example, "Hi<next>Bye" becomes the pages "Hi" and "Bye". Text without <next>
                // becomes a single page.
                return Regex.Split(input, parseBlockStoryPattern, RegexOptions.Multiline);
            }
        }

        public class Data
        {
            public enum DisplaySide { Left, Right }

            public Data()
            {
                Side = DisplaySide.Left;
                NPC = NPC.Commander;
                Story = new string[]{string.Empty};
            }
            
            public DisplaySide Side { get; private set; }
            public NPC NPC { get; private set; }
            public string[] Story { get; private set; }
            
            public void SetSide(DisplaySide side)
            {
                Side = side;
            }

            public void SetNpc(NPC npc)
            {
                NPC = npc;
            }

            public void SetStory(string[] story)
            {
                Story = story;
            }
        }
    }
}
