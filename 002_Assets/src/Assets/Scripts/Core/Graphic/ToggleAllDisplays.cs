/*
 * Pushes one on/off state to a list of toggleable components and reapplies the serialized state at
 * Start, so the listed displays match it from the first frame.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Assets.Scripts.Core.Graphic
{
  public abstract class AToggleable : MonoBehaviour, IToggleable
  {
    public abstract void SetState(bool state);
  }

  public class ToggleAllDisplays : AToggleable
  {
    [SerializeField]
    bool _state = false;

    public bool State
    {
      get { return _state; }
      set { SetState(value); }
    }

    public List<AToggleable> Displays;

    void Start()
    { SetState(_state); }
    
    public override void SetState(bool state)
    {
      // Empty list slots are skipped, and _state is stored only after every listed entry has been
      // set.
      for(int i=0; i<Displays.Count; ++i)
      {
        IToggleable tog = Displays[i];
        if(tog != null)
          tog.SetState(state);
      }

      _state = state;
    }
  }
}
