/*
 * Builds teams from a pool of cards ranked by quality so that two sides can be matched in
 * strength. SortedQuality is treated as ascending, with the best card last, and SortedIndex maps
 * each ranked position to an index in Cards. CalcQualities turns the pool into five team
 * strengths, from best (0) to worst (4). DifMatrix compares these strengths with another team's to
 * find the closest pair, and GetTeamBySetup draws the cards for a band using the same index from 0
 * to 4.
 */
using System.Linq;
using UnityEngine;

public class SortedTeam
{
 public System.Collections.Generic.List<int> SortedIndex;
 public System.Collections.Generic.List<float> SortedQuality;
 public Assets.Scripts.Screens.LevelScreen.LevelCardSetup[] Cards;
 public int ActiveSlots;
 public int StartNormal;
 private float[] _qualities;
 public SortedTeam(System.Collections.Generic.List<int> SortedIndex,System.Collections.Generic.List<float> SortedQuality,Assets.Scripts.Screens.LevelScreen.LevelCardSetup[] Cards,int ActiveSlots)
 {
  this.SortedIndex = SortedIndex;
  this.SortedQuality = SortedQuality;
  this.ActiveSlots = ActiveSlots;
  this.Cards = Cards;
  CalcQualities();
 }
 public float BestQuality
{
get {
    if(_qualities == null) 
    {
    CalcQualities();
    
    }
    return _qualities[(0)];
    
   
}
 }
 public float WorstQuality
{
get {
    if(_qualities == null) 
    {
    CalcQualities();
    
    }
    return _qualities[(4)];
    
   
}
 }
 public float GoodQuality
{
get {
    if(_qualities == null) 
    {
    CalcQualities();
    
    }
    return _qualities[(1)];
    
   
}
 }
 public float NormalQuality
{
get {
    if(_qualities == null) 
    {
    CalcQualities();
    
    }
    return _qualities[(2)];
    
   
}
 }
 public float BadQuality
{
get {
    if(_qualities == null) 
    {
    CalcQualities();
    
    }
    return _qualities[(3)];
    
   
}
 }
 /// <summary>
 /// Slot 0 sums the top ActiveSlots qualities and slot 4 the bottom ones. Slots 1, 2 and 3 average
 /// a window of ActiveSlots + 1 at the top, middle and bottom, then scale it to ActiveSlots cards.
 /// Example with qualities 1..6 and ActiveSlots 2: best 11, worst 3, good (11+4)/3*2=10, bad
 /// (3+3)/3*2=4, StartNormal (6-3)/2=1, normal (2+3+4)/3*2=6.
 /// </summary>
 private void CalcQualities()
 {
  this._qualities = new float[5];
  this._qualities[(0)]=(0);
  this._qualities[(4)]=(0);
  if(this.SortedQuality.Count > this.ActiveSlots)
  {
   for(int i = 0; i < this.ActiveSlots; i++)
   {
    this._qualities[(4)]+=(this.SortedQuality[(i)]);
    this._qualities[(0)]+=(this.SortedQuality[(this.SortedQuality.Count - 1 - i)]);
   }
   this._qualities[(1)]=((this._qualities[(0)] + this.SortedQuality[(this.SortedQuality.Count - 1 - this.ActiveSlots)]) / (this.ActiveSlots + 1) * this.ActiveSlots);
   this._qualities[(3)]=((this._qualities[(4)] + this.SortedQuality[(this.ActiveSlots)]) / (this.ActiveSlots + 1) * this.ActiveSlots);
   this.StartNormal = (this.SortedQuality.Count - (this.ActiveSlots + 1)) / 2;
   this._qualities[(2)]=(0);
   for(int j = 0; j < this.ActiveSlots + 1; j++)
   {
    this._qualities[(2)]+=(this.SortedQuality[(this.StartNormal + j)]);
   }
   this._qualities[(2)]=(this._qualities[(2)] / (this.ActiveSlots + 1) * this.ActiveSlots);
   
  }
  else
  {
   // With no more qualities than slots, the whole pool forms every team, so all five strengths
   // equal the total.
   for(int k = 0; k < this.SortedQuality.Count; k++)
   {
    this._qualities[(0)]+=(this.SortedQuality[(k)]);
   }
   this._qualities[(1)]=(this._qualities[(0)]);
   this._qualities[(2)]=(this._qualities[(0)]);
   this._qualities[(3)]=(this._qualities[(0)]);
   this._qualities[(4)]=(this._qualities[(0)]);
   
  }
  
 }
 /// <summary>
 /// Cell [i,j] is this team's strength i minus the other team's strength j. x and y keep the first
 /// cell, in row order, with the smallest absolute difference, because later ties don't replace it.
 /// </summary>
 public MatrixAndLowestPoint DifMatrix(SortedTeam teamToDef)
 {
  MatrixAndLowestPoint ret = new MatrixAndLowestPoint(5);
  if(teamToDef == null) 
  {
  Debug.LogError("Team to def not setted");
  
  }
  if(teamToDef._qualities == null) 
  {
  teamToDef.CalcQualities();
  
  Debug.LogError("Team to def not setted, Qualities");
  }
  if(this._qualities == null) 
  {
  CalcQualities();
  
  Debug.LogError("Qualities not setted");
  }
  if(ret.matrix == null) 
  {
  Debug.LogError("Matrix not setted");
  
  }
  for(int i = 0; i < this._qualities.Length; i++)
  {
   for(int j = 0; j < teamToDef._qualities.Length; j++)
   {
    ret.matrix[i,j]=(this._qualities[(i)] - teamToDef._qualities[(j)]);
    if(ret.lowest > UnityEngine.Mathf.Abs(ret.matrix[(i),(j)]))
    {
     ret.lowest=((UnityEngine.Mathf.Abs(ret.matrix[(i),(j)])));
     ret.x=(i);
     ret.y=(j);
    }
   }
   
  }
  return ret;
  
 }
 public Assets.Scripts.Screens.LevelScreen.LevelCardSetup[] GetTeamBySetup(int index, bool all = false)
 {
  // A pool no larger than the slot count is returned whole and shuffled, whatever index is given.
  if(this.Cards.Length <= this.ActiveSlots) 
  {
  return Enumerable.ToArray(Enumerable.OrderBy(this.Cards, (Assets.Scripts.Screens.LevelScreen.LevelCardSetup a) => UnityEngine.Random.Range(0f,1f))); 
  }
  int last = -1;
  System.Collections.Generic.List<Assets.Scripts.Screens.LevelScreen.LevelCardSetup> chars = new System.Collections.Generic.List<Assets.Scripts.Screens.LevelScreen.LevelCardSetup>();
  // Unless all is set, bands 0 and 4 become 1 and 3, whose windows drop one random card.
  if(!all) 
  {
  if(index == 0) 
  {
  index++;
  
  
  }
  if(index == 4) 
  {
  index--;
  
  
  }
  }
  if(index > 0 && index < 4) 
  {
  // The int overload of Random.Range excludes its maximum, so last is 0..ActiveSlots and one of
  // the ActiveSlots + 1 window cards is skipped.
  last = UnityEngine.Random.Range(0,this.ActiveSlots + 1);
  
  }
  int start = 0;
  int end = 0;
  // An index outside 0..4 leaves start and end at 0, which gives an empty array.
  switch(index) 
  {
  case 0:
  start = this.Cards.Length - this.ActiveSlots;
  end = this.Cards.Length;
  break;
  case 1:
  start = this.Cards.Length - this.ActiveSlots - 1;
  end = this.Cards.Length;
  break;
  case 2:
  start = this.StartNormal;
  end = this.StartNormal + this.ActiveSlots + 1;
  break;
  case 3:
  start = 0;
  end = this.ActiveSlots + 1;
  break;
  case 4:
  start = 0;
  end = this.ActiveSlots;
  break;
  
  }
  for(int i = 0; i < end - start; i++)
  {
  if(i == last) 
  {
  continue;
  
  }
  chars.Add(this.Cards[(this.SortedIndex[(start + i)])]);
  }
  
  // A random sort key shuffles the picked cards, so their order doesn't follow their rank.
  return Enumerable.ToArray(Enumerable.OrderBy(chars, (Assets.Scripts.Screens.LevelScreen.LevelCardSetup a) => UnityEngine.Random.Range(0f,1f))); 
 }
 public Assets.Scripts.Screens.LevelScreen.LevelCardSetup[] GetTeamByRandom()
 {
  // Quality is ignored here: the whole pool is shuffled and the first ActiveSlots cards are taken,
  // or all of them if there are fewer.
  System.Collections.Generic.List<Assets.Scripts.Screens.LevelScreen.LevelCardSetup> shuffled = Enumerable.ToList(Enumerable.OrderBy(this.Cards, (Assets.Scripts.Screens.LevelScreen.LevelCardSetup a) => UnityEngine.Random.Range(0f,1f)));
  return Enumerable.ToArray<Assets.Scripts.Screens.LevelScreen.LevelCardSetup>(Enumerable.Take(shuffled , this.ActiveSlots)); 
 }
}
public struct MatrixAndLowestPoint
{
 public int x;
 public int y;
 public float lowest;
 public float[,] matrix;
 public MatrixAndLowestPoint(int matrixSize)
 {
  this.x = 0;
  this.y = 0;
  // Starting at float.MaxValue lets the first finite cell compared replace it.
  this.lowest = float.MaxValue;
  this.matrix = new float[matrixSize, matrixSize];
  
 }
}
