/*
 * Stores a dialog graph as an asset: named items with localized NPC lines, options whose target
 * names the next item, and endings keyed by the name of a terminal item. Item and ending lookups
 * scan the lists in order and return the first name match, or null. GetRandom picks one text
 * variant for a language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogData : ScriptableObject
{
    public List<DialogData.DialogItem> items;

    public List<DialogData.DialogEnding> endings;

    /// <summary>
    /// Item used when a Dialog has no current item yet.
    /// </summary>
    public string startItem = "start";

    [Serializable]
    public class DialogItem
    {
        public bool isEnd
        {
            get
            {
                // A null or empty options list makes the item terminal.
                return this.options == null || this.options.Count == 0;
            }
        }

        public string name;

        public float delay;

        public List<LocalizedTextItem> text;

        public List<DialogData.DialogOption> options;
    }

    [Serializable]
    public class DialogOption
    {
        /// <summary>
        /// Name of the item that follows when this option is chosen.
        /// </summary>
        public string target;

        public List<LocalizedTextItem> text;
    }

    public enum DialogEndingType
    {
        PlayerLeave,
        PlayerLeaveNPCSad,
        NPCLeavePlayerSad,
        BothLeave
    }

    [Serializable]
    public class DialogEnding
    {
        public override string ToString()
        {
            return string.Format("[DialogEnding] endItem={0} nextStart={1} type={2}", this.endItem, this.nextStart, this.type);
        }

        /// <summary>
        /// Compared with the name of the terminal item in GetEnding.
        /// </summary>
        public string endItem;

        /// <summary>
        /// Item where the next conversation with this dialog starts.
        /// </summary>
        public string nextStart;

        /// <summary>
        /// Ending type used when none is set in the asset.
        /// </summary>
        public DialogData.DialogEndingType type = DialogData.DialogEndingType.NPCLeavePlayerSad;
    }

    /// <summary>
    /// Gathers every entry in the given language and picks one uniformly. The integer Range
    /// excludes its maximum, so 3 matches give an index from 0 to 2. With no match it returns an
    /// empty string, which Dialog treats as no line and no button.
    /// </summary>
    public static string GetRandom(Language language, List<LocalizedTextItem> loc)
    {
        List<string> list = new List<string>();
        for (int i = 0; i < loc.Count; i++)
        {
            if (loc[i].language == language)
            {
                list.Add(loc[i].text);
            }
        }
        if (list.Count == 0)
        {
            return string.Empty;
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// On duplicate names the earlier item wins.
    /// </summary>
    public DialogData.DialogItem GetItem(string itemName)
    {
        for (int i = 0; i < this.items.Count; i++)
        {
            if (this.items[i].name == itemName)
            {
                return this.items[i];
            }
        }
        return null;
    }

    public DialogData.DialogEnding GetEnding(string endItem)
    {
        for (int i = 0; i < this.endings.Count; i++)
        {
            if (this.endings[i].endItem == endItem)
            {
                return this.endings[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Flattens each item's text, then its options' texts, in list order. Every item must have a
    /// non-null options list here.
    /// </summary>
    public List<LocalizedTextItem> GetAllTextItems()
    {
        List<LocalizedTextItem> list = new List<LocalizedTextItem>();
        for (int i = 0; i < this.items.Count; i++)
        {
            list.AddRange(this.items[i].text);
            for (int j = 0; j < this.items[i].options.Count; j++)
            {
                list.AddRange(this.items[i].options[j].text);
            }
        }
        return list;
    }
}
