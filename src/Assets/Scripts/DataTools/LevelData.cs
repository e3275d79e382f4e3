/*
 * A mutable record of one level's results and context: score, time left, counts for stars,
 * crystals and hammers, per-bot scores as ordered pairs, chapter ID and flags.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.DataTools
{
  public class LevelData
  {
    public LevelData()
    {}
    
    public float Score { get; set; }
    public float TimeLeft { get; set; }
    public int NoHintBonuse{get;set;}
    public int StarCount{ get; set; }
    public int CristalFound{get;set;}
    public int LevelNumber{get;set;}
    /// <summary>
    /// Stays null until a caller assigns it, because the constructor creates no list.
    /// </summary>
    public List<KeyValuePair<PlayersBot, int>> BotScore{get;set;}
    public bool isFinalChapter{get;set;}
    public int HammerCount{get;set;}

    public string ChapterID { get; set; }
    public bool IsBot { get; set; }
  }
}
