/*
 * Supplies random lines for a forge NPC from one fixed pool per moment: entering the forge, adding
 * an item, forging, getting a common, rare or epic item, and breaking. Each Get property picks a
 * new line on every read, so two reads can return different text. The lists are static and shared
 * by all callers.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NPCsDialogue
{
    static readonly List<string> OnForgeEnter = new List<string>()
    {
        "Oh, hello there! Beautiful day, isn't it?",
        "Let's get to tinkering!",
        "Kip, at your service!",
        "Pardon me, just looking to do a bit of forging.",
        "Looks like a quality forge to me…",
        "Can someone explain the difference between forging and forgery?"
    };

    static readonly List<string> OnItemAdded = new List<string>()
    {
        "Letting that one go, eh?",
        "Where did I put that wrench...Oh, here it is!",
        "Now we can get this thing fired up!",
        "Time to move on from these…",
        "Parting is such sweet sorrow…",
        "This isn't one of those Boggart scams, right?"
    };

    static readonly List<string> OnForge = new List<string>()
    {
        "This is my favorite part!",
        "Don't worry, you can always chuck it back in if you don't like what you get.",
        "Can't blame me if this doesn't go well...",
        "Hope this isn't a scam…",
        "Forge better or forge worse.",
        "May the forge be with you."
    };

    /// <summary>
    /// Each pool holds six lines. An empty pool would make its getter fail, because Random.Range(0,
    /// 0) returns 0 and index 0 would not exist.
    /// </summary>
    static readonly List<string> OnCommonItem = new List<string>()
    {
        "Hey, it's better than nothing.",
        "It'll keep you warm, at least!",
        "That will look nice on you.",
        "Beggars can't be choosers.",
        "Some raiders would die for a helmet like this.",
        "This one doubles as a fruit basket."
    };

    static List<string> OnRareItem = new List<string>()
    {
        "I love the smell of freshly forged gear in the morning!",
        "Just the upgrade you needed!",
        "Won't say no if you tossed it my way...",
        "Now this could be useful!",
        "No complaints here…",
        "This will put a spring in my step!"
    };

    static List<string> OnEpicItem = new List<string>()
    {
        "Now that is a thing of pure beauty.",
        "Half of Portwynn will be pining for that piece!",
        "Great Constructs! Look at that!",
        "By God, I've wanted one of these all my life.",
        "This must be a mistake. This is far too generous.",
        "Behold! The consummate work of a master!"
    };

    static readonly List<string> OnBreak = new List<string>()
    {
        "Well, that didn't go as planned...",
        "Don't cry over burnt bolts! You can always try again.",
        "That was quite the explosion... Let's do it again!",
        "If at first you don't succeed, forge forge, again!",
        "An unfortunate result for such a virtuous raider.",
        "Someone needs to fix this thing…"
    };

    static public string GetOnForgeEnter
    {
        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Count
        // minus 1. With six lines that is 0 to 5, each equally likely.
        get { return OnForgeEnter[Random.Range(0, OnForgeEnter.Count)]; }
    }

    static public string GetOnItemAdded
    {
        get { return OnItemAdded[Random.Range(0, OnItemAdded.Count)]; }
    }

    /// <summary>
    /// Adding a line to any pool needs no other change, because each getter reads the list's Count
    /// at call time.
    /// </summary>
    static public string GetOnForge
    {
        get { return OnForge[Random.Range(0, OnForge.Count)]; }
    }

    static public string GetOnCommonItem
    {
        get { return OnCommonItem[Random.Range(0, OnCommonItem.Count)]; }
    }

    static public string GetOnRareItem
    {
        get { return OnRareItem[Random.Range(0, OnRareItem.Count)]; }
    }

    static public string GetOnEpicItem
    {
        get { return OnEpicItem[Random.Range(0, OnEpicItem.Count)]; }
    }

    static public string GetOnBreak
    {
        get { return OnBreak[Random.Range(0, OnBreak.Count)]; }
    }
}
