/*
 * Drives two groups of GameObjects in opposite directions from one flag: objects in the on group
 * are active when the state is true, and objects in the off group are active when it is false. The
 * flag is applied at Start only when SetOnStart is set.
 */
using UnityEngine;


namespace Assets.Scripts.Core.Graphic
{
  public class ToggleGameObject : AToggleable
  {
    public bool DefaultState = true;
    public bool SetOnStart = false;

    [Space(5)]
    public GameObject[] OnGameObjects;
    public GameObject[] OffGameObjects;

    /// <summary>
    /// Starts false whatever DefaultState is, so State can disagree with the scene until SetState
    /// first runs.
    /// </summary>
    bool _state = false;
    public bool State
    {
      get{ return _state;}
      set{ SetState(value); }
    }

    void Start()
    {
      if(SetOnStart)
        SetState(DefaultState);
    }

    public override void SetState(bool state)
    {
      if (OnGameObjects != null && OnGameObjects.Length != 0)
      {
        for(int i=0; i < OnGameObjects.Length; ++i)
          OnGameObjects[i].SetActive(state);
      }

      if (OffGameObjects != null && OffGameObjects.Length != 0)
      {
        for(int i=0; i < OffGameObjects.Length; ++i)
          OffGameObjects[i].SetActive(!state);
      }

      _state = state;
    }
  }
}
