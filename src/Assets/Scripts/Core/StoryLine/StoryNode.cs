/*
 * Stores one story node: an ID plus lists of actions and choices that callers fill in batches.
 * ToString returns the ID, so a node prints as its identifier.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Core.Storyline
{
  public class StoryNode 
  {
    public StoryNode(string id) 
    {
      ID = id;
      Actions = new List<StoryAction>();
      Choices = new List<StoryChoice>();
    }

    public string ID { get; protected set; }
    public List<StoryAction> Actions { get; protected set; }
    public List<StoryChoice> Choices { get; protected set; }

    /// <summary>
    /// AddRange appends, so repeated calls add to the existing actions instead of replacing them.
    /// </summary>
    public void AssignActions(List<StoryAction> actions)
    {
      Actions.AddRange(actions);
    }
    
    public void AssignChooses(List<StoryChoice> variants){
      Choices.AddRange(variants);
    }

    public override string ToString()
    {
      return ID;
    }
  }
}
